// Stand-in for Unity's engine: PlayerPrefs, kept in PlayerPrefs.json under Application.persistentDataPath.
// Every change is written at once, so a later run (or a fresh load) reads it back.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        // Loads the file the first time, and again whenever the data folder changes.
        static Store Data
        {
            get
            {
                string path = FilePath;
                if (store == null || loadedFrom != path)
                {
                    store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                    loadedFrom = path;
                }
                return store;
            }
        }

        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value ?? ""; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;

        public static bool HasKey(string key) =>
            Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);

        public static void DeleteKey(string key) { Remove(key); Save(); }

        public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));

        /// <summary>Forgets what is in memory; the next call reads the file again.</summary>
        public static void Reload() => store = null;

        static void Remove(string key)
        {
            var d = Data;
            d.ints.Remove(key);
            d.floats.Remove(key);
            d.strings.Remove(key);
        }
    }
}
