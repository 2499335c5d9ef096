// Stand-in for UnityEngine (Unity engine): GameObject (active state, tag, layer,
// components, hierarchy searches, messages, static Find*).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal SceneData m_Scene;      // meaningful on roots; children use their root's
        internal bool m_IsAsset;         // root of a prefab asset (EngineHost.MakePrefab): outside every scene
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineHost.RegisterGameObject(this);
            m_Transform = (Transform)EngineHost.CreateComponent(this, typeof(Transform));
            if (components != null)
                foreach (var t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored as the layer here, while Unity accepts only layers 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// Any nonempty string is accepted as a tag in this stub, while Unity logs an error for a
        /// tag that is not defined in its tag manager.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        /// <summary>
        /// This is a plain string comparison, so a tag that is not defined just gives false here,
        /// where Unity also logs an error.
        /// </summary>
        public bool CompareTag(string tag) { return m_Tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        // A prefab asset is never active in the hierarchy: it gets no messages and no Find* finds it.
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                if (m_Transform == null) return m_ActiveSelf && !m_IsAsset;
                for (var t = m_Transform; ; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                    if (t.m_Parent == null) return !t.m_GameObject.m_IsAsset;
                }
            }
        }

        // activeSelf of this object and all its parents (component searches on prefabs use this).
        internal bool ActiveChain
        {
            get
            {
                if (m_Destroyed) return false;
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        internal bool InAsset { get { return m_Transform.root.m_GameObject.m_IsAsset; } }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            EngineHost.HierarchyChanged(this);
        }

        public Scene scene
        {
            get
            {
                var root = m_Transform != null ? m_Transform.root.gameObject : this;
                return new Scene(root.m_Scene);
            }
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed) return null;
            return EngineHost.AddComponentPublic(this, componentType);
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
                if (c is T t && !c.m_Destroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components)
                if (c is T t && !c.m_Destroyed) results.Add(t);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            if (includeInactive || ActiveChain) CollectInChildren(this, type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            var list = new List<Component>();
            if (includeInactive || ActiveChain) CollectInChildren(this, typeof(T), includeInactive, list, false);
            foreach (var c in list) results.Add((T)(object)c);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            if (includeInactive || ActiveChain) CollectInChildren(this, type, includeInactive, list, false);
            return list.ToArray();
        }

        static bool CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            if (!includeInactive && !go.m_ActiveSelf) return false;
            foreach (var c in go.m_Components)
            {
                if (c.m_Destroyed || !type.IsInstanceOfType(c)) continue;
                list.Add(c);
                if (firstOnly) return true;
            }
            foreach (var child in go.m_Transform.m_Children)
                if (CollectInChildren(child.m_GameObject, type, includeInactive, list, firstOnly)) return true;
            return false;
        }

        // ---- messages ----
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = activeInHierarchy && Messages.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(GameObject go, string methodName, object value)
        {
            if (!go.m_ActiveSelf || go.m_Destroyed) return false;
            bool received = Messages.Send(go, methodName, value);
            foreach (var child in go.m_Transform.m_Children.ToArray())
                received |= Broadcast(child.m_GameObject, methodName, value);
            return received;
        }

        // ---- static searches (active objects only) ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var go in EngineHost.LiveGameObjects())
                    if (go.name == name && go.activeInHierarchy) return go;
                return null;
            }
            bool anchored = name.StartsWith("/");
            var parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            foreach (var go in EngineHost.LiveGameObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                var t = go.m_Transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--)
                {
                    t = t.m_Parent;
                    ok = t != null && t.m_GameObject.name == parts[i];
                }
                if (ok && anchored && t.m_Parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws a
        /// UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in EngineHost.LiveGameObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// An undefined tag gives an empty array here, where Unity throws a UnityException.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in EngineHost.LiveGameObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
