// Stand-in for Unity's engine: Resources, ResourceRequest and TextAsset.
// The host registers assets by path with Resources.Register; a path nobody registered gives a blank
// placeholder of the asked type, named after the path's last part (kept, so the same path gives the same asset).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        public TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }

        public string text => Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Makes Load(path) return this asset (several assets of different types may share a path;
        /// a null asset forgets the path).</summary>
        public static void Register(string path, Object asset)
        {
            if ((object)asset == null) { assets.Remove(path); return; }
            if (!assets.TryGetValue(path, out var list)) assets[path] = list = new List<Object>();
            list.RemoveAll(a => a == null || a.GetType() == asset.GetType());
            list.Insert(0, asset);
        }

        /// <summary>Forgets every registered asset and placeholder.</summary>
        public static void Clear() => assets.Clear();
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || systemTypeInstance == null) return null;
            if (assets.TryGetValue(path, out var list))
                foreach (var a in list)
                {
                    var found = Match(a, systemTypeInstance);
                    if (found != null) return found;
                }
            var placeholder = Placeholder.Create(systemTypeInstance, path.Substring(path.LastIndexOf('/') + 1));
            if (placeholder != null)
            {
                if (!assets.TryGetValue(path, out list)) assets[path] = list = new List<Object>();
                list.Add(placeholder is Component c ? c.gameObject : placeholder);
            }
            return placeholder;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        /// <summary>The asset itself when it is of the type, the prefab's component of that type, else null.</summary>
        internal static Object Match(Object asset, Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }
    }

    /// <summary>Blank assets of a given type.</summary>
    internal static class Placeholder
    {
        internal static Object Create(Type type, string name)
        {
            if (type == typeof(Object)) type = typeof(TextAsset);
            if (!typeof(Object).IsAssignableFrom(type)) return null;
            Object result;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                result = ScriptableObject.CreateInstance(type);
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // A prefab: an inactive GameObject that outlives scene changes.
                var go = new GameObject(name);
                go.SetActive(false);
                Object.DontDestroyOnLoad(go);
                if (type == typeof(GameObject)) return go;
                var component = type == typeof(Transform) ? go.transform : go.AddComponent(type);
                return component;
            }
            else
            {
                try { result = (Object)Activator.CreateInstance(type, true); }
                catch (Exception) { return null; }
            }
            if (result != null) result.name = name;
            return result;
        }
    }
}
