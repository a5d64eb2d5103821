// Stand-in for UnityEngine.Resources (Unity engine): loads views (.prefab text), images and text files from Engine.ResourcesPath, cached per path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    /// <summary>
    /// Finds resource files under Engine.ResourcesPath by the extensions that fit the requested
    /// type, first by exact path and then by a case-insensitive walk, and turns them into views,
    /// textures, sprites or text assets; LoadFile caches each result by file and reloads it once it
    /// is destroyed or the cache is cleared.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        static readonly string[] ViewExt = { ".prefab" }, ImageExt = { ".png", ".jpg", ".jpeg" },
            TextExt = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".md" };

        internal static void ClearCache() => s_Cache.Clear();
        static string[] Exts(Type t)
        {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) return ViewExt;
            if (t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(Sprite)) return ImageExt;
            if (t == typeof(TextAsset)) return TextExt;
            return ViewExt.Concat(ImageExt).Concat(TextExt).ToArray();
        }
        internal static string FindFile(string path, string[] exts)
        {
            var root = Engine.ResourcesPath;
            foreach (var e in exts)
            {
                var f = Path.Combine(root, path + e);
                if (File.Exists(f)) return f;
            }
            var dir = root;
            var parts = path.Replace('\\', '/').Split('/');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(dir)) return null;
                var d = Directory.GetDirectories(dir).FirstOrDefault(x => string.Equals(Path.GetFileName(x), parts[i], StringComparison.OrdinalIgnoreCase));
                if (d == null) return null;
                dir = d;
            }
            if (!Directory.Exists(dir)) return null;
            var last = parts[parts.Length - 1];
            return Directory.GetFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)
                && exts.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => Array.IndexOf(exts, Path.GetExtension(f).ToLowerInvariant())).FirstOrDefault();
        }
        internal static Object LoadFile(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            bool sprite = type == typeof(Sprite) && ImageExt.Contains(ext);
            var key = (file, sprite ? typeof(Sprite) : typeof(Object));
            if (!s_Cache.TryGetValue(key, out var o) || !o)
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (ext == ".prefab") o = ViewLoader.Parse(File.ReadAllText(file), file);
                else if (ImageExt.Contains(ext))
                {
                    if (sprite) { var tex = (Texture2D)LoadFile(file, typeof(Texture2D)); o = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)); }
                    else { var tex = new Texture2D(8, 8) { m_Name = name }; tex.LoadImage(File.ReadAllBytes(file)); o = tex; }
                }
                else o = new TextAsset(name, File.ReadAllBytes(file));
                if (o != null) s_Cache[key] = o;
            }
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var file = FindFile(path, Exts(systemTypeInstance));
            return file == null ? null : LoadFile(file, systemTypeInstance);
        }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var exts = Exts(systemTypeInstance);
            var dir = Path.Combine(Engine.ResourcesPath, path ?? "");
            var list = new List<Object>();
            if (Directory.Exists(dir))
            {
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(x => x, StringComparer.Ordinal))
                    if (exts.Contains(Path.GetExtension(f).ToLowerInvariant()))
                    {
                        var o = LoadFile(f, systemTypeInstance);
                        if (o != null) list.Add(o);
                    }
            }
            else
            {
                var o = Load(path, systemTypeInstance);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        /// <summary>
        /// Loads synchronously and is done on return; Unity loads in the background.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { var r = new ResourceRequest { m_Asset = Load(path, type) }; r.SetDone(); return r; }
        /// <summary>
        /// Unloads nothing here; Unity frees assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var r = new AsyncOperation(); r.SetDone(); return r; }
        /// <summary>
        /// Does nothing here; Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => FindObjectsOfTypeAll(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var list = new List<Object>();
            var gos = Engine.SceneObjects(true).Concat(s_Cache.Values.OfType<GameObject>().Where(g => g).SelectMany(g => g.Walk(true))).Distinct();
            foreach (var go in gos)
            {
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add(c);
            }
            foreach (var o in AssetBundle.s_Loaded.Cast<Object>().Concat(s_Cache.Values.Where(v => !(v is GameObject))))
                if (type.IsInstanceOfType(o) && o) list.Add(o);
            return list.Distinct().ToArray();
        }
    }
}
