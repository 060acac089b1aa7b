// Stand-in for UnityEngine.PlayerPrefs (engine not available here): kept in PlayerPrefs.json under persistentDataPath, written on every change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> store;
        static string file;

        static Dictionary<string, object> Store
        {
            get
            {
                if (store != null) return store;
                file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                store = new Dictionary<string, object>();
                if (File.Exists(file))
                    foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) ?? store)
                        store[kv.Key] = kv.Value is long ? (object)(int)(long)kv.Value : kv.Value is double ? (object)(float)(double)kv.Value : kv.Value as string;
                return store;
            }
        }

        static T Get<T>(string key, T def)
        {
            lock (typeof(PlayerPrefs))
            {
                object v;
                return Store.TryGetValue(key, out v) && v is T ? (T)v : def;
            }
        }

        static void Put(string key, object value)
        {
            lock (typeof(PlayerPrefs))
            {
                Store[key] = value;
                // Every set rewrites the whole file at once, whereas Unity keeps changes in memory
                // and writes them on Save or when the application quits.
                Save();
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static void SetString(string key, string value) { Put(key, value ?? ""); }
        public static bool HasKey(string key) { lock (typeof(PlayerPrefs)) return Store.ContainsKey(key); }

        public static void Save()
        {
            lock (typeof(PlayerPrefs))
            {
                var s = Store;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file + ".tmp", JsonConvert.SerializeObject(s, Formatting.Indented));
                if (File.Exists(file)) File.Delete(file);
                File.Move(file + ".tmp", file);
            }
        }
    }
}
