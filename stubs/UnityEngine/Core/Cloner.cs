// Stand-in for UnityEngine (Unity engine): Instantiate's copying. A GameObject tree is copied
// with new GameObjects and components; references into the copied tree are remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // reads the [Serializable] and [NonSerialized] flags, as Unity does
namespace UnityEngine
{
    internal static class Cloner
    {
        // Copy rules for a field value:
        //  - UnityEngine.Object: remapped when it lies inside the copied tree, else shared;
        //  - primitives, enums, strings, plain structs: copied;
        //  - arrays, List<>, [Serializable] classes and structs holding references: deep-copied;
        //  - delegates, [NonSerialized] fields and, in game code, private fields without
        //    [SerializeField] (auto-property backing fields among them): left as the copy's
        //    constructor made them;
        //  - any other reference: shared when the field belongs to the engine stand-in itself,
        //    otherwise left as the copy's constructor made it (as Unity does for what it cannot serialize).
        sealed class Ctx
        {
            public readonly Dictionary<object, object> Map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        }

        sealed class FieldSpec
        {
            public FieldInfo Field;
            public bool Engine;
        }

        static readonly Dictionary<Type, FieldSpec[]> s_Fields = new Dictionary<Type, FieldSpec[]>();
        static readonly Dictionary<Type, bool> s_PlainStruct = new Dictionary<Type, bool>();
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        public static Object Instantiate(Object original, Transform parent, bool hasParent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate has been destroyed.");

            if (!(original is GameObject) && !(original is Component))
            {
                var copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) EngineHost.AwakeScriptable(so);
                return copy;
            }

            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var ctx = new Ctx();
            GameObject root;
            EngineHost.BeginDefer();
            try
            {
                root = CreateTree(srcGo, ctx);
                foreach (var pair in new List<KeyValuePair<object, object>>(ctx.Map))
                {
                    if (pair.Key is Component src && !(pair.Key is Transform))
                    {
                        if (src is Behaviour sb) ((Behaviour)pair.Value).m_Enabled = sb.m_Enabled;
                        CopyFields(src, pair.Value, ctx);
                    }
                    else if (pair.Key is Transform st && st.GetType() != typeof(Transform))
                        CopyFields(st, pair.Value, ctx);
                }
                root.name = srcGo.name + "(Clone)";

                var rt = root.transform;
                var st0 = srcGo.transform;
                if (hasPose)
                {
                    if (hasParent && parent != null) rt.SetParentRaw(parent);
                    rt.rotation = rot;
                    rt.position = pos;
                }
                else if (hasParent && parent != null)
                {
                    if (worldStays)
                    {
                        Vector3 p = st0.position, s = st0.lossyScale;
                        Quaternion r = st0.rotation;
                        rt.SetParentRaw(parent);
                        rt.rotation = r;
                        rt.position = p;
                        var ps = parent.lossyScale;
                        rt.localScale = new Vector3(ps.x == 0 ? 0 : s.x / ps.x, ps.y == 0 ? 0 : s.y / ps.y, ps.z == 0 ? 0 : s.z / ps.z);
                    }
                    else rt.SetParentRaw(parent);
                }
                else
                {
                    rt.localPosition = st0.position;
                    rt.localRotation = st0.rotation;
                }
                EngineHost.HierarchyChanged(root);
            }
            finally
            {
                EngineHost.EndDefer();
            }
            return original is GameObject ? (Object)root : (Object)ctx.Map[original];
        }

