// Stand-in for UnityEngine (Unity engine): object model base class Object
// (identity, null once destroyed, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        int m_InstanceId = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_Dying;     // being destroyed: messages running, still alive

        public Object() { }

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        public override string ToString()
        {
            return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (other != null && o is null) return false;
            return this == o;
        }

        public override int GetHashCode() { return m_InstanceId; }

        internal static bool IsAlive(Object o) { return !(o is null) && !o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = !IsAlive(x), yn = !IsAlive(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        // Copy used for non-GameObject assets (ScriptableObject, Material, ...).
        internal Object ShallowClone()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextId;
            copy.m_Destroyed = false;
            copy.m_Dying = false;
            return copy;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsAlive(obj)) return;
            EngineHost.ScheduleDestroy(obj, t);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so assets are destroyed here too, while Unity refuses
        /// to destroy an asset and logs an error unless the flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (!IsAlive(obj)) return;
            EngineHost.DestroyNow(obj);
        }

        /// <summary>
        /// For a child object, this stub moves its whole root hierarchy, while Unity only accepts
        /// root GameObjects and warns for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go is null && target is Component c) go = c.gameObject;
            if (!IsAlive(go) || go.InAsset) return;
            SceneManagement.SceneManager.MoveToDontDestroy(go.transform.root.gameObject);
        }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, false, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, false, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, worldPositionStays, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, true, true, true, position, rotation);
        }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T), false); }

        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            Object found = null;
            EngineHost.ForEachLiveObject(type, includeInactive, o => { found = o; return false; });
            return found;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            EngineHost.ForEachLiveObject(typeof(T), includeInactive, o => { list.Add((T)o); return true; });
            return list.ToArray();
        }
    }
}
