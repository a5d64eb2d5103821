/*
 * Downloads the resources listed for one id through Unity's versioned asset-bundle cache and
 * reports progress and results through the callbacks on the task description. BackgroundTask turns
 * each marked backList entry into a queued TaskContent whose after step starts
 * DownloadBackgroundRes as a coroutine. That coroutine sets mLoadType, mLoadTarget and
 * mWWWDownloader, which UpdateTask reads each tick to report progress. PureBackgroundTask skips
 * the queue: StartTask fetches every front-list file straight to disk over HTTP, keeps a version
 * marker beside each, and finishes once every item has succeeded, failed or been found current.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

using Loader;
using MemCache;

namespace TaskQueue
{
    public class BackgroundTask : ISuccessorTask
    {
        protected DownloadBase.LoadType mLoadType;

        /// <summary>
        /// Set only while a bundle load is in flight; the success path nulls it after Dispose,
        /// which stops UpdateTask from reading a disposed object.
        /// </summary>
        protected WWW mWWWDownloader = null;
        protected string mLoadTarget = "";

        protected List<TaskContent<ResouseDesc>> mBackgroundTasks = null;
        /// <summary>
        /// Chooses how each outcome is reported: true calls OnTaskFinished, false calls
        /// OnTaskDelayFinished with 0 for success and -1 for failure.
        /// </summary>
        public bool isPureTask = false;

        /// <summary>
        /// Builds one TaskContent per backList entry whose isDownload is non-zero, so the list can
        /// end up empty. Each entry is stamped with the id in Reserve1 and the scene name in
        /// Reserve2, which the delegates and DownloadBackgroundRes use to look up the path
        /// prefixes.
        /// </summary>
        public override void InitTask(TaskDesc desc, TaskTable table)
        {
            this.mTaskDesc = desc;
            this.mTaskTable = table;
            mBackgroundTasks = new List<TaskContent<ResouseDesc>>();
            foreach (SceneData sd in table.getCacheOrNew(desc.img_id).getScenes())
            {
                    foreach (ResouseDesc rd in sd.backLists)
                    {
                        if (rd.isDownload != 0)
                        {
                            TaskContent<ResouseDesc> task = new TaskContent<ResouseDesc>();
                            rd.Reserve1 = desc.img_id;
                            rd.Reserve2 = sd.sceneName;
                            task.data = rd;
                            //for media use task!
                            task.task = delegate (ResouseDesc _rd)
                            {
                                // Synchronous fetch that replaces any old copy under the local
                                // path prefix; if the joined path resolves outside that prefix's
                                // folder, the entry is skipped without a download.
                                Dictionary<string, string> path_data = mTaskTable.getCachePath(_rd.Reserve1);
                                string url = path_data["CMD_URL_PREFIX"] + _rd.Url;
                                string localurl = path_data["CMD_LOCAL_PATH_PREFIX"] + _rd.Url;
                                if (!IsInsideFolder(path_data["CMD_LOCAL_PATH_PREFIX"], localurl))
                                {
                                    return;
                                }
                                if (File.Exists(localurl))
                                {
                                    File.Delete(localurl);
                                }
                                HttpHelper.HttpGetFile(url, localurl, null);
                            };
                            //set it
                            task.after = delegate (ResouseDesc _rd)
                            {
                                // Runs DownloadBackgroundRes through the host's coroutine runner,
                                // since it yields across frames.
                                desc.coroutine_task_event(DownloadBackgroundRes, desc, _rd);
                            };
                            task.delay = delegate (System.Action<int, string> action)
                             {
                                 this.setDelayTask(action);
                             };
                            mBackgroundTasks.Add(task);
                        }
                    }
            }
        }

        /// <summary>
        /// Checks that path, made absolute with . and .. resolved, lies under the folder named by
        /// prefix. A prefix ending in a separator is the folder itself, so "/data/cache/" gives
        /// root "/data/cache/". Otherwise its last part is dropped as a file-name prefix, so
        /// "/data/cache/img_" gives the same root. An empty prefix means the current directory.
        /// "/data/cache/../x" resolves to "/data/x" and fails. Any exception from path parsing
        /// yields false.
        /// </summary>
        private static bool IsInsideFolder(string prefix, string path)
        {
            try
            {
                string root;
                if (string.IsNullOrEmpty(prefix))
                {
                    root = Directory.GetCurrentDirectory();
                }
                else
                {
                    root = Path.GetFullPath(prefix);
                    if (!prefix.EndsWith("/") && !prefix.EndsWith("\\"))
                    {
                        root = Path.GetDirectoryName(root) ?? root;
                    }
                }
                // The trailing separator stops a sibling such as "/data/cache2" from matching root
                // "/data/cache". The ordinal comparison is case-sensitive.
                root = root.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(root, System.StringComparison.Ordinal);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

       IEnumerator DownloadBackgroundRes(TaskDesc desc, ResouseDesc rd)
        {
            int version = rd.version;
            Dictionary<string,string> path_data = mTaskTable.getCachePath(rd.Reserve1);
            string url = path_data["CMD_URL_PREFIX"] + rd.Url;
            string cacheUrl = path_data["CMD_LOCAL_URL_PREFIX"] + rd.Url;
            string localurl = path_data["CMD_LOCAL_PATH_PREFIX"] + rd.Url;
            // When the path escapes the local folder, no local file is read or touched: the remote
            // URL is used and the marker step below is skipped.
            bool localOk = IsInsideFolder(path_data["CMD_LOCAL_PATH_PREFIX"], localurl);
            MixDebug.Log("start DownLoadMaterials()");

            //响应外部回调，更新当前状态。
            this.mLoadType = DownloadBase.LoadType.LOAD_BACK;
            this.mLoadTarget = rd.Reserve1;
            if (mTaskDesc.before_event != null) //做正在加载的处理
            {
                mTaskDesc.before_event(DownloadBase.LoadType.LOAD_BACK, url);
            }

            if (localOk && File.Exists(localurl))
            {
                url = cacheUrl;
            }

            mWWWDownloader = WWW.LoadFromCacheOrDownload(url, version);
            yield return mWWWDownloader;

            // after_event gets status -1 here and 0 on the success path.
            if(null == mWWWDownloader || mWWWDownloader.error != null)
            {
                //加载失败
                if (this.isPureTask) { this.OnTaskFinished(-1, 0, "WWW Error!"); }
                else { this.OnTaskDelayFinished(-1, "WWW Error!"); }
                if (mTaskDesc.after_event != null)
                {
                    mTaskDesc.after_event(DownloadBase.LoadType.LOAD_BACK, url, -1);
                }
                yield break;
            }

            if (mTaskDesc.after_event != null)
            {
                mTaskDesc.after_event(DownloadBase.LoadType.LOAD_BACK, url, 0);
            }
            //响应外部回调，更新当前状态。
            this.mLoadType = DownloadBase.LoadType.LOAD_NONE;
            this.mLoadTarget = "";

            AssetBundle bundle = mWWWDownloader.assetBundle;
            mWWWDownloader.Dispose();
            mWWWDownloader = null;

            if (null == bundle)
            {
                //加载失败
                if (this.isPureTask) { this.OnTaskFinished(-1, 0, "Bundle Null!"); }
                else { this.OnTaskDelayFinished(-1, "Bundle Null!"); }
                yield break;
            }

            // Unload(false) frees the bundle but keeps any objects already loaded from it; only
            // the cached copy is wanted here.
            bundle.Unload(false);

            //move cache from url to localurl
            if (localOk && File.Exists(localurl))
            {
                // The marker is created empty, which PureBackgroundTask treats as out of date.
                File.Delete(localurl);
                FileStream fs = File.Create(localurl + ".cache");
                fs.Close();
            }

            if (this.isPureTask) { this.OnTaskFinished(-1, 0, "Finished!"); }
            else { this.OnTaskDelayFinished(0, "Success"); }

            MixDebug.Log("finsh DownLoadMaterials()");
        }

        public override void StartTask()
        {
            this.RunTask<ResouseDesc>(mBackgroundTasks);
        }


        public override void UpdateTask()
        {
            if (mTaskDesc != null && mTaskDesc.update_event != null && mWWWDownloader != null)
            {
                // Scales progress to a whole percentage out of 100; for example, 0.437 becomes 43,
                // since the cast truncates.
                mTaskDesc.update_event(this.mLoadType, this.mLoadTarget, (long)(mWWWDownloader.progress * 100), 100);
            }
        }
    }

    public class PureBackgroundTask : BackgroundTask
    {
        /// <summary>
        /// Private copy following the same rules, since the base class's private IsInsideFolder
        /// cannot be called from here.
        /// </summary>
        private static bool IsInsideFolder(string prefix, string path)
        {
            try
            {
                string root;
                if (string.IsNullOrEmpty(prefix))
                {
                    root = Directory.GetCurrentDirectory();
                }
                else
                {
                    root = Path.GetFullPath(prefix);
                    if (!prefix.EndsWith("/") && !prefix.EndsWith("\\"))
                    {
                        root = Path.GetDirectoryName(root) ?? root;
                    }
                }
                root = root.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(root, System.StringComparison.Ordinal);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public PureBackgroundTask()
        {
            isPureTask = true;
        }
        public override void InitTask(TaskDesc desc, TaskTable table)
        {
            this.mTaskDesc = desc;
            this.mTaskTable = table;
            mBackgroundTasks = new List<TaskContent<ResouseDesc>>();
        }

        public override void StartTask()
        {
            DataCache cache = mTaskTable.getCacheOrNew(mTaskDesc.img_id);
            // totalCount and currentIndex are captured by every callback below, so downloads
            // finishing later still advance the shared count. With three files, one current on
            // disk and two fetched, the skip makes it 1 and the two callbacks make it 2 and 3; the
            // last of these calls OnTaskFinished.
            int totalCount = 0;
            int currentIndex = 0;
            foreach (SceneData sd in cache.getScenes())
            {
                if (sd.frontLists != null) { totalCount += sd.frontLists.Count; }
            }
            // With no front items the loop below does nothing, so the finish is reported here.
            if (totalCount == 0) { this.OnTaskFinished(-1, 0, "Finished!"); }
            foreach (SceneData sd in cache.getScenes())
            {
                List<ResouseDesc> frontList = sd.frontLists;
                if (frontList == null)
                {
                    continue;
                }
                foreach (ResouseDesc rd in frontList)
                {
                        rd.Reserve1 = mTaskDesc.img_id;
                        rd.Reserve2 = sd.sceneName;
                        Dictionary<string, string> path_data = mTaskTable.getCachePath(rd.Reserve1);
                        string url = path_data["CMD_URL_PREFIX"] + rd.Url;
                        string localurl = path_data["CMD_LOCAL_PATH_PREFIX"] + rd.Url;
                        string cachepath = localurl + ".cache";
                        // An escaping path still counts toward totalCount and is reported with
                        // downFail_event code 2.
                        if (!IsInsideFolder(path_data["CMD_LOCAL_PATH_PREFIX"], localurl))
                        {
                            currentIndex++;
                            if (mTaskDesc.downFail_event != null) { mTaskDesc.downFail_event(mTaskDesc.img_id, 2, "Path Error!"); }
                            if (currentIndex >= totalCount) { this.OnTaskFinished(-1, 0, "Finished!"); }
                            continue;
                        }
                        if (File.Exists(cachepath))
                        {
                            // A marker written without a version (empty) counts as out of date.
                            int cachedVersion;
                            // Marker text "5" with rd.version 5 or 4 skips the download; with
                            // rd.version 6 the marker is deleted and the file fetched again.
                            if (int.TryParse(File.ReadAllText(cachepath), out cachedVersion) && cachedVersion >= rd.version)
                            {
                                currentIndex++;
                                if (mTaskDesc.downSuccess_event != null) { mTaskDesc.downSuccess_event(mTaskDesc.img_id, -1); }
                                if (currentIndex >= totalCount) { this.OnTaskFinished(-1, 0, "Finished!"); }
                                MixDebug.LogError("PureBackGroundTask return from cache!");
                                continue;
                            }
                            else { File.Delete(cachepath); }
                        }
                        else if (File.Exists(localurl))
                        {
                            // A loose file with no marker has no recorded version, so it is
                            // removed before fetching afresh.
                            File.Delete(localurl);
                        }

                        HttpHelper.HttpGetFileAsync(url, localurl, rd.version, delegate (int version, long cur, long total)
                        {
                            if (mTaskDesc.downUpdate_event != null) { mTaskDesc.downUpdate_event(mTaskDesc.img_id, cur, total); }
                        }, delegate (int version, int flag)
                        {
                            currentIndex++;
                            // Records the version the callback reports, which the next StartTask
                            // compares against rd.version.
                            File.WriteAllText(cachepath, version.ToString());
                            if (mTaskDesc.downSuccess_event != null) { mTaskDesc.downSuccess_event(mTaskDesc.img_id, -1); }
                            if (currentIndex >= totalCount) { this.OnTaskFinished(-1, 0, "Finished!"); }
                        }, delegate (int version, int errorCode)
                        {
                            currentIndex++;
                        // Failures still advance the count, so one bad file does not stop the task
                        // finishing; the error code becomes the message text.
                        if (mTaskDesc.downFail_event != null) { mTaskDesc.downFail_event(mTaskDesc.img_id, 2, errorCode.ToString()); }

                            if (currentIndex >= totalCount) { this.OnTaskFinished(-1, 0, "Finished!"); }
                        });
                }
            }
        }
    }
}