        static GameObject CreateTree(GameObject src, Ctx ctx)
        {
            var go = new GameObject(src.name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            go.isStatic = src.isStatic;
            ctx.Map[src] = go;

            var st = src.transform;
            var t = go.transform;
            foreach (var c in src.m_Components)
            {
                if (c.m_Destroyed) continue;
                if (c is Transform)
                {
                    if (c.GetType() != typeof(Transform)) t = EngineHost.ReplaceTransform(go, c.GetType());
                    ctx.Map[c] = t;
                    continue;
                }
                ctx.Map[c] = EngineHost.CreateComponent(go, c.GetType());
            }
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (var child in st.m_Children)
            {
                var cgo = CreateTree(child.m_GameObject, ctx);
                cgo.transform.SetParentRaw(t);
            }
            return go;
        }

        static FieldSpec[] FieldsOf(Type type)
        {
            if (s_Fields.TryGetValue(type, out var specs)) return specs;
            var list = new List<FieldSpec>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) ||
                    t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject)) break;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    bool engine = f.DeclaringType.Assembly == s_Engine;
                    if (f.IsInitOnly && !engine) continue;
                    // game code: only what Unity serializes (public or [SerializeField]) is copied
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    list.Add(new FieldSpec { Field = f, Engine = engine });
                }
            }
            specs = list.ToArray();
            s_Fields[type] = specs;
            return specs;
        }

        static void CopyFields(object src, object dst, Ctx ctx)
        {
            foreach (var spec in FieldsOf(src.GetType()))
            {
                var v = spec.Field.GetValue(src);
                if (TryCopy(v, spec.Engine, ctx, out var copy)) spec.Field.SetValue(dst, copy);
            }
        }

        static bool IsPlain(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsPointer;
        }

        static bool IsPlainStruct(Type t)
        {
            if (s_PlainStruct.TryGetValue(t, out var plain)) return plain;
            s_PlainStruct[t] = true; // guards recursion
            plain = true;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var ft = f.FieldType;
                if (IsPlain(ft)) continue;
                if (ft.IsValueType && ft != t && IsPlainStruct(ft)) continue;
                plain = false;
                break;
            }
            s_PlainStruct[t] = plain;
            return plain;
        }

        static bool IsSerializableClass(Type t)
        {
            if ((t.Attributes & TypeAttributes.Serializable) == 0) return false;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            var asm = t.Assembly;
            return asm != typeof(object).Assembly && !asm.GetName().Name.StartsWith("System", StringComparison.Ordinal);
        }

        // Returns false when the destination should keep the value its constructor gave it.
        static bool TryCopy(object v, bool engineField, Ctx ctx, out object copy)
        {
            copy = v;
            // A null field stays null in the copy, while Unity fills a null field of a
            // [Serializable] class type with a new instance.
            if (v == null) return true;
            if (v is Object uo)
            {
                if (ctx.Map.TryGetValue(uo, out var mapped)) copy = mapped;
                return true;
            }
            var t = v.GetType();
            if (IsPlain(t)) return true;
            // Any struct is copied here, [Serializable] or not, while Unity skips fields of
            // game-defined structs lacking [Serializable] and leaves the constructor's value.
            if (t.IsValueType)
            {
                if (IsPlainStruct(t)) return true;
                var box = RuntimeHelpers.GetObjectValue(v);
                CopyFields(v, box, ctx);   // v is already a private box: fix up its reference fields
                copy = box;
                return true;
            }
            // An object reached twice maps to one copy, so shared references survive. Unity
            // serializes [Serializable] class fields inline, giving each field its own copy.
            if (ctx.Map.TryGetValue(v, out var seen)) { copy = seen; return true; }
            if (v is Array arr)
            {
                // A multi-dimensional array is cloned shallowly, while Unity does not serialize
                // such arrays and leaves the field as the constructor made it.
                if (arr.Rank != 1) { copy = arr.Clone(); ctx.Map[v] = copy; return true; }
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                ctx.Map[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyElement(arr.GetValue(i), ctx), i);
                copy = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t, src.Count);
                ctx.Map[v] = nl;
                foreach (var e in src) nl.Add(CopyElement(e, ctx));
                copy = nl;
                return true;
            }
            if (engineField && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                var src = (IDictionary)v;
                var nd = (IDictionary)Activator.CreateInstance(t);
                ctx.Map[v] = nd;
                foreach (DictionaryEntry e in src) nd[CopyElement(e.Key, ctx)] = CopyElement(e.Value, ctx);
                copy = nd;
                return true;
            }
            // The runtime type decides here, so a subclass instance in a base-typed or
            // interface-typed field is copied as that subclass. Unity goes by the field's declared
            // type.
            if (IsSerializableClass(t))
            {
                object n;
                try { n = Activator.CreateInstance(t, true); }
                catch (Exception) { n = RuntimeHelpers.GetUninitializedObject(t); }
                ctx.Map[v] = n;
                CopyFields(v, n, ctx);
                copy = n;
                return true;
            }
            if (v is Delegate) return false;
            return engineField;
        }

        static object CopyElement(object e, Ctx ctx)
        {
            // Elements are treated as engine fields, so an element of a type Unity cannot
            // serialize is shared with the original. Unity would leave the whole field as the
            // constructor made it.
            return TryCopy(e, true, ctx, out var c) ? c : e;
        }
    }
}
