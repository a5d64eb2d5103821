// Stand-in for UnityEngine asset types (Unity engine): Texture/Texture2D (image bytes, PNG/JPEG size, blank PNG encoder), Sprite, RenderTexture, TextAsset, AssetBundle (text file of views).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine.Host;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width, m_Height;
        public virtual int width { get => m_Width; set => m_Width = value; }
        public virtual int height { get => m_Height; set => m_Height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        internal byte[] m_Bytes;
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { m_Width = width; m_Height = height; format = textureFormat; }
        internal Texture2D() { }
        /// <summary>
        /// Each call makes a new texture without pixel data; Unity returns one shared built-in
        /// texture.
        /// </summary>
        public static Texture2D whiteTexture => new Texture2D(4, 4) { m_Name = "white" };
        public static Texture2D blackTexture => new Texture2D(4, 4) { m_Name = "black" };

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || !ImageSize(data, out var w, out var h)) { m_Width = m_Height = 8; m_Bytes = null; return false; }
            m_Bytes = data; m_Width = w; m_Height = h;
            return true;
        }
        /// <summary>
        /// Copies nothing here; Unity reads pixels from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
        public bool Resize(int w, int h) { m_Width = w; m_Height = h; m_Bytes = null; return true; }
        /// <summary>
        /// Pixel writes are dropped and reads give clear or all-zero colours here; Unity stores and
        /// returns the texture's pixels.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { }
        public void SetPixels(Color[] colors) { }
        public Color GetPixel(int x, int y) => Color.clear;
        public Color[] GetPixels() => new Color[m_Width * m_Height];
        /// <summary>
        /// After LoadImage this returns the encoded file bytes, not the decoded pixels Unity gives.
        /// </summary>
        public byte[] GetRawTextureData() => m_Bytes ?? new byte[m_Width * m_Height * 4];
        /// <summary>
        /// Returns the loaded PNG bytes as they were, or else a blank image of the texture's size;
        /// Unity encodes the current pixels.
        /// </summary>
        public byte[] EncodeToPNG() => m_Bytes != null && IsPng(m_Bytes) ? (byte[])m_Bytes.Clone() : BlankPng(m_Width, m_Height, format == TextureFormat.RGBA32 || format == TextureFormat.ARGB32);
        /// <summary>
        /// Returns PNG data, not JPEG as in Unity, and the quality argument is ignored.
        /// </summary>
        public byte[] EncodeToJPG() => EncodeToPNG();
        public byte[] EncodeToJPG(int quality) => EncodeToPNG();

        static bool IsPng(byte[] d) => d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G';
        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (IsPng(d)) { w = BE(d, 16); h = BE(d, 20); return true; }
            if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    int marker = d[i + 1];
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (d[i + 5] << 8) | d[i + 6]; w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
        static int BE(byte[] d, int o) => (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];

        static uint[] s_Crc;
        static uint Crc(byte[] b, int o, int n)
        {
            if (s_Crc == null)
            {
                var t = new uint[256];
                for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; }
                s_Crc = t;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = o; i < o + n; i++) crc = s_Crc[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, buf, 0);
            Array.Copy(data, 0, buf, 4, data.Length);
            WriteBE(s, data.Length); s.Write(buf, 0, buf.Length); WriteBE(s, (int)Crc(buf, 0, buf.Length));
        }
        static void WriteBE(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        internal static byte[] BlankPng(int w, int h, bool alpha)
        {
            w = Math.Max(1, w); h = Math.Max(1, h);
            int bpp = alpha ? 4 : 3;
            var ms = new MemoryStream();
            ms.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var ihdr = new MemoryStream();
            WriteBE(ihdr, w); WriteBE(ihdr, h); ihdr.Write(new byte[] { 8, (byte)(alpha ? 6 : 2), 0, 0, 0 }, 0, 5);
            Chunk(ms, "IHDR", ihdr.ToArray());
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + w * bpp];
                for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
            }
            Chunk(ms, "IDAT", raw.ToArray());
            Chunk(ms, "IEND", new byte[0]);
            return ms.ToArray();
        }
    }

    public sealed class RenderTexture : Texture
    {
        public int depth;
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
        internal RenderTexture() : this(256, 256, 16) { } // one a view names
        public bool Create() => true;
        public void Release() { }
        public bool IsCreated() => true;
        /// <summary>
        /// Returns a new texture on each call, with none of the pooling Unity's GetTemporary does.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depth = 0) => new RenderTexture(width, height, depth);
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        internal Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, m_Name = texture != null ? texture.name : "" };
        internal static Sprite Blank(string name)
        {
            var t = new Texture2D(8, 8) { m_Name = name };
            return new Sprite { texture = t, rect = new Rect(0, 0, 8, 8), pivot = new Vector2(0.5f, 0.5f), m_Name = name };
        }
    }

    public class TextAsset : Object
    {
        internal byte[] m_Bytes = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { m_Name = name; m_Bytes = bytes; }
        public string text { get { var b = m_Bytes; int o = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0; return Encoding.UTF8.GetString(b, o, b.Length - o); } }
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public sealed class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        readonly List<(string name, string text)> m_Entries = new List<(string, string)>();
        readonly Dictionary<(string, Type), Object> m_Cache = new Dictionary<(string, Type), Object>();
        public bool isStreamedSceneAssetBundle => false;

        /// <summary>
        /// Reads a text file in which each line starting with "=== " opens an entry and the lines
        /// below it form that entry's text; Unity's bundles are binary archives.
        /// </summary>
        internal static AssetBundle Parse(string source, byte[] data)
        {
            if (data == null) return null;
            var text = new TextAsset(source, data).text.Replace("\r\n", "\n");
            var b = new AssetBundle { m_Name = source };
            string cur = null; var sb = new StringBuilder();
            foreach (var line in text.Split('\n'))
            {
                if (line.StartsWith("=== ")) { if (cur != null) b.m_Entries.Add((cur, sb.ToString())); cur = line.Substring(4).Trim(); sb.Clear(); }
                else if (cur != null) sb.Append(line).Append('\n');
            }
            if (cur != null) b.m_Entries.Add((cur, sb.ToString()));
            if (b.m_Entries.Count == 0) { Debug.LogError("The AssetBundle '" + source + "' can't be loaded because it is not a valid AssetBundle."); return null; }
            s_Loaded.Add(b);
            return b;
        }
        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? Parse(Path.GetFileName(path), File.ReadAllBytes(path)) : null;
        public static AssetBundle LoadFromMemory(byte[] binary) => Parse("memory", binary);
        /// <summary>
        /// Loads synchronously and returns a request that is already done; Unity loads in the
        /// background.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { var r = new AssetBundleCreateRequest { m_Bundle = LoadFromFile(path) }; r.SetDone(); return r; }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { var r = new AssetBundleCreateRequest { m_Bundle = LoadFromMemory(binary) }; r.SetDone(); return r; }
        public static AssetBundle[] GetAllLoadedAssetBundles() => s_Loaded.ToArray();

        int Find(string name)
        {
            if (name == null) return -1;
            for (int i = 0; i < m_Entries.Count; i++)
            {
                var n = m_Entries[i].name;
                if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(Path.GetFileNameWithoutExtension(n), name, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(Path.GetFileName(n), name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }
        public bool Contains(string name) => !m_Destroyed && Find(name) >= 0;
        public string[] GetAllAssetNames() => m_Entries.Select(e => e.name.ToLowerInvariant()).ToArray();
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed) return null;
            int i = Find(name);
            if (i < 0) return null;
            var (n, text) = m_Entries[i];
            type = type ?? typeof(Object);
            if (m_Cache.TryGetValue((n, type), out var cached) && cached) return cached;
            string simple = Path.GetFileNameWithoutExtension(n);
            Object o;
            // Textures, sprites, materials and animation clips come back as blank objects named
            // after the entry; Unity loads the stored asset data.
            if (type == typeof(TextAsset)) o = new TextAsset(simple, Encoding.UTF8.GetBytes(text));
            else if (type == typeof(Material)) o = new Material { m_Name = simple };
            else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(8, 8) { m_Name = simple };
            else if (type == typeof(Sprite)) o = Sprite.Blank(simple);
            else if (type == typeof(AnimationClip)) o = new AnimationClip { m_Name = simple };
            else
            {
                var go = text.Trim().Length == 0 ? null : ViewLoader.Parse(text, m_Name + ":" + n);
                if (go == null) return null;
                o = typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : type.IsInstanceOfType(go) ? go : null;
            }
            if (o != null) m_Cache[(n, type)] = o;
            return o;
        }
        public T[] LoadAllAssets<T>() where T : Object => m_Entries.Select(e => LoadAsset<T>(e.name)).Where(x => x != null).ToArray();
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { var r = new AssetBundleRequest { m_Asset = LoadAsset(name, type) }; r.SetDone(); return r; }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in m_Cache.Values) Engine.DestroyNow(o);
            m_Cache.Clear();
            s_Loaded.Remove(this);
            m_Destroyed = true;
        }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in s_Loaded.ToArray()) b.Unload(unloadAllObjects); }
    }
}
