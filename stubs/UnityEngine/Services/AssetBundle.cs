// Stand-in for Unity's engine: asset bundles (AssetBundle, AssetBundleCreateRequest, AssetBundleRequest,
// AssetBundleManifest).
// A bundle here is UTF-8 JSON:
//   {"name": "bundle", "assets": [{"name": "Assets/x/clip.anim", "type": "AnimationClip", "length": 2.5},
//                                 {"name": "readme", "type": "TextAsset", "text": "..."}],
//    "bundles": [{"name": "bundle", "dependencies": ["other"]}]}
// TextAsset takes "text" (or "base64"); AudioClip and AnimationClip take "length"; AnimatorOverrideController
// takes "clips", each overriding the clip "original" ({"original": "walk", "name": "walk_b", "length": 0.5}); any
// other type comes back as a blank placeholder of that type with the asset's name. "bundles" feeds the AssetBundleManifest that
// LoadAsset<AssetBundleManifest> gives (from a bundle named "AssetBundleManifest", a bundle with "bundles",
// or an asset of type AssetBundleManifest carrying its own "bundles").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        /// <summary>
        /// The request is already done when it is returned, holding the loaded bundle or null for
        /// bad data, whereas Unity's request finishes on a later frame.
        /// </summary>
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; SetDone(); }
        public AssetBundle assetBundle { get; }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        internal void Read(JToken bundles)
        {
            if (bundles is JArray array)
                foreach (var b in array)
                    dependencies[(string)b["name"] ?? ""] = b["dependencies"]?.Select(d => (string)d).ToArray() ?? new string[0];
        }

        public string[] GetAllAssetBundles() => dependencies.Keys.ToArray();
    }

    public class AssetBundle : Object
    {
        class Entry
        {
            public string key;
            public JObject data;
            public Object instance;
        }

        readonly List<Entry> entries = new List<Entry>();
        JObject root;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                var root = JObject.Parse(Encoding.UTF8.GetString(binary));
                var bundle = new AssetBundle { root = root, name = (string)root["name"] ?? "" };
                if (root["assets"] is JArray list)
                    foreach (var a in list.OfType<JObject>())
                        bundle.entries.Add(new Entry { key = (string)a["name"] ?? "", data = a });
                return bundle;
            }
            catch (Exception e) when (e is Newtonsoft.Json.JsonException || e is ArgumentException || e is InvalidCastException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(LoadFromMemory(binary));

        public string[] GetAllAssetNames() => entries.Select(e => e.key.ToLowerInvariant()).ToArray();
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        public Object LoadAsset(string name, Type type)
        {
            if (name == null || type == null) return null;
            foreach (var e in entries.Where(e => Matches(e.key, name)))
            {
                var found = Resources.Match(Instance(e, type), type);
                if (found != null) return found;
            }
            if (type == typeof(AssetBundleManifest) && (string.Equals(this.name, "AssetBundleManifest", StringComparison.OrdinalIgnoreCase) || root["bundles"] != null))
            {
                var m = new AssetBundleManifest { name = "AssetBundleManifest" };
                m.Read(root["bundles"]);
                return m;
            }
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (var e in entries)
                    if (e.instance != null) Destroy(e.instance);
            entries.Clear();
        }

        // "Assets/Dir/Clip.anim" is found by that path or by "Clip" (case ignored).
        static bool Matches(string key, string name) =>
            string.Equals(key, name, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(Path.GetFileNameWithoutExtension(key), Path.GetFileNameWithoutExtension(name), StringComparison.OrdinalIgnoreCase);

        Object Instance(Entry e, Type asked)
        {
            if (e.instance != null) return e.instance;
            string typeName = (string)e.data["type"];
            Type type = string.IsNullOrEmpty(typeName) ? asked : FindType(typeName);
            if (type == null) return null;
            string shortName = Path.GetFileNameWithoutExtension(e.key);
            Object asset;
            if (type == typeof(TextAsset))
                asset = e.data["base64"] != null ? new TextAsset(Convert.FromBase64String((string)e.data["base64"])) : new TextAsset((string)e.data["text"] ?? "");
            else if (type == typeof(AssetBundleManifest))
            {
                var m = new AssetBundleManifest();
                m.Read(e.data["bundles"] ?? root["bundles"]);
                asset = m;
            }
            else
                asset = Placeholder.Create(type, shortName);
            if (asset == null) return null;
            asset.name = shortName;
            if (e.data["length"] != null)
            {
                if (asset is AudioClip audio) audio.length = (float)e.data["length"];
                if (asset is AnimationClip anim) anim.length = (float)e.data["length"];
            }
            if (asset is AnimatorOverrideController controller && e.data["clips"] is JArray clips)
                foreach (var clip in clips)
                    controller[(string)clip["original"]] = new AnimationClip((string)clip["name"], (float?)clip["length"] ?? 1f);
            return e.instance = asset is Component c ? c.gameObject : asset;
        }

        // A UnityEngine.Object type by simple or full name: the engine's own types first, then the game's.
        static Type FindType(string name)
        {
            bool Fits(Type t) => (t.Name == name || t.FullName == name) && typeof(Object).IsAssignableFrom(t);
            var own = typeof(AssetBundle).Assembly.GetTypes().FirstOrDefault(Fits);
            if (own != null) return own;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                var t = types.FirstOrDefault(Fits);
                if (t != null) return t;
            }
            return null;
        }
    }
}
