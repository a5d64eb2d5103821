// Stand-in for LeanLoader's loader (LeanLoader.load, LLOptions) from the "LeanLoader" image-loading asset: downloads over HttpClient, memory and file caches, callbacks on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Host;

public class LLOptions
{
    public Action<Texture2D> onImageLoad;
    public bool useCache;
    public bool useFile;
    public int cacheLife = 3600 * 24;

    public LLOptions setUseCache(bool useCache) { this.useCache = useCache; return this; }
    public LLOptions setUseFile(bool useFile) { this.useFile = useFile; return this; }
    public LLOptions setCacheLife(int cacheLife) { this.cacheLife = cacheLife; return this; }
}

public static class LeanLoader
{
    static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
    // The memory cache keeps the file's bytes: each load hands a new texture, which its caller may destroy.
    static readonly Dictionary<string, (byte[] data, DateTime time)> s_Memory = new Dictionary<string, (byte[], DateTime)>();

    static string FileFor(string url)
    {
        var hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
        return Path.Combine(Application.persistentDataPath, "LeanLoader", hash);
    }

    public static LeanLoading load(string url, LLOptions options)
    {
        options ??= new LLOptions();
        var loading = new LeanLoading { cacheName = url };
        if (options.useCache && s_Memory.TryGetValue(url, out var hit) && (DateTime.UtcNow - hit.time).TotalSeconds < options.cacheLife)
        {
            loading.cacheUsed = true;
            loading.fakeProgress = 1f;
            Engine.Post(() => options.onImageLoad?.Invoke(NewTexture(url, hit.data)));
            return loading;
        }
        string file = options.useFile ? FileFor(url) : null;
        Engine.BeginWork();
        Task.Run(async () =>
        {
            byte[] data = null;
            string error = null;
            try
            {
                if (file != null && File.Exists(file) && (DateTime.UtcNow - File.GetLastWriteTimeUtc(file)).TotalSeconds < options.cacheLife)
                {
                    data = File.ReadAllBytes(file);
                    loading.cacheUsed = true;
                }
                else
                {
                    var uri = new Uri(url);
                    data = uri.IsFile ? File.ReadAllBytes(uri.LocalPath) : await s_Client.GetByteArrayAsync(uri);
                    if (file != null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        File.WriteAllBytes(file, data);
                    }
                }
            }
            catch (Exception e) { error = e.Message; }
            Engine.Post(() =>
            {
                loading.fakeProgress = 1f;
                if (error != null) { Debug.LogWarning("LeanLoader: failed to load " + url + ": " + error); return; }
                if (options.useCache) s_Memory[url] = (data, DateTime.UtcNow);
                options.onImageLoad?.Invoke(NewTexture(url, data));
            });
            Engine.EndWork();
        });
        return loading;
    }

    static Texture2D NewTexture(string url, byte[] data)
    {
        var tex = new Texture2D(2, 2);
        tex.name = Path.GetFileName(new Uri(url).AbsolutePath);
        tex.LoadImage(data);
        return tex;
    }
}
