/*
 * Answers file-scheme requests on the HTTP client's connection thread by presenting a local file
 * as an HTTP response. ThreadFunc chains a memory stream holding a synthetic 200 status line and
 * headers in front of the file stream, so the client's usual response parser reads the headers and
 * then the body. Abort only records the state that the catch block later uses to classify a
 * failure. The finally block closes the connection and settles the request.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using BestHTTP.Logger;
using BestHTTP.Connections.TimingHelpers;

namespace BestHTTP
{
    /// <summary>
    /// A dummy connection class to be able to handle local file uri schemes.
    /// </summary>
    internal sealed class FileConnection : ConnectionBase
    {
        public FileConnection(string serverAddress) : base(serverAddress) { }

        internal override void Abort(HTTPConnectionStates newState)
        {
            this.State = newState;

            // Only a timeout stamps its start time; other states are just recorded.
            if (this.State == HTTPConnectionStates.TimedOut)
                this.TimedOutStart = DateTime.UtcNow;
        }

        protected override void ThreadFunc(object param)
        {
            try
            {
                // A missing file throws here and lands in the catch, where the request becomes an
                // error unless an abort or timeout was recorded first.
                using (FileStream baseStream = new FileStream(CurrentRequest.CurrentUri.LocalPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                using (StreamList stream = new StreamList(new MemoryStream(), baseStream))
                {
                    stream.Write("HTTP/1.1 200 Ok\r\n");
                    stream.Write("Content-Type: application/octet-stream\r\n");
                    // The length is the file size, e.g. 2048 bytes gives Content-Length: 2048, so
                    // the parser reads exactly the file body.
                    stream.Write("Content-Length: " + baseStream.Length + "\r\n");
                    stream.Write("\r\n");

                    // Rewinds the chained stream so parsing starts at the status line written
                    // above.
                    stream.Seek(0, System.IO.SeekOrigin.Begin);

                    // If the text/response buffered, we need to pass the CurrentRequest.UseStreaming parameter!
                    CurrentRequest.Response = new BestHTTP.HTTPResponse(CurrentRequest, stream, CurrentRequest.UseStreaming, false);

                    // A failed read drops the response, and the finally block then marks the
                    // request as an error.
                    if (!CurrentRequest.Response.Receive())
                        CurrentRequest.Response = null;
                }
            }
            catch (Exception e)
            {
                if (CurrentRequest != null)
                {
                    CurrentRequest.Response = null;
                    switch (this.State)
                    {
                        case HTTPConnectionStates.AbortRequested:
                            CurrentRequest.State = HTTPRequestStates.Aborted;
                            break;

                        case HTTPConnectionStates.TimedOut:
                            CurrentRequest.State = HTTPRequestStates.TimedOut;
                            break;

                        default:
                            CurrentRequest.Exception = e;

                            // Something gone bad, Response must be null!
                            CurrentRequest.State = HTTPRequestStates.Error;
                            break;
                    }

                }
            }
            finally
            {
                State = HTTPConnectionStates.Closed;

                //Let the manager remove it from the list
                if (CurrentRequest.State == HTTPRequestStates.Processing)
                {
                    if (CurrentRequest.Response != null)
                        CurrentRequest.State = HTTPRequestStates.Finished;
                    else
                        CurrentRequest.State = HTTPRequestStates.Error;
                }
            }
        }
    }
}
