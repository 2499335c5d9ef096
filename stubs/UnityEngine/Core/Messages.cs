// Stand-in for UnityEngine (Unity engine): finding and calling script messages
// (Awake, Start, Update, ..., SendMessage) by name through reflection, cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        internal sealed class Set
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        }

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Set> s_Sets = new Dictionary<Type, Set>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Named = new Dictionary<(Type, string), MethodInfo[]>();

        static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) ||
                   t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        // Parameterless instance method, most derived first.
        static MethodInfo Find(Type type, string name)
        {
            for (var t = type; !IsEngineBase(t); t = t.BaseType)
            {
                var m = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (m != null && !m.IsGenericMethodDefinition) return m;
            }
            return null;
        }

        public static Set For(Type type)
        {
            if (s_Sets.TryGetValue(type, out var set)) return set;
            set = new Set
            {
                Awake = Find(type, "Awake"),
                OnEnable = Find(type, "OnEnable"),
                Start = Find(type, "Start"),
                FixedUpdate = Find(type, "FixedUpdate"),
                Update = Find(type, "Update"),
                LateUpdate = Find(type, "LateUpdate"),
                OnDisable = Find(type, "OnDisable"),
                OnDestroy = Find(type, "OnDestroy"),
                OnApplicationQuit = Find(type, "OnApplicationQuit"),
            };
            s_Sets[type] = set;
            return set;
        }

        // Calls a message; an exception is reported and swallowed. A returned IEnumerator
        // (IEnumerator Start) runs as a coroutine.
        public static void Call(object target, MethodInfo m)
        {
            if (m == null) return;
            object result;
            try { result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { EngineHost.Report(e); return; }
            // Any message that returns an IEnumerator is started here as a coroutine, unlike
            // Unity, which accepts a coroutine Start but not a coroutine Awake, OnEnable or
            // Update.
            if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject != null && mb.gameObject.activeInHierarchy)
                EngineHost.StartCoroutine(mb, routine);
        }

        static MethodInfo[] Named(Type type, string name)
        {
            var key = (type, name);
            if (s_Named.TryGetValue(key, out var arr)) return arr;
            var list = new List<MethodInfo>();
            for (var t = type; !IsEngineBase(t); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            arr = list.ToArray();
            s_Named[key] = arr;
            return arr;
        }

        static MethodInfo Pick(Type type, string name, object value, bool allowArgless)
        {
            MethodInfo argless = null;
            foreach (var m in Named(type, name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) { if (argless == null) argless = m; continue; }
                var pt = ps[0].ParameterType;
                if (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value))
                    return m;
            }
            return allowArgless ? argless : null;
        }

        // SendMessage to every MonoBehaviour of one GameObject (enabled or not).
        public static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                var m = Pick(mb.GetType(), name, value, true);
                if (m == null) continue;
                received = true;
                try { m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null); }
                catch (Exception e) { EngineHost.Report(e); }
            }
            return received;
        }
    }
}
