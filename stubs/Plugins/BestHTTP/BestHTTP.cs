// Stand-in for BestHTTP's core (HTTPRequest, HTTPResponse, HTTPManager, ConnectionBase, StreamList): requests over System.Net.Http.HttpClient, finished callbacks on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Host;

namespace BestHTTP
{
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public enum HTTPConnectionStates { Initial, Processing, Free, AbortRequested, TimedOut, Closed }

    public sealed class HTTPRequest
    {
        public Uri Uri { get; private set; }
        /// <summary>
        /// This is always the original Uri here; in BestHTTP it becomes the redirect target once a
        /// redirect is followed.
        /// </summary>
        public Uri CurrentUri => Uri;
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public OnUploadProgressDelegate OnUploadProgress;
        public HTTPRequestStates State { get; internal set; }
        public Exception Exception { get; internal set; }
        public HTTPResponse Response { get; internal set; }
        public byte[] RawData { get; set; }
        public bool UseStreaming { get; set; }
        public TimeSpan Timeout { get; set; } = HTTPManager.RequestTimeout;
        public TimeSpan ConnectTimeout { get; set; } = HTTPManager.ConnectTimeout;
        internal readonly Dictionary<string, List<string>> Headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        internal volatile bool AbortRequested;
        internal CancellationTokenSource Cancel;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri; MethodType = methodType; Callback = callback;
        }

