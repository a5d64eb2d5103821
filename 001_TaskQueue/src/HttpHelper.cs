/*
 * Downloads files over HTTP to local paths. HttpGetFile blocks the calling thread, creates the
 * parent directory, reads the whole body into memory, writes it out and reports 0 or -1.
 * HttpGetFileAsync packs its arguments into a TaskLoom action, runs HttpGetFileSync on a
 * background thread under a semaphore that allows four downloads at once, and queues every
 * progress, finish and error callback back onto the main thread.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.IO;
using System.Net;
using System.Threading;

public partial class HttpHelper
{
    /// <summary>
    /// Read only when the semaphore is built, so changing it afterwards does not change the limit.
    /// </summary>
    static int maxThreads = 4;
    static SemaphoreSlim freeThreads = new SemaphoreSlim(maxThreads);

    /// <summary>
    /// onDone gets -1 if the URL cannot become a request or if any directory, download or write
    /// step throws, and 0 otherwise.
    /// </summary>
    public static void HttpGetFile(string url, string path, Action<int> onDone = null)
    {
        WebRequest request;

        try
        {
            request = WebRequest.Create(url);
        }
        catch (Exception)
        {
            if (onDone != null) onDone(-1);
            return;
        }

        try
        {
            byte[] fileBytes;

            string dir = Directory.GetParent(path).ToString();
            MixDebug.Log("local path:" + path + ";dir name:" + dir);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            using (WebClient client = new WebClient())
            {
                fileBytes = client.DownloadData(url);
            }
            // FileMode.Create overwrites an existing file at path.
            using (FileStream fstream = new FileStream(path, FileMode.Create))
            {
                fstream.Write(fileBytes, 0, fileBytes.Length);
            }
            if (onDone != null) onDone(0);
        }
        catch (Exception)
        {
            if (onDone != null) onDone(-1);
        }
    }

    public static void HttpGetFileAsync(string url, string path, int version, Action<int, long, long> onProgress = null, Action<int, int> onFinish = null, Action<int, int> onError = null)
    {
        try
        {
            // The version travels with each download, so callbacks can tell which request
            // reported.
            TaskLoom.MyAction<string, string, int> download = new TaskLoom.MyAction<string, string, int>((string u, string p, int v) =>
            {
                HttpGetFileSync(u, p, v, (int ver, long cur, long total)=>
                {
                    TaskLoom.QueueOnMainThread(() =>
                    {
                        if (onProgress != null) onProgress(ver, cur, total);
                    });
                }, (int ver, int code) =>
                {
                    TaskLoom.QueueOnMainThread(() =>
                    {
                        if (onFinish != null) onFinish(ver, code);
                    });
                }, (int ver, int code) =>
                {
                    TaskLoom.QueueOnMainThread(() =>
                    {
                        if (onError != null) onError(ver, code);
                    });
                });

            }, url, path, version);

            TaskLoom.RunAsync(state =>
            {
                // At most maxThreads downloads run at once; the others wait here, not in the caller.
                freeThreads.Wait();
                try
                {
                    TaskLoom.MyAction<string, string, int> work = (TaskLoom.MyAction<string, string, int>)state;
                    work.action(work.p1, work.p2, work.p3);
                }
                catch
                {
                    // A throw from the download reports code -1 on the main thread; the finally
                    // releases the slot even then, so failures do not shrink the pool.
                    TaskLoom.QueueOnMainThread(() =>
                    {
                        if (onError != null) onError(version, -1);
                    });
                }
                finally
                {
                    freeThreads.Release();
                }
            }, download);
        }
        catch (Exception)
        {
            // This catch runs on the caller's thread, so onError is called directly here, not
            // queued.
            if (onError != null) onError(version, -1);
        }
    }
}
