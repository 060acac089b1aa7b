// Stand-in for UnityEngine.Resources (engine not available here): loads the output's Resources/ folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            type = type ?? typeof(Object);
            string ext = ExtFor(path, type);
            if (ext == null) return null;
            bool sprite = ext == ".png" && typeof(Sprite).IsAssignableFrom(type);
            string key = path + (sprite ? ".sprite" : ext) + (ext == ".json" && !typeof(ScriptableObject).IsAssignableFrom(type) ? "#text" : "");
            Object o;
            if (!cache.TryGetValue(key, out o) || o == null)
            {
                o = sprite ? MakeSprite(path) : Read(path, ext, type);
                if (o == null) return null;
                cache[key] = o;
            }
            if (o is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)o).GetComponent(type);
            return type.IsInstanceOfType(o) ? o : null;
        }

        internal static string FilePath(string path, string ext)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", path + ext);
        }

        static string ExtFor(string path, Type t)
        {
            string[] exts;
            if (typeof(GameObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t)) exts = new[] { ".txt" };
            else if (typeof(ScriptableObject).IsAssignableFrom(t)) exts = new[] { ".json" };
            else if (typeof(TextAsset).IsAssignableFrom(t)) exts = new[] { ".bytes", ".json" };
            else if (typeof(Texture).IsAssignableFrom(t) || typeof(Sprite).IsAssignableFrom(t)) exts = new[] { ".png" };
            else if (typeof(AudioClip).IsAssignableFrom(t)) exts = new[] { ".wav" };
            else if (t == typeof(Object)) exts = new[] { ".txt", ".bytes", ".json", ".png", ".wav" };
            else return null;
            foreach (var e in exts) if (File.Exists(FilePath(path, e))) return e;
            return null;
        }

        static Object Read(string path, string ext, Type t)
        {
            string file = FilePath(path, ext), name = Path.GetFileName(path);
            Object o;
            switch (ext)
            {
                case ".txt": return ViewLoader.Load(file, name);
                case ".json":
                    if (!typeof(ScriptableObject).IsAssignableFrom(t) || t.IsAbstract) { o = new TextAsset(File.ReadAllBytes(file)); break; }
                    o = ScriptableObject.CreateInstance(t);
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file), o);
                    break;
                case ".bytes": o = new TextAsset(File.ReadAllBytes(file)); break;
                case ".png": o = Texture2D.FromPng(name, File.ReadAllBytes(file)); break;
                default: o = AudioClip.FromWav(name, File.ReadAllBytes(file)); break;
            }
            if (o != null) o.name = name;
            return o;
        }

        static Object MakeSprite(string path)
        {
            var tex = Load<Texture2D>(path);
            if (tex == null) return null;
            var s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            s.name = tex.name;
            return s;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest();
            Action h = null;
            // The asset is loaded in one synchronous call at the start of the next frame, whereas
            // Unity loads in the background and may take several frames.
            h = () => { EngineHost.FrameStarted -= h; r.asset = Load(path, type); r.Finish(); };
            EngineHost.FrameStarted += h;
            return r;
        }

        public static void UnloadAsset(Object asset)
        {
            if (asset is GameObject || asset is Component)
                throw new ArgumentException("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components");
            // Only the cache entries that refer to the asset are dropped, so a later Load reads
            // the file again. Unity also frees the asset's data from memory.
            var keys = new List<string>();
            foreach (var kv in cache) if (ReferenceEquals(kv.Value, asset)) keys.Add(kv.Key);
            foreach (var k in keys) cache.Remove(k);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        internal void Finish() { isDone = true; }
    }
}
