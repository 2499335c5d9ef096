// Stand-in for Unity's engine: JsonUtility, following Unity's serialization rules on top of Newtonsoft.Json.
// Written: public fields and non-public fields marked [SerializeField] whose type Unity can serialize
// (primitives, strings, enums as numbers, [Serializable] classes and structs, Unity's value types,
// arrays and List<T> of those). Skipped: properties, static/readonly fields, [NonSerialized] fields,
// dictionaries, delegates, other types, and UnityEngine.Object references.
// ISerializationCallbackReceiver's OnBeforeSerialize/OnAfterDeserialize are called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            DateParseHandling = DateParseHandling.None,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        /// <summary>
        /// An array or List passed in directly is written as a JSON array here, whereas Unity
        /// writes {} for it because only an object can be the top level.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(settings).Serialize(writer, obj);
            return text.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        /// <summary>
        /// JSON whose top level is an array is read into an array or List type here, whereas Unity
        /// throws an ArgumentException because the JSON must represent an object.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }

        class UnityContractResolver : DefaultContractResolver
        {
            public UnityContractResolver()
            {
                IgnoreSerializableAttribute = true;
                IgnoreSerializableInterface = true;
            }

            protected override JsonContract CreateContract(Type type)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsArray || IsList(type) || type == typeof(decimal))
                    return base.CreateContract(type);
                return CreateObjectContract(type);
            }

            protected override JsonObjectContract CreateObjectContract(Type type)
            {
                var contract = base.CreateObjectContract(type);
                if (!type.IsValueType)
                    contract.DefaultCreator = () => type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? Activator.CreateInstance(type, true)
                        : RuntimeHelpers.GetUninitializedObject(type);
                var receiver = type.GetInterface("UnityEngine.ISerializationCallbackReceiver");
                if (receiver != null)
                {
                    var before = receiver.GetMethod("OnBeforeSerialize");
                    var after = receiver.GetMethod("OnAfterDeserialize");
                    contract.OnSerializingCallbacks.Add((o, c) => before.Invoke(o, null));
                    contract.OnDeserializedCallbacks.Add((o, c) => after.Invoke(o, null));
                }
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && !IsEngineObjectBase(t); t = t.BaseType)
                    chain.Insert(0, t);
                var members = new List<MemberInfo>();
                var seen = new HashSet<string>();
                bool engineStruct = type.IsValueType && type.Namespace == "UnityEngine";
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((engineStruct ? f.IsPublic : IsSerializedField(f)) && seen.Add(f.Name))
                            members.Add(f);
                if (engineStruct && members.Count == 0)
                    foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                        members.Add(f);
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                property.Ignored = false;
                var type = ((FieldInfo)member).FieldType;
                // A null field of a [Serializable] class type is written as null here, whereas
                // Unity writes an instance of that class with its default values.
                if (type == typeof(string) || type.IsArray || IsList(type))
                    property.ValueProvider = new EmptyForNull(property.ValueProvider, type);
                return property;
            }

            // The engine's own Object/Component/Behaviour/MonoBehaviour/ScriptableObject add no fields.
            static bool IsEngineObjectBase(Type t) => t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t);

            static bool IsSerializedField(FieldInfo f) =>
                !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
                (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) &&
                IsSerializableType(f.FieldType);

            static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

            static bool IsSerializableType(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
                if (t.IsArray || IsList(t))
                {
                    var e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    return (!t.IsArray || t.GetArrayRank() == 1) && !e.IsArray && !IsList(e) && IsSerializableType(e);
                }
                if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
                if (t.IsInterface || t.IsAbstract || t.IsPointer || (t.Namespace ?? "").StartsWith("System")) return false;
                if (t.IsValueType && t.Namespace == "UnityEngine") return true;
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>)) return false;
                return t.IsDefined(typeof(SerializableAttribute), false);
            }
        }

        // Unity never writes null for a string, array or list: it writes "" or [].
        class EmptyForNull : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;

            public EmptyForNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }

            public object GetValue(object target) => inner.GetValue(target) ?? Empty();
            public void SetValue(object target, object value) => inner.SetValue(target, value);

            object Empty() =>
                type == typeof(string) ? "" :
                type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) :
                (IList)Activator.CreateInstance(type);
        }
    }
}
