// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): HTTP GET over System.Net.Http, finished on the main thread.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Host;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request shares one client with a fixed 60-second timeout, unlike Unity, whose
        /// timeout property defaults to 0, meaning no timeout.
        /// </summary>
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        public const string kHttpVerbGET = "GET";

        UnityWebRequestAsyncOperation m_Op;
        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Op != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
            Engine.BeginWork();
            Task.Run(async () =>
            {
                long code = 0; byte[] body = null; string err = null;
                try
                {
                    using var msg = new HttpRequestMessage(new HttpMethod(method), url);
                    using var resp = await s_Client.SendAsync(msg);
                    code = (long)resp.StatusCode;
                    body = await resp.Content.ReadAsByteArrayAsync();
                    if (code >= 400) err = "HTTP/1.1 " + code + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { err = (e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host") + " (" + e.Message + ")"; code = 0; body = null; }
                Engine.Post(() =>
                {
                    // This stub logs a warning for each network failure, which Unity does not do.
                    if (code == 0) Debug.LogWarning("UnityWebRequest " + url + ": " + err);
                    responseCode = code; error = err; isNetworkError = code == 0;
                    if (downloadHandler != null) { downloadHandler.m_Data = body; downloadHandler.isDone = true; }
                    isDone = true;
                    m_Op.SetDone();
                    Engine.EndWork();
                });
            });
            return m_Op;
        }

        public void Dispose() => downloadHandler?.Dispose();
    }
}
