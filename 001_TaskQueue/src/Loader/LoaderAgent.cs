/*
 * Scene component reached by type through GetOne. It holds a loader reference, a table pairing
 * each supported runtime platform with a short string label, and entry points that take download
 * and upload configs.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace Loader
{
    public class LoaderAgent : MonoBehaviour
    {
        private LoaderBase mLoader;

        /// <summary>
        /// Only these four platforms have a label; any other platform has no entry.
        /// </summary>
        private static KeyValuePair<RuntimePlatform, string>[] SUPPORT_TARGETS = new KeyValuePair<RuntimePlatform, string>[]
            {
            new KeyValuePair<RuntimePlatform,string>(RuntimePlatform.Android,"android"),
            new KeyValuePair<RuntimePlatform,string>(RuntimePlatform.IPhonePlayer,"ios"),
            new KeyValuePair<RuntimePlatform,string>(RuntimePlatform.WindowsEditor,"x64"),
            new KeyValuePair<RuntimePlatform,string>(RuntimePlatform.WebGLPlayer,"webgl")
            };
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// FindObjectOfType searches the scene on every call and returns null when no active
        /// LoaderAgent exists.
        /// </summary>
        public static LoaderAgent GetOne()
        {
            return GameObject.FindObjectOfType<LoaderAgent>();
        }

        public void startDownload(DownloadConfig config)
        {
        }

        public void startUpload(UploadConfig config)
        {
        }
    }
}
