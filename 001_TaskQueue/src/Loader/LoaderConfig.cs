/*
 * Settings for starting an upload or a download: a shared URL, a coroutine flag and a thread cap,
 * plus success, progress and error callbacks for each direction.
 */
using UnityEngine;
using System;

namespace Loader
{
    public class LoaderConfig
    {
        public string url;
        public bool isCoroutine = true;
        public int maxThread = 8;
    }

    public class UploadConfig : LoaderConfig
    {
        public Action<string> onUploadSuccess;//(string id)
        public Action<string, long, long> onUploadUpdate;//(string id, long cur, long total)
        public Action<string, int, string> onUploadError;//(string err_id, int err_code, string msg)
    }

    public class DownloadConfig : LoaderConfig
    {
        /// <summary>
        /// Same shapes as the upload callbacks: id; id with current and total; id with error code
        /// and message.
        /// </summary>
        public Action<string> onDownloadSuccess;
        public Action<string, long, long> onDownloadUpdate;
        public Action<string, int, string> onDownloadError;
    }
}
