/*
 * Downloads each front-list bundle for an id, then loads what it holds into the running game: a
 * whole Unity scene, a child found under a fixed parent object, or prefabs instantiated through
 * initialize_event. FrontTask queues one entry per item, and the queue's after step starts
 * DownloadFrontRes as a coroutine; PureFrontTask starts all those coroutines at once. Each placed
 * object passes through OnSceneTaskFinished, which parents it under a per-id inactive root and
 * sets its transform from the config XML. The loader fields mWWWDownloader, mAsyncOperator and
 * mAsyncRequest are shared with UpdateTask and IsTaskFinished, which poll them for progress and
 * completion.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

using Loader;
using MemCache;

namespace TaskQueue
{
    public class FrontTask : ISuccessorTask
    {
        protected DownloadBase.LoadType mLoadType;

        /// <summary>
        /// When non-empty, this replaces both the remote and the local URL prefix in
        /// DownloadFrontRes.
        /// </summary>
        protected string DataPath = "";

        protected WWW mWWWDownloader = null;
        protected AsyncOperation mAsyncOperator = null;
        protected AssetBundleRequest mAsyncRequest = null;
        protected string mLoadTarget = "";

        protected List<TaskContent<ResouseDesc>> mFrontTask = null;
        public bool isPureTask = false;

        /// <summary>
        /// Releases bundles so a new load can start clean. First the current downloader's bundle is
        /// unloaded and the downloader is disposed and nulled. Then every AssetBundle found in
        /// memory is unloaded, except the first element returned. With true, objects loaded from
        /// those bundles are destroyed as well; false keeps them.
        /// </summary>
        void DestoryDirty(bool unloadAllObjects) //true unload Object! false keep Object
        {
            if (this.mWWWDownloader != null)
            {
                AssetBundle bundle = mWWWDownloader.assetBundle;
                if (null != bundle)
                {
                    bundle.Unload(unloadAllObjects);
                }
                this.mWWWDownloader.Dispose();
                this.mWWWDownloader = null;
            }
            AssetBundle[] bundles = Resources.FindObjectsOfTypeAll<AssetBundle>();
            if (bundles != null && bundles.Length > 1)
            {
                for (int i = 1; i < bundles.Length; i++)
                {
                    bundles[i].Unload(unloadAllObjects);
                }
            }
        }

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

        /// <summary>
        /// Coroutine for one front item. The source is chosen in this order: the remote URL; the
        /// local URL prefix when a .cache marker sits beside the local path; DataPath plus the item
        /// URL when DataPath is set. The bundle is fetched through Unity's cache by rd.version, and
        /// its content is then placed according to the scene's sceneType.
        /// </summary>
        public virtual IEnumerator DownloadFrontRes(TaskDesc desc, ResouseDesc rd)
        {
            int version = rd.version;
            Dictionary<string, string> path_cache = mTaskTable.getCachePath(rd.Reserve1);
            string url = path_cache["CMD_URL_PREFIX"] + rd.Url;

            string cacheUrl = path_cache["CMD_LOCAL_PATH_PREFIX"] + rd.Url;
            string cacheFlag = cacheUrl + ".cache";
            // cacheUrl is a file-system path; the marker is honoured only if that path stays
            // inside the local folder.
            bool localOk = IsInsideFolder(path_cache["CMD_LOCAL_PATH_PREFIX"], cacheUrl);
            if(localOk && File.Exists(cacheFlag))
            {
                url = path_cache["CMD_LOCAL_URL_PREFIX"] + rd.Url;
            }

            if (!string.IsNullOrEmpty(DataPath))
            {
                url = DataPath + rd.Url;
            }
            
            MixDebug.Log("start DownLoadModelSingle()" + url);

            this.mLoadType = DownloadBase.LoadType.LOAD_FRONT;
            this.mLoadTarget = rd.Reserve1;
            if (mTaskDesc.before_event != null) //做正在加载的处理
            {
                mTaskDesc.before_event(DownloadBase.LoadType.LOAD_FRONT, url);
            }

            // Unloads every loaded bundle, together with its objects, before the new load. It then
            // waits for Caching.ready, which LoadFromCacheOrDownload needs.
            this.DestoryDirty(true);
            while (!Caching.ready)
                yield return null;

            mWWWDownloader = WWW.LoadFromCacheOrDownload(url, version);
            yield return mWWWDownloader;

            if (null == mWWWDownloader || mWWWDownloader.error != null)
            {
                // A marker without its file makes the local URL fail, so the marker is deleted and
                // the coroutine recurses to retry from the remote URL or DataPath. The retry
                // cannot take this branch again, because the marker is gone.
                if(localOk && File.Exists(cacheFlag) && !File.Exists(cacheUrl))
                {
                    File.Delete(cacheFlag);
                    DestoryDirty(true);
                    yield return DownloadFrontRes(desc, rd);
                }
                else
                {
                    if (null != mWWWDownloader)
                    {
                        MixDebug.LogError("start DownLoadModelSingle() error msg:" + mWWWDownloader.error);
                    }
                    MixDebug.LogError("start DownLoadModelSingle() error1:" + url);
                    //加载失败
                    if (this.isPureTask) { this.OnTaskFinished(-1, -1, "WWW Error!"); }
                    else { this.OnTaskDelayFinished(-1, "WWW Error!"); }
                    if (mTaskDesc.after_event != null)
                    {
                        mTaskDesc.after_event(DownloadBase.LoadType.LOAD_FRONT, url, -1);
                    }
                    DestoryDirty(true);
                }
            }
            else
            {
                //下载正确
                if (mTaskDesc.after_event != null)
                {
                    mTaskDesc.after_event(DownloadBase.LoadType.LOAD_FRONT, url, 0);
                }

                AssetBundle bundle = mWWWDownloader.assetBundle;
                if (bundle == null)
                {
                    this.DestoryDirty(true);
                    //加载失败
                    if (this.isPureTask) { this.OnTaskFinished(-1, -1, "Bundle Null!"); }
                    else { this.OnTaskDelayFinished(-1, "Bundle Null!"); }
                }
                else
                {
                    // The download is done; from here progress and events refer to the scene or
                    // asset load, under LOAD_INIT.
                    this.mLoadType = DownloadBase.LoadType.LOAD_INIT;
                    if (mTaskDesc.before_event != null) //做正在加载的处理
                    {
                        mTaskDesc.before_event(DownloadBase.LoadType.LOAD_INIT, rd.Reserve3);
                    }

                    DataCache tableCache = mTaskTable.getCacheOrNew(rd.Reserve1);
                    SceneData scene = mTaskTable.getSceneOrNew(rd.Reserve1, rd.Reserve3);//获取当前场景
                    string curName = tableCache.getCurSceneName();
                    MixDebug.Log("DownLoadModelSingle Model:" + rd.Reserve3);
                    string assetName = rd.Reserve3.ToLower();
                    // sceneType 2 and 3 load the Unity scene named by Reserve2, but only when the
                    // current scene name equals Reserve3, ignoring case. Any other sceneType
                    // treats the bundle as holding prefabs.
                    if(scene.sceneType == 2)
                    {
                        //Single
                        if (curName.ToLower() == assetName)
                        {
                            //开始加载场景
                            mAsyncOperator = SceneManager.LoadSceneAsync(rd.Reserve2);
                            yield return mAsyncOperator;
                        }
                    }
                    else if(scene.sceneType == 3)
                    {
                        //Addictive
                        if (curName.ToLower() == assetName)
                        {
                            mAsyncOperator = SceneManager.LoadSceneAsync(rd.Reserve2, LoadSceneMode.Additive);
                            yield return mAsyncOperator;
                        }
                        // Type 3 then looks for a child named sceneName under the fixed parent
                        // object, whether or not a scene was just loaded. A missing parent fails
                        // with after_event code 1; a missing child is passed over without error.
                        GameObject parent = GameObject.Find(DownloadBase.FIXED_TARGET_NAME);
                        if (parent == null)
                        {
                            MixDebug.Log("Empty Parent:" + DownloadBase.FIXED_TARGET_NAME);
                            if (mTaskDesc.after_event != null)
                            {
                                mTaskDesc.after_event(DownloadBase.LoadType.LOAD_INIT, rd.Reserve2, 1);
                            }
                            this.DestoryDirty(true);
                            //加载失败
                            if (this.isPureTask) { this.OnTaskFinished(-1, -1, "FIXED TARGET NAME not found!"); }
                            else { this.OnTaskDelayFinished(-1, "FIEXED TARGET NAME not found!"); }
                            yield break;
                        }
                        Transform sceneRoot = parent.transform.Find(scene.sceneName);
						if (sceneRoot != null) 
						{
                            MixDebug.LogWarning("Important Find:" + sceneRoot.name);

                            // This comparison is case-sensitive, unlike the scene-load check
                            // above.
                            if (curName == scene.sceneName)//initial
                            {
                                sceneRoot.gameObject.SetActive(true);
                            }
                            
                            scene.gameTarget = sceneRoot.gameObject;
                            scene.gameTarget.name = scene.sceneName;
                            this.OnSceneTaskFinished(rd.Reserve1, scene.sceneName);
						}
                    }
                    else
                    {
                        //add model to scene
                        if (!bundle.Contains(assetName))
                        {
                            if (mTaskDesc.after_event != null)
                            {
                                mTaskDesc.after_event(DownloadBase.LoadType.LOAD_INIT, assetName, 2);
                            }
                            this.DestoryDirty(true);
                            //加载失败
                            if (this.isPureTask) { this.OnTaskFinished(-1, -1, "Bundle Not Found!"); }
                            else { this.OnTaskDelayFinished(-1, "Bundle Not Found!"); }
                            yield break;
                        }

                        // Every scene that getSameScene pairs with this one is filled from the
                        // same bundle, so one download can place several models. Names absent from
                        // the bundle are skipped.
                        List<SceneData> sameScenes = tableCache.getSameScene(scene);
                        foreach (SceneData sceneOne in sameScenes)
                        {
                            MixDebug.Log("DownLoadModelSingle Model:" + sceneOne.sceneName);
                            string oneName = sceneOne.sceneName.ToLower();
                            if (bundle.Contains(oneName))
                            {
                                mAsyncRequest = bundle.LoadAssetAsync(oneName, typeof(GameObject));
                                yield return mAsyncRequest;

                                // A missing asset aborts the whole coroutine with after_event code
                                // 3, even if earlier models in this loop were already placed.
                                if (null == mAsyncRequest || null == mAsyncRequest.asset)
                                {
                                    MixDebug.LogError("Empty Model!");
                                    if (mTaskDesc.after_event != null)
                                    {
                                        mTaskDesc.after_event(DownloadBase.LoadType.LOAD_INIT, oneName, 3);
                                    }
                                    this.DestoryDirty(true);
                                    this.mAsyncRequest = null;
                                    //加载失败
                                    if (this.isPureTask) { this.OnTaskFinished(-1, -1, "Empty Model!"); }
                                    else { this.OnTaskDelayFinished(-1, "Empty Model!"); }
                                    yield break;
                                }

                                MixDebug.Log("Load Model Success!" + sceneOne.GetHashCode());
                                GameObject prefab = mAsyncRequest.asset as GameObject;
                                
                                // initialize_event turns the prefab into the instance placed in
                                // the scene; it is named after the scene it belongs to.
                                GameObject instance = mTaskDesc.initialize_event(prefab);
                                instance.name = sceneOne.sceneName;
                                sceneOne.gameTarget = instance;
                                this.OnSceneTaskFinished(rd.Reserve1, sceneOne.sceneName);
							
                            }
                        }
                    }


                    if (mTaskDesc.after_event != null)
                    {
                        mTaskDesc.after_event(DownloadBase.LoadType.LOAD_INIT, assetName, 0);
                    }
                    this.mLoadType = DownloadBase.LoadType.LOAD_NONE;
                    this.mLoadTarget = "";
                    this.mAsyncRequest = null;
                    // Only the loose file is deleted; the marker stays, so the next run asks for
                    // the local URL. If that load fails, the error branch above drops the marker
                    // and retries remotely.
                    if (localOk && File.Exists(cacheUrl))
                    {
                        File.Delete(cacheUrl);
                    }
                    
                    // false unloads the bundles but keeps the instances just created.
                    DestoryDirty(false);

                    if (this.isPureTask) { this.OnTaskFinished(-1, 0, "Finished!"); }
                    else { this.OnTaskDelayFinished(0, "Success"); }
                    
                    MixDebug.Log("finsh DownLoadModelSingle()");
                }
            }
        }

        /// <summary>
        /// Queues one entry per front-list item across all scenes. Reserve1 gets the id, Reserve2
        /// the parent scene name, Reserve3 the scene name, and MODELID the number of items in that
        /// scene's list. Entries carry only after and delay steps; the download runs from after.
        /// </summary>
        public override void InitTask(TaskDesc desc, TaskTable table)
        {
            this.mTaskDesc = desc;
            this.mTaskTable = table;
            mFrontTask = new List<TaskContent<ResouseDesc>>();
            DataCache cache = table.getCacheOrNew(desc.img_id);
            foreach (SceneData sd in cache.getScenes())
            {
                MixDebug.Log("scene:" + sd.parentSceneName);
                List<ResouseDesc> frontList = sd.frontLists;
                if (frontList == null)
                {
                    continue;
                }
                MixDebug.Log("task scene count:" + frontList.Count);
                foreach (ResouseDesc rd in frontList)
                {
                    TaskContent<ResouseDesc> task = new TaskContent<ResouseDesc>();
                    rd.Reserve1 = desc.img_id;
                    rd.Reserve2 = sd.parentSceneName;
                    rd.Reserve3 = sd.sceneName;
                    rd.MODELID = frontList.Count;
                    MixDebug.Log("front task:" + sd.sceneName);
                    task.data = rd;
                    task.after = delegate (ResouseDesc _rd)
                    {
                        mTaskDesc.coroutine_task_event(DownloadFrontRes, mTaskDesc, _rd);
                    };
                    task.delay = delegate (System.Action<int, string> action)
                    {
                        this.setDelayTask(action);
                    };
                    mFrontTask.Add(task);
                }
            }

        }

        /// <summary>
        /// Marks the scene loaded, then places its gameTarget. Without config XML it returns after
        /// marking and leaves the object where it is. Otherwise the object goes under a root
        /// container created once per id, inactive at the origin with unit scale. Only the current
        /// scene's object (compared case-insensitively) is made active. gameTarget is cleared at
        /// the end, so a repeat call for the same scene only marks it.
        /// </summary>
        public override void OnSceneTaskFinished(string id, string scenename)
        {
            MixDebug.Log("OnSceneTaskFinished!" + scenename);
            DataCache cache = this.mTaskTable.getCacheOrNew(id);
            SceneData sd = this.mTaskTable.getSceneOrNew(id, scenename);
            sd.setIsLoad();
            string curSceneName = cache.getCurSceneName().ToLower();
            if (cache.configData == null || cache.configData.xml == null)
            {
                return;
            }

            XmlData data = cache.configData.xml;
            if (cache.rootContainer == null)
            {
                cache.rootContainer = new GameObject(id);
                cache.rootContainer.transform.localPosition = new Vector3(0, 0, 0);
                cache.rootContainer.transform.localScale = new Vector3(1, 1, 1);
                cache.rootContainer.transform.localRotation = Quaternion.identity;
                cache.rootContainer.SetActive(false);
            }
            
            GameObject target = sd.gameTarget;
            if (target == null) return;
            if (target != null && data != null)
            {
                MixDebug.Log("xmlData!" + data.scale);
                target.transform.parent = cache.rootContainer.transform;
                string[] pos = data.position.Split(',');
                string[] rot = data.rotation.Split(',');
                string[] scale = data.scale.Split(',');
                // Position, rotation and scale are each a comma list parsed with invariant
                // culture; for example, "1.5,0,-2" gives (1.5, 0, -2), and rotation is in Euler
                // degrees. Values past the third are ignored, and a non-numeric one makes
                // float.Parse throw. Outside device mode, or with fewer than three parts in any
                // list, the object gets an identity transform.
                if (pos != null && rot != null && scale != null && PagesManager.GetOne().isDeviceMode() && pos.Length >= 3 && rot.Length >= 3 && scale.Length >= 3)
                {
                    MixDebug.Log("Init Device Mode!");
                    target.transform.localPosition = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture));
                    target.transform.localRotation = Quaternion.Euler(new Vector3(float.Parse(rot[0], CultureInfo.InvariantCulture), float.Parse(rot[1], CultureInfo.InvariantCulture), float.Parse(rot[2], CultureInfo.InvariantCulture)));
                    target.transform.localScale = new Vector3(float.Parse(scale[0], CultureInfo.InvariantCulture), float.Parse(scale[1], CultureInfo.InvariantCulture), float.Parse(scale[2], CultureInfo.InvariantCulture));
                }
                else
                {
                    MixDebug.Log("Init Normal Mode!");
                    target.transform.localPosition = new Vector3(0, 0, 0);
                    target.transform.localRotation = Quaternion.identity;
                    target.transform.localScale = new Vector3(1, 1, 1);
                }
            }
            else
            {
                target.transform.parent = cache.rootContainer.transform;
                target.transform.localPosition = new Vector3(0, 0, 0);
                target.transform.localRotation = Quaternion.identity;
                target.transform.localScale = new Vector3(1, 1, 1);
            }
            if (curSceneName == scenename.ToLower())
            {
                target.SetActive(true);
            }
            else
            {
                target.SetActive(false);
            }
            sd.gameTarget = null;
            MixDebug.Log("Load One Target2:" + "pos:" + target.transform.localPosition + ";scale:" + target.transform.localScale + ";rot:" + target.transform.localRotation);
        }

        /// <summary>
        /// Reports failure with the error count if any task failed, the id is empty or the cache is
        /// not marked loaded; otherwise it reports success with 1.
        /// </summary>
        public override void OnAllTaskFinished()
        {
            MixDebug.Log("Scene Call Back!");
            string localid = mTaskDesc.img_id;
            DataCache cache = mTaskTable.getCacheOrNew(localid);
            if (mErrorTasksCount > 0 || string.IsNullOrEmpty(localid) || !cache.isLoaded())
            {
                this.mTaskDesc.downFail_event(localid, mErrorTasksCount, "Error Tasks Count!");
            }
            else
            {
                this.mTaskDesc.downSuccess_event(localid, 1);
            }

            base.OnAllTaskFinished();
        }

        public override void StartTask()
        {
            this.RunTask<ResouseDesc>(mFrontTask);
        }

        /// <summary>
        /// Reports one source per tick as a percentage out of 100, checked in order: download,
        /// scene load, asset load. The first non-null one wins.
        /// </summary>
        public override void UpdateTask()
        {
            if (mTaskDesc != null && mTaskDesc.update_event != null && mWWWDownloader != null)
            {
                mTaskDesc.update_event(this.mLoadType, this.mLoadTarget, (long)(mWWWDownloader.progress * 100), 100);
            }
            else if (mTaskDesc != null && mTaskDesc.update_event != null && this.mAsyncOperator != null)
            {
                mTaskDesc.update_event(this.mLoadType, this.mLoadTarget, (long)(mAsyncOperator.progress * 100), 100);
            }
            else if (mTaskDesc != null && mTaskDesc.update_event != null && this.mAsyncRequest != null)
            {
                mTaskDesc.update_event(this.mLoadType, this.mLoadTarget, (long)(mAsyncRequest.progress * 100), 100);
            }
        }

        /// <summary>
        /// True when no loader is set, or when any loader that is set reports isDone.
        /// </summary>
        public override bool IsTaskFinished()
        {
            if (this.mAsyncOperator == null && this.mAsyncRequest == null && this.mWWWDownloader == null)
            {
                return true;
            }
            else if (mAsyncRequest != null && mAsyncRequest.isDone)
            {
                return true;
            }
            else if (mAsyncOperator != null && mAsyncOperator.isDone)
            {
                return true;
            }
            else if (mWWWDownloader != null && mWWWDownloader.isDone)
            {
                return true;
            }
            return false;

        }
    }

    public class PureFrontTask : FrontTask
    {
        public PureFrontTask()
        {
            isPureTask = true;
        }

        public override void InitTask(TaskDesc desc, TaskTable table)
        {
            this.mTaskDesc = desc;
            this.mTaskTable = table;
            mFrontTask = new List<TaskContent<ResouseDesc>>();
        }

        /// <summary>
        /// Starts one DownloadFrontRes coroutine per front item in the same pass, without waiting
        /// for earlier ones. All of them share this instance's loader fields, and each calls
        /// DestoryDirty(true) before loading.
        /// </summary>
        public override void StartTask()
        {
            DataCache cache = mTaskTable.getCacheOrNew(mTaskDesc.img_id);
           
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
                    rd.Reserve2 = sd.parentSceneName;
                    rd.Reserve3 = sd.sceneName;
                    rd.MODELID = frontList.Count;
                    this.mTaskDesc.coroutine_task_event(DownloadFrontRes, mTaskDesc, rd);
                }
            }
        }

    }
}
