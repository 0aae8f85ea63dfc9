// Stand-in of the Unity engine: Resources.Load of what Assets/Resources held (Resources/ beside the program),
// TextAsset and Sprite (the art is missing: every sprite is a blank placeholder named after its path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class Sprite : Object { }

    public sealed class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }
    }

    public static class Resources
    {
        /// <summary>Prefab layouts (parsed once, never in the scene) and placeholder sprites, by path.</summary>
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>A path under Prefabs/ loads a GameObject, any other a TextAsset.</summary>
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        private static Object Load(string path, Type type)
        {
            if (type == typeof(Object)) type = path.StartsWith("Prefabs/") ? typeof(GameObject) : typeof(TextAsset);
            if (type == typeof(Sprite)) return Cached("sprite:" + path, () => new Sprite { name = path });
            string file = FindFile(path);
            if (file == null) return null;
            if (type == typeof(GameObject)) return Cached(file, () => Layout.Parse(File.ReadAllText(file), file));
            if (type == typeof(TextAsset)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            return null;
        }

        private static Object Cached(string key, Func<Object> make)
        {
            if (!assets.TryGetValue(key, out Object asset)) assets[key] = asset = make();
            return asset;
        }

        /// <summary>Resources/&lt;path&gt;.&lt;any extension&gt; under the program's folder, or null.</summary>
        private static string FindFile(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string[] files = Directory.GetFiles(dir, Path.GetFileName(path) + ".*");
            return files.Length > 0 ? files[0] : null;
        }
    }
}
