// Stand-in for UnityEngine.WWW (Unity engine): HTTP(S) and file:// downloads over System.Net.Http off the main thread, with the bundle cache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Host;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        internal static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        readonly string m_Url;
        volatile bool m_Done;
        byte[] m_Bytes;
        string m_Error;
        AssetBundle m_Bundle;
        bool m_BundleRead;
        Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            Engine.BeginWork();
            Task.Run(() => Fetch(postData, headers, null));
        }
        WWW(string url, string cacheFile)
        {
            m_Url = url;
            Engine.BeginWork();
            Task.Run(() => Fetch(null, null, cacheFile));
        }

        async Task Fetch(byte[] post, Dictionary<string, string> headers, string cacheFile)
        {
            byte[] bytes = null; string error = null; var resp = new Dictionary<string, string>();
            try
            {
                if (cacheFile != null && File.Exists(cacheFile)) bytes = File.ReadAllBytes(cacheFile);
                else if (m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || (!m_Url.Contains("://") && File.Exists(m_Url)))
                {
                    var path = m_Url.Contains("://") ? Uri.UnescapeDataString("/" + m_Url.Substring(7).TrimStart('/')) : m_Url; // file:///p and file:////p (a "file:///" prefix on an absolute path)
                    if (File.Exists(path)) bytes = File.ReadAllBytes(path); else error = "Couldn't open file " + path;
                }
                else
                {
                    var req = new HttpRequestMessage(post != null ? HttpMethod.Post : HttpMethod.Get, m_Url);
                    if (post != null) req.Content = new ByteArrayContent(post);
                    if (headers != null)
                        foreach (var kv in headers)
                            if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null) req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    using (var r = await s_Http.SendAsync(req))
                    {
                        bytes = await r.Content.ReadAsByteArrayAsync();
                        foreach (var h in r.Headers) resp[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                        foreach (var h in r.Content.Headers) resp[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                        if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                        else if (cacheFile != null) { Directory.CreateDirectory(Path.GetDirectoryName(cacheFile)); File.WriteAllBytes(cacheFile, bytes); }
                    }
                }
            }
            catch (Exception e) { error = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message; }
            Engine.Post(() => { m_Bytes = bytes ?? new byte[0]; m_Error = error; m_Headers = resp; m_Done = true; });
            Engine.EndWork();
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) => LoadFromCacheOrDownload(url, version, 0);
        /// <summary>
        /// The crc argument is ignored here. Unity checks a downloaded bundle against a nonzero CRC
        /// and fails the load if they do not match.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            string hash;
            using (var sha = SHA1.Create()) hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "").ToLowerInvariant();
            return new WWW(url, Path.Combine(Caching.Folder, hash + "_" + version));
        }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");

        public override bool keepWaiting => !m_Done;
        public string url => m_Url;
        public bool isDone => m_Done;
        /// <summary>
        /// Progress jumps straight from 0 to 1 on completion here, whereas Unity reports the
        /// fraction downloaded so far.
        /// </summary>
        public float progress => m_Done ? 1f : 0f;
        public float uploadProgress => m_Done ? 1f : 0f;
        public int bytesDownloaded => m_Done ? m_Bytes.Length : 0;
        public string error => m_Done ? m_Error : null;
        public byte[] bytes => m_Done ? m_Bytes : new byte[0];
        public string text => m_Done ? new TextAsset("", m_Bytes).text : "";
        public Dictionary<string, string> responseHeaders => m_Headers;
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(8, 8) { m_Name = LeafName() };
                if (m_Done) t.LoadImage(m_Bytes);
                return t;
            }
        }
        public Texture2D textureNonReadable => texture;
        public void LoadImageIntoTexture(Texture2D tex) { if (m_Done) tex.LoadImage(m_Bytes); }
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Done || m_Error != null) return null;
                if (!m_BundleRead) { m_BundleRead = true; m_Bundle = AssetBundle.Parse(LeafName(), m_Bytes); }
                return m_Bundle;
            }
        }
        string LeafName()
        {
            var u = m_Url.Split('?')[0].TrimEnd('/');
            return Path.GetFileNameWithoutExtension(u.Substring(u.LastIndexOf('/') + 1));
        }
        /// <summary>
        /// Dispose does nothing here, whereas Unity aborts a download that is still in progress and
        /// releases the object's resources.
        /// </summary>
        public void Dispose() { }
    }
}