        public void SetHeader(string name, string value) => Headers[name] = new List<string> { value };
        public HTTPRequest Send() => HTTPManager.SendRequest(this);
        public void Abort()
        {
            AbortRequested = true;
            try { Cancel?.Cancel(); } catch (ObjectDisposedException) { }
        }
    }

    public class HTTPResponse
    {
        public HTTPRequest baseRequest { get; private set; }
        public int VersionMajor { get; protected set; } = 1;
        public int VersionMinor { get; protected set; } = 1;
        public int StatusCode { get; protected set; }
        public string Message { get; protected set; }
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
        public bool IsFromCache { get; private set; }
        public bool IsStreamed { get; private set; }
        public Dictionary<string, List<string>> Headers { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        public byte[] Data { get; internal set; }
        string m_Text;
        public string DataAsText => Data == null ? null : (m_Text ??= Encoding.UTF8.GetString(Data));
        readonly Stream m_Stream;

        internal HTTPResponse(HTTPRequest request, Stream stream, bool isStreamed, bool isFromCache)
        {
            baseRequest = request; m_Stream = stream; IsStreamed = isStreamed; IsFromCache = isFromCache;
        }

        internal HTTPResponse(HTTPRequest request, int statusCode, string message, byte[] data)
        {
            baseRequest = request; StatusCode = statusCode; Message = message; Data = data;
        }

        public string GetFirstHeaderValue(string name) => Headers.TryGetValue(name, out var v) && v.Count > 0 ? v[0] : null;
        internal void AddHeader(string name, string value)
        {
            if (!Headers.TryGetValue(name, out var list)) Headers[name] = list = new List<string>();
            list.Add(value);
        }

        // Reads an HTTP/1.x response from the stream: status line, headers, then the body
        // (Content-Length bytes, or everything up to the end of the stream).
        internal virtual bool Receive(int forceReadRawContentLength = -1, bool readPayloadData = true)
        {
            string status = ReadLine();
            if (string.IsNullOrEmpty(status)) return false;
            var parts = status.Split(new[] { ' ' }, 3);
            if (parts.Length < 2 || !parts[0].StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase) || !int.TryParse(parts[1], out var code)) return false;
            var ver = parts[0].Substring(5).Split('.');
            if (ver.Length == 2 && int.TryParse(ver[0], out var ma) && int.TryParse(ver[1], out var mi)) { VersionMajor = ma; VersionMinor = mi; }
            StatusCode = code;
            Message = parts.Length > 2 ? parts[2] : string.Empty;
            for (string line = ReadLine(); !string.IsNullOrEmpty(line); line = ReadLine())
            {
                int c = line.IndexOf(':');
                if (c > 0) AddHeader(line.Substring(0, c).Trim(), line.Substring(c + 1).Trim());
            }
            if (!readPayloadData) return true;
            long len = forceReadRawContentLength;
            // Chunked transfer encoding is not decoded here, unlike BestHTTP. When there is no
            // Content-Length, the body runs to the end of the stream.
            if (len < 0 && long.TryParse(GetFirstHeaderValue("content-length"), out var cl)) len = cl;
            var body = new MemoryStream();
            var buf = new byte[8192];
            while (len < 0 || body.Length < len)
            {
                int n = m_Stream.Read(buf, 0, len < 0 ? buf.Length : (int)Math.Min(buf.Length, len - body.Length));
                if (n <= 0) break;
                body.Write(buf, 0, n);
            }
            if (len >= 0 && body.Length < len) return false;
            Data = body.ToArray();
            return true;
        }

        string ReadLine()
        {
            var sb = new StringBuilder();
            int b;
            while ((b = m_Stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r') sb.Append((char)b);
            return b < 0 && sb.Length == 0 ? null : sb.ToString();
        }
    }

    public static class HTTPManager
    {
        public static TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);
        public static TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);
        static HttpClient s_Client;
        static HttpClient Client => s_Client ??= new HttpClient(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout, AllowAutoRedirect = true }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public static HTTPRequest SendRequest(string url, OnRequestFinishedDelegate callback) =>
            SendRequest(new HTTPRequest(new Uri(url), callback));
        public static HTTPRequest SendRequest(string url, HTTPMethods methodType, OnRequestFinishedDelegate callback) =>
            SendRequest(new HTTPRequest(new Uri(url), methodType, callback));

        /// <summary>
        /// Each request starts at once on a pool task, without BestHTTP's queueing and its
        /// per-server connection limit.
        /// </summary>
        public static HTTPRequest SendRequest(HTTPRequest request)
        {
            request.State = HTTPRequestStates.Queued;
            Engine.BeginWork();
            Task.Run(() => Process(request));
            return request;
        }

        static async Task Process(HTTPRequest r)
        {
            r.State = HTTPRequestStates.Processing;
            try
            {
                if (r.CurrentUri.IsFile) new FileConnection(r.CurrentUri.Host).Process(r);
                else await ProcessHttp(r);
            }
            catch (Exception e)
            {
                r.Response = null;
                if (r.AbortRequested) r.State = HTTPRequestStates.Aborted;
                else if (e is OperationCanceledException && r.Cancel != null && r.Cancel.IsCancellationRequested) r.State = HTTPRequestStates.TimedOut;
                else if (e is OperationCanceledException || e.InnerException is TimeoutException) r.State = HTTPRequestStates.ConnectionTimedOut;
                else { r.Exception = e; r.State = HTTPRequestStates.Error; }
            }
            finally
            {
                r.Cancel?.Dispose();
                long up = r.RawData?.LongLength ?? 0;
                Engine.Post(() =>
                {
                    // Upload progress is reported only once, with the full size, just before the
                    // callback. BestHTTP reports it repeatedly while the body is being sent.
                    if (up > 0 && r.OnUploadProgress != null) r.OnUploadProgress(r, up, up);
                    r.Callback?.Invoke(r, r.Response);
                });
                Engine.EndWork();
            }
        }

        static async Task ProcessHttp(HTTPRequest r)
        {
            r.Cancel = new CancellationTokenSource(r.Timeout);
            if (r.AbortRequested) r.Cancel.Cancel();
            var msg = new HttpRequestMessage(new HttpMethod(r.MethodType.ToString().ToUpperInvariant()), r.CurrentUri);
            if (r.RawData != null) msg.Content = new ByteArrayContent(r.RawData);
            foreach (var h in r.Headers)
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value))
                {
                    msg.Content ??= new ByteArrayContent(Array.Empty<byte>());
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            // The whole body is read before the request completes, whatever UseStreaming says.
            // With streaming on, BestHTTP hands the body over in fragments as it arrives.
            using var resp = await Client.SendAsync(msg, HttpCompletionOption.ResponseContentRead, r.Cancel.Token);
            var data = await resp.Content.ReadAsByteArrayAsync(r.Cancel.Token);
            var response = new HTTPResponse(r, (int)resp.StatusCode, resp.ReasonPhrase ?? string.Empty, data);
            foreach (var h in resp.Headers.Concat(resp.Content.Headers))
                foreach (var v in h.Value) response.AddHeader(h.Key, v);
            r.Response = response;
            r.State = HTTPRequestStates.Finished;
        }
    }

    internal abstract class ConnectionBase : IDisposable
    {
        public string ServerAddress { get; protected set; }
        public HTTPConnectionStates State { get; protected set; }
        public HTTPRequest CurrentRequest { get; protected set; }
        public DateTime TimedOutStart { get; protected set; }

        protected ConnectionBase(string serverAddress) { ServerAddress = serverAddress; }

        internal abstract void Abort(HTTPConnectionStates newState);

        protected virtual void ThreadFunc(object param) { }

        // Runs the request on the calling (worker) thread, as BestHTTP's connection thread does.
        internal void Process(HTTPRequest request)
        {
            State = HTTPConnectionStates.Processing;
            CurrentRequest = request;
            if (request.AbortRequested) Abort(HTTPConnectionStates.AbortRequested);
            ThreadFunc(null);
        }

        public virtual void Dispose() { }
    }

    // Chains streams: writes go to the current stream, reads continue from one stream to the next.
    internal sealed class StreamList : Stream
    {
        readonly Stream[] m_Streams;
        int m_Index;

        public StreamList(params Stream[] streams) { m_Streams = streams; }

        public override bool CanRead => m_Index < m_Streams.Length && m_Streams[m_Index].CanRead;
        public override bool CanSeek => false;
        public override bool CanWrite => m_Index < m_Streams.Length && m_Streams[m_Index].CanWrite;
        public override long Length => m_Streams.Sum(s => s.Length);
        public override long Position { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public override void Flush() { foreach (var s in m_Streams) s.Flush(); }
        public override void SetLength(long value) => throw new NotImplementedException();

        public override int Read(byte[] buffer, int offset, int count)
        {
            while (m_Index < m_Streams.Length)
            {
                int n = m_Streams[m_Index].Read(buffer, offset, count);
                if (n > 0) return n;
                m_Index++;
            }
            return 0;
        }

        public override void Write(byte[] buffer, int offset, int count) => m_Streams[m_Index].Write(buffer, offset, count);

        public void Write(string str)
        {
            var bytes = Encoding.UTF8.GetBytes(str);
            Write(bytes, 0, bytes.Length);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (origin != SeekOrigin.Begin || offset != 0) throw new NotSupportedException();
            foreach (var s in m_Streams) s.Seek(0, SeekOrigin.Begin);
            m_Index = 0;
            return 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) foreach (var s in m_Streams) s.Dispose();
            base.Dispose(disposing);
        }
    }

    namespace ServerSentEvents
    {
        /// <summary>
        /// Both classes are empty here; BestHTTP's EventSource connects to a server-sent events
        /// stream and raises an event for each message it receives.
        /// </summary>
        public sealed class EventSource { }
        public sealed class Message { }
    }

    namespace Connections.TimingHelpers { }
    namespace Examples { }
}
