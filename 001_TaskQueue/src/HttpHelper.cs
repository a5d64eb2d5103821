using UnityEngine;
using UnityEngine.UI;

using System;
using System.IO;
using System.Net;
using System.Threading;

public partial class HttpHelper
{
    static HttpHelper mInstance;
    static int maxThreads = 4;
    static SemaphoreSlim freeThreads = new SemaphoreSlim(maxThreads);

    public static void HttpGetFile(string url, string path, Action<int> error = null)
    {
        WebRequest request;

        try
        {
            request = WebRequest.Create(url);
        }
        catch (Exception)
        {
            if (error != null) error(-1);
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
            using (FileStream fstream = new FileStream(path, FileMode.Create))
            {
                fstream.Write(fileBytes, 0, fileBytes.Length);
            }
            if (error != null) error(0);
        }
        catch (Exception)
        {
            if (error != null) error(-1);
        }
    }

    public static void HttpGetFileAsync(string url, string path, int version, Action<int, long, long> onProgress = null, Action<int, int> onFinish = null, Action<int, int> onError = null)
    {
        try
        {
            TaskLoom.MyAction<string, string, int> myAc = new TaskLoom.MyAction<string, string, int>((string u, string p, int v) =>
            {
                HttpGetFileSync(u, p, v, (int code, long len, long down)=>
                {
                    TaskLoom.QueueOnMainThread(() =>
                    {
                        if (onProgress != null) onProgress(code, len, down);
                    });
                }, (int code, int ver) =>
                {
                    TaskLoom.QueueOnMainThread(() =>
                    {
                        if (onFinish != null) onFinish(code, ver);
                    });
                }, (int code, int ver) =>
                {
                    TaskLoom.QueueOnMainThread(() =>
                    {
                        if (onError != null) onError(code, ver);
                    });
                });

            }, url, path, version);

            TaskLoom.RunAsync(a =>
            {
                // At most maxThreads downloads run at once; the others wait here, not in the caller.
                freeThreads.Wait();
                try
                {
                    TaskLoom.MyAction<string, string, int> ac = (TaskLoom.MyAction<string, string, int>)a;
                    ac.action(ac.p1, ac.p2, ac.p3);
                }
                catch
                {
                    TaskLoom.QueueOnMainThread(() =>
                    {
                        if (onError != null) onError(version, -1);
                    });
                }
                finally
                {
                    freeThreads.Release();
                }
            }, myAc);
        }
        catch (Exception)
        {
            if (onError != null) onError(version, -1);
        }
    }
}
