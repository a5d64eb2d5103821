/*
 * The blocking half of HttpHelper, run on worker threads: HttpGet returns the body of a GET (null
 * on failure); HttpGetFileSync downloads to a file and reports (version, cur, total) progress,
 * then (version, 0) when done or (version, code) on an error.
 */
using System;
using System.IO;
using System.Net;

public partial class HttpHelper
{
    /// <summary>
    /// Any exception, including the WebException that DownloadString throws for an error status, is
    /// logged and turned into null, so null means failure while an empty body still comes back as
    /// "".
    /// </summary>
    public static string HttpGet(string url)
    {
        try
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = System.Text.Encoding.UTF8;
                return client.DownloadString(url);
            }
        }
        catch (Exception e)
        {
            MixDebug.LogError("HttpGet " + url + ": " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// version is only passed back to each callback unchanged, letting a caller match callbacks to
    /// this request; every callback runs on the calling thread.
    /// </summary>
    public static void HttpGetFileSync(string url, string path, int version, Action<int, long, long> onProgress = null, Action<int, int> onFinish = null, Action<int, int> onError = null)
    {
        try
        {
            string dir = Path.GetDirectoryName(path);
            // An empty dir means path is a bare file name, so no folder is created.
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = new FileStream(path, FileMode.Create))
            {
                // ContentLength is -1 when the server sends no length, so total can stay -1 while
                // cur grows.
                long total = response.ContentLength;
                long cur = 0;
                byte[] buffer = new byte[64 * 1024];
                int read;
                // Read may return fewer than 65536 bytes, so progress fires at most once per
                // chunk, not at fixed sizes.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    cur += read;
                    if (onProgress != null) onProgress(version, cur, total);
                }
            }
            // Runs after the using blocks have closed the file, so onFinish sees the complete file
            // on disk.
            if (onFinish != null) onFinish(version, 0);
        }
        catch (WebException e)
        {
            if (File.Exists(path)) File.Delete(path);
            HttpWebResponse response = e.Response as HttpWebResponse;
            // -1 stands for a failure with no HTTP response, while a server reply passes its
            // status, for example 404.
            if (onError != null) onError(version, response != null ? (int)response.StatusCode : -1);
        }
        catch (Exception)
        {
            if (File.Exists(path)) File.Delete(path);
            if (onError != null) onError(version, -1);
        }
    }
}
