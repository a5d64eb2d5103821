#region

using System;
using System.Collections.Generic;

#endregion

namespace BestHTTP
{
    #region Enums

    /// <summary>
    ///     Enum representation of HTTP methods.
    /// </summary>
    public enum HTTPMethods : byte { Get, Head, Post, Put, Delete, Patch }

    /// <summary>
    ///     What protocol should the plugin used to send requests.
    /// </summary>
    public enum SupportedProtocols
    {
        // WARNING: Enum order is important!
        // Unknown can mean 2 things:
        //  - When the plugin doesn't know the protocol, or
        //  - When the protocol has been negotiated via ALPN during the TLS handshake.
        Unknown,
        HTTP,
        WebSocket,
        ServerSentEvents
    }

    #endregion

    #region Delegate Definitions

    /// <summary>
    ///     Delegate for tracking download progress of a request.
    /// </summary>
    /// <param name="originalRequest">The original request which the progress are for.</param>
    /// <param name="downloaded">Downloaded bytes.</param>
    /// <param name="downloadLength">Lenght of bytes to download. It can be negative if the length is unknown.</param>
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

    /// <summary>
    ///     Delegate for tracking upload progress of a request.
    /// </summary>
    /// <param name="originalRequest">The original request which the progress are for.</param>
    /// <param name="uploaded">Uploaded bytes.</param>
    /// <param name="uploadLength">Lenght of bytes to upload. It can be negative if the length is unknown.</param>
    public delegate void OnUploadProgressDelegate(HTTPRequest originalRequest, long uploaded, long uploadLength);

    /// <summary>
    ///     Delegate for being able to track request's state changes.
    /// </summary>
    /// <param name="originalRequest">The original request.</param>
    /// <param name="response">
    ///     Response object. It can be null if the RequestEventTypes is either Upgraded, Error, Aborted,
    ///     ConnectionTimedOut or TimedOut.
    /// </param>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    /// <summary>
    ///     Delegate if you want to enumerate all headers in a HTTPResponse.
    /// </summary>
    /// <param name="header">
    ///     The header segment's name. The value will be always lower-cased, because Headers dictionary's key
    ///     is case insensitive, but we want to forward the real value too.
    /// </param>
    /// <param name="values">List of all values for the given header.</param>
    public delegate void OnHeaderEnumerationDelegate(string header, List<string> values);

    /// <summary>
    ///     Called when a request need to be redirected.
    /// </summary>
    /// <param name="originalRequest">The original request.</param>
    /// <param name="response">
    ///     The response that redirected to new uri. A IsRedirected property must return true to act as a
    ///     redirection. Otherwise the original request and response will be returned with the callback.
    /// </param>
    /// <param name="redirectUri">The redirection Uri.</param>
    /// <returns>If the plugin may redirect to the new Uri then return true, otherwise false.</returns>
    public delegate bool OnBeforeRedirectionDelegate(HTTPRequest originalRequest, HTTPResponse response, Uri redirectUri);

    internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);

    #endregion

    public interface IProtocol
    {
        bool IsClosed { get; }

        void HandleEvents();
    }

    namespace Logger
    {
        #region Logger

        /// <summary>
        ///     Represents the Log levels used by the plugin's internal logging mechanism.
        /// </summary>
        public enum Loglevels
        {
            All = 0,
            Information,
            Warning,
            Error,
            Exception,
            None,
        }

        #endregion
    }

    #region Connection.Stream.Forms

    namespace Forms
    {
        /// <summary>
        ///     Specify how the plugin must handle the form.
        /// </summary>
        public enum HTTPFormUsage
        {
            /// <summary>
            ///     Like the name suggests the plugin will automatically check the fields, and according to it's values will send it
            ///     UrlEncoded or Multipart.
            /// </summary>
            Automatic,

            /// <summary>
            ///     Forced UrlEncoded.
            /// </summary>
            UrlEncoded,

            /// <summary>
            ///     Forced Multipart.
            /// </summary>
            Multipart,
            Unity
        }
    }

    #endregion

    #region ServerSentEvent

    namespace ServerSentEvents
    {
        /// <summary>
        ///     Current states of the client.
        /// </summary>
        public enum States
        {
            /// <summary>
            ///     Connection isn't started.
            /// </summary>
            Initial,

            /// <summary>
            ///     The client is connecting.
            /// </summary>
            Connecting,

            /// <summary>
            ///     The client opened the stream, and now receiving events.
            /// </summary>
            Open,

            /// <summary>
            ///     The connection restarting. The plugin will try to reconnect to the server.
            /// </summary>
            Retrying,

            /// <summary>
            ///     The connection is closing.
            /// </summary>
            Closing,

            /// <summary>
            ///     The connection is closed.
            /// </summary>
            Closed
        }

        /// <summary>
        ///     Delegate type for events fired when the client's communication state changes.
        /// </summary>
        public delegate void OnStateChangedDelegate(EventSource eventSource, States oldState, States newState);

        /// <summary>
        ///     OnOpen, OnRetry and OnClosed events' delegate.
        /// </summary>
        public delegate void OnGeneralEventDelegate(EventSource eventSource);

        /// <summary>
        ///     Delegate for the OnMessage event.
        /// </summary>
        public delegate void OnMessageDelegate(EventSource eventSource, Message message);

        /// <summary>
        ///     Delegate for Event listeners.
        /// </summary>
        public delegate void OnEventDelegate(EventSource eventSource, Message message);

        /// <summary>
        ///     Delegate for the OnError event.
        /// </summary>
        public delegate void OnErrorDelegate(EventSource eventSource, string error);

        /// <summary>
        ///     Returns true if a retry try to reconnect.
        /// </summary>
        public delegate bool OnRetryDelegate(EventSource eventSource);
    }

    #endregion

    #region Statistics

    namespace Statistics
    {
        [Flags]
        public enum StatisticsQueryFlags : byte { Connections = 0x01, Cache = 0x02, Cookies = 0x04, All = 0xFF }
    }

    #endregion

    namespace Extensions
    {
        public interface IHeartbeat
        {
            void OnHeartbeatUpdate(TimeSpan dif);
        }
    }
}
