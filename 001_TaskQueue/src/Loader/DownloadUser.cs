/*
 * Tracks and manipulates downloaded models for the user-facing AR scene on top of DownloadBase.
 * Init builds a two-step task chain: a config task followed by either a background task or a front
 * task. DownloadTarget and LoadTarget set mLoaderBackTask to choose the chain just before they
 * call Init and RunTasks. mLoadedItems maps each target id to a count: -1 while a background
 * download is running, 0 when downloaded but not placed, and 1 or more once placed and cloned.
 * After a model loads, LoadTarget calls setTarget and then runs ResetModel, ResetBoxCollider,
 * ResetGesture and ResetCustom in order; each of these returns early unless mPickObject is set.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Globalization;
using File = System.IO.File;
using ZentaTo.Mutual;

namespace Loader
{
    public class DownloadUser : DownloadBase
    {
        /// <summary>
        /// Chooses the chain Init builds: true gives the background chain used by DownloadTarget,
        /// false the front chain used by LoadTarget; both set it right before calling Init.
        /// </summary>
        protected bool mLoaderBackTask;
        /// <summary>
        /// Receives the ground object passed to the callback that Init registers with the page.
        /// </summary>
        protected GameObject mGroundLand;
        /// <summary>
        /// Per-target counter keyed by target id: -1 while DownloadTarget runs, 0 when downloaded
        /// but not in the scene, 1 after LoadTarget places it, raised by each clone and lowered by
        /// each delete, which never takes it below 0; deleting the original (and so its clones)
        /// zeroes it.
        /// </summary>
        protected Dictionary<string, int> mLoadedItems = new Dictionary<string, int>();
        public DownloadUser()
        {
        }
        ~DownloadUser()
        {
        }
        public override void Start()
        {
            base.Start();
            // Seeds the counter at 0 with every id the config lists as already loaded, skipping
            // ids already present so a repeated Start cannot throw on Dictionary.Add.
            foreach (string key in CoreConfig.GetOne().V.m_LoadedLists)
            {
                if (!mLoadedItems.ContainsKey(key))
                {
                    mLoadedItems.Add(key, 0);
                }
            }
        }
        public override void Update()
        {
            base.Update();
        }
        public override void OnDisable()
        {
            base.OnDisable();
        }
        /// <summary>
        /// Called again by every LoadTarget and DownloadTarget, so the chain is rebuilt each time
        /// and can switch between front and background; the ground callback is registered only when
        /// a page is set.
        /// </summary>
        public override void Init(BasePage page, Camera camera)
        {
            base.Init(page, camera);
            if (mBasePage != null)
            {
                mBasePage.On((GameObject land) =>
               {
                   mGroundLand = land;
               });
            }
            if (mLoaderBackTask)
            {
                mConfigTask = new TaskQueue.ConfigTask();
                mBackTask = new TaskQueue.PureBackgroundTask();
                // Either chain ends after two steps because the second task's successor is null.
                mConfigTask.setSuccessor(mBackTask);
                mBackTask.setSuccessor(null);
                mCurTask = null;
            }
            else
            {
                mConfigTask = new TaskQueue.ConfigTask();
                mFrontTask = new TaskQueue.FrontTask();
                mConfigTask.setSuccessor(mFrontTask);
                mFrontTask.setSuccessor(null);
                mCurTask = null;
            }
        }
        public override void UnInit()
        {
            // Counts are zeroed but ids are kept before the base tear-down runs.
            resetLoadedItemList();
            base.UnInit();
        }

        public override void BackClick()
        {
            base.BackClick();
        }

        /// <summary>
        /// After the base clears its cache, counts are cleared according to flag and the
        /// selected target id.
        /// </summary>
        public override void ClearCache(int flag = (int)ClearFlag.CLEAR_ALL)
        {
            base.ClearCache(flag);
            string key = getSelectTargetId().Key;
            // With no selected target, or a flag of 0xff, every count is zeroed; a negative flag
            // leaves all counts alone.
            if (string.IsNullOrEmpty(key) || flag == (int)ClearFlag.CLEAR_ALL)
            {
                resetLoadedItemList();
                return;
            }
            if (flag < 0)
            {
                return;
            }
            MixDebug.Log("target:" + key);
            // Bit 1 zeroes only the selected target's count.
            if ((flag & (int)ClearFlag.CLEAR_TARGET_OBJECT) != 0)
            {
                if (mLoadedItems.ContainsKey(key))
                {
                    mLoadedItems[key] = 0;
                }
            }
            // Bit 16 zeroes every other target but keeps the selected one's count; e.g. {a:2, b:3}
            // with a selected becomes {a:2, b:0}, and with bits 1 and 16 both set it becomes {a:0,
            // b:0}, because bit 1 already zeroed a.
            if ((flag & (int)ClearFlag.CLEAR_EXCEPT_OBJECT) != 0)
            {
                int cachedCount = 0;
                if (mLoadedItems.ContainsKey(key))
                {
                    cachedCount = mLoadedItems[key];
                }
                resetLoadedItemList();
                if (mLoadedItems.ContainsKey(key))
                {
                    mLoadedItems[key] = cachedCount;
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so changes made by the caller affect this
        /// loader's counts.
        /// </summary>
        public Dictionary<string, int> getLoadedItems()
        {
            return mLoadedItems;
        }

        public void resetLoadedItemList()
        {
            // Keys are copied to a list first because the dictionary is cleared before it is
            // refilled; every known id comes back with count 0.
            List<string> ids = mLoadedItems.Keys.ToList();
            mLoadedItems.Clear();
            foreach (string id in ids)
            {
                mLoadedItems.Add(id, 0);
            }
        }

        public override void OnSelectObject(Transform selectObj, ZentaTo.Mutual.ClickType click)
        {
            // Records the touched object before the base handler runs, so the Reset methods and
            // deleteTarget act on the new selection.
            mPickObject = selectObj.gameObject;
            base.OnSelectObject(selectObj, click);
        }

        public override void OnUnSelectObject(Transform unselectObj, Transform selectObj, ZentaTo.Mutual.ClickType click)
        {
            // Moves the pick to the newly selected object when one is given, otherwise clears it,
            // before the base handler processes the change.
            if (selectObj != null)
            {
                // set up new select
                mPickObject = selectObj.gameObject;
            }
            else
            {
                mPickObject = null;
            }
            base.OnUnSelectObject(unselectObj, selectObj, click);
        }

        /// <summary>
        /// Duplicates the model already placed for targetId. The table supplies a new cache entry
        /// (source) and the existing one (target). The target's root is instantiated, named after
        /// the new entry's imageid, given the same parent and local position, and reset to identity
        /// rotation and unit scale. Returns null when nothing is cached for the id; otherwise the
        /// id's count goes up by one.
        /// </summary>
        public GameObject cloneTarget(string targetId)
        {
            if (mTaskTable.HasCache(targetId))
            {
                var source = mTaskTable.cloneCache(targetId);
                var target = mTaskTable.getCacheOrNew(targetId);
                // No clone is made unless the table produced a new entry and the existing entry
                // has a root to copy.
                if (source == null || target.rootContainer == null)
                {
                    return null;
                }
                source.rootContainer = GameObject.Instantiate(target.rootContainer);
                source.rootContainer.name = source.imageid;
                source.rootContainer.transform.parent = target.rootContainer.transform.parent;
                source.rootContainer.transform.localPosition = target.rootContainer.transform.localPosition;
                source.rootContainer.transform.localRotation = Quaternion.identity;
                source.rootContainer.transform.localScale = new Vector3(1, 1, 1);
                mLoadedItems[targetId]++;

                return source.rootContainer;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Drops every cached model, cancels the gesture selection and the pick, zeroes all counts,
        /// then asks Unity to unload assets that are no longer referenced.
        /// </summary>
        public void clearTargets()
        {
            mTaskTable.clearAllCacheSafe();
            var gesture = RalraToStateMachine.GetGestureMgr().getGesture();
            if (gesture != null)
            {
                gesture.clearSelectObject();
            }
            mPickObject = null;
            resetLoadedItemList();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Removes the picked model. Returns false only when nothing is picked; otherwise it clears
        /// the gesture selection and the pick, and returns true.
        /// </summary>
        public bool deleteTarget()
        {
            if (mPickObject == null)
            {
                return false;
            }
            bool isClone = false;
            int cloneIdx = 0;

            // A name containing an underscore is treated as a clone: the part before the first
            // underscore is the image id and the part after it is parsed as the clone index, e.g.
            // "car_2" gives id car and index 2.
            string imageId = mPickObject.name;
            if (mPickObject.name.Contains("_"))
            {
                isClone = true;

                imageId = mPickObject.name.Split('_')[0];
                cloneIdx = int.Parse(mPickObject.name.Split('_')[1]);

                MixDebug.Log("image id:" + imageId + ";count:" + cloneIdx);
            }

            // decrease count
            if (mLoadedItems.ContainsKey(imageId))
            {
                // Decrement first, then clamp, so a count of 0 stays 0 instead of becoming -1, the
                // value DownloadTarget uses for a download in progress. The original's clear below
                // takes its clones with it, so deleting it zeroes the count.
                if (--mLoadedItems[imageId] <= 0 || !isClone)
                {
                    mLoadedItems[imageId] = 0;
                }
            }

            // clear
            if (isClone)
            {
                // Only that clone is removed; the original and any other clones stay.
                mTaskTable.clearClone(imageId, cloneIdx);
            }
            else
            {
                // A name without an underscore is the original target, so both its object and its
                // index entry are cleared from the table.
                mTaskTable.clearTargetObject(imageId);
                int clearedCount = mTaskTable.clearTargetIndex(imageId);
                MixDebug.Log("Clear Cache count:" + clearedCount);
            }
            // cancel
            var gesture = RalraToStateMachine.GetGestureMgr().getGesture();
            if (gesture != null)
            {
                gesture.clearSelectObject();
            }
            mPickObject = null;
            Resources.UnloadUnusedAssets();

            MixDebug.Log("Clear All");
            return true;
        }


        /// <summary>
        /// Reads the model's forward distance from camera.ar_posz and falls back to 2 when there is
        /// no config or camera entry; float.Parse throws if the text is not a number.
        /// </summary>
        private float getModelDist(string id)
        {
            var configData = getConfigData(id);
            if (configData != null && configData.camera != null)
            {
                return float.Parse(configData.camera.ar_posz, CultureInfo.InvariantCulture);
            }
            else
            {
                return 2.0f;
            }
        }



        /// <summary>
        /// Switches between the combined mesh on the picked root and the per-part meshes on its
        /// children. Edit mode enables every child CombineMeshComp and disables the root's; leaving
        /// edit mode does the reverse.
        /// </summary>
        public void SetEditMode(bool isEdit)
        {
            if (mPickObject == null)
            {
                return;
            }
            if (isEdit)
            {
                var rootComp = mPickObject.GetComponent<CombineMeshComp>();
                var comps = mPickObject.GetComponentsInChildren<CombineMeshComp>();
                foreach (var item in comps)
                {
                    // GetComponentsInChildren also returns the root's own component, so it is
                    // skipped here and set after the loop.
                    if (item == rootComp)
                    {
                        continue;
                    }
                    item.enabled = true;
                }
                rootComp.enabled = false;
            }
            else
            {
                var rootComp = mPickObject.GetComponent<CombineMeshComp>();
                var comps = mPickObject.GetComponentsInChildren<CombineMeshComp>();
                foreach (var item in comps)
                {
                    if (item == rootComp)
                    {
                        continue;
                    }
                    item.enabled = false;
                }
                rootComp.enabled = true;
            }
        }


        /// <summary>
        /// Puts the model back in front of the AR camera. The container is reset to origin, unit
        /// scale and no rotation. The picked object is then parented to it and placed ar_posz units
        /// along local z, e.g. ar_posz "1.5" gives (0, 0, 1.5), or 2 when the config has no camera
        /// entry.
        /// </summary>
        public void ResetModel()
        {
            if (mPickObject == null)
            {
                return;
            }
            mTargetContainer.transform.localPosition = new Vector3(0, 0, 0);
            mTargetContainer.transform.localScale = new Vector3(1, 1, 1);
            mTargetContainer.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            mPickObject.transform.parent = mTargetContainer.transform;
            var configData = getConfigData(getSelectTargetId().Key);
            if (configData.camera != null)
            {
                var dist = float.Parse(configData.camera.ar_posz, CultureInfo.InvariantCulture);
                mPickObject.transform.localPosition = new Vector3(0, 0, dist);
                mPickObject.transform.localScale = new Vector3(1, 1, 1);
                // World rotation is reset here, not local, so the result matches the container's
                // rotation, which was zeroed above.
                mPickObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }
            else
            {
                mPickObject.transform.localPosition = new Vector3(0, 0, 2.0f);
                mPickObject.transform.localScale = new Vector3(1, 1, 1);
                mPickObject.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
            }


        }

        /// <summary>
        /// Rebuilds the picked object's colliders according to mColliderType. Type 2 replaces all
        /// box colliders with a single box fitted to the group's bounds, type 1 removes box
        /// colliders and sets up CombineMeshComp meshes, and any other value only removes box
        /// colliders.
        /// </summary>
        public void ResetBoxCollider()
        {
            if (mPickObject == null)
            {
                return;
            }
            if (mColliderType == 2)
            {
                // clear all box collider
                var bcs = mPickObject.GetComponentsInChildren<BoxCollider>(true);
                foreach (var bc in bcs)
                {
                    // GameObject.Destroy takes effect at the end of the frame, so the old boxes
                    // still exist while the new one is added.
                    GameObject.Destroy(bc);
                }

                // The single box takes its center and size from the bounds of the whole group.
                Bounds bounds = GetGroupBounds(mPickObject);
                BoxCollider collider = mPickObject.AddComponent<BoxCollider>();
                collider.center = bounds.center;
                collider.size = bounds.size;
            }
            else if (mColliderType == 1)
            {
                // clear all box collider
                var bcs = mPickObject.GetComponentsInChildren<BoxCollider>(true);
                foreach (var bc in bcs)
                {
                    GameObject.Destroy(bc);
                }
                CombineMeshComp cmc = mPickObject.GetComponent<CombineMeshComp>();
                // combine single mesh
                if (cmc == null)
                {
                    // First time only: the root combiner is created and given one mesh for each
                    // scene name of the selected target.
                    cmc = mPickObject.AddComponent<CombineMeshComp>();

                    var idpair = getSelectTargetId();
                    var targetId = idpair.Key;
                    var sceneNames = getAllSceneNames(targetId);
                    foreach (var name in sceneNames)
                    {
                        cmc.AddMesh(name);
                    }
                    // connect others
                    var groupComps = mPickObject.GetComponentsInChildren<GroupMeshComp>(true);
                    foreach (var item in groupComps)
                    {
                        var buildin_cmc = item.GetComponent<CombineMeshComp>();
                        if (buildin_cmc == null)
                        {
                            buildin_cmc = item.gameObject.AddComponent<CombineMeshComp>();
                        }
                        if (!buildin_cmc.mCachedMesh.ContainsKey(buildin_cmc.name))
                        {
                            buildin_cmc.AddMesh(buildin_cmc.name, true);
                        }
                        buildin_cmc.enabled = false;
                    }
                }
                else
                {
                    var idpair = getSelectTargetId();
                    var targetId = idpair.Key;
                    // Later calls switch the root combiner to the mesh of the current scene index;
                    // an index outside the list leaves the mesh unchanged.
                    var curidx = getCurSceneIdx(targetId);
                    var sceneNames = getAllSceneNames(targetId);
                    if (curidx >= 0 && curidx < sceneNames.Count)
                    {
                        cmc.SwitchMesh(sceneNames[curidx]);
                    }

                    // connect others
                    var groupComps = mPickObject.GetComponentsInChildren<GroupMeshComp>(true);
                    foreach (var item in groupComps)
                    {
                        var buildin_cmc = item.GetComponent<CombineMeshComp>();
                        if (buildin_cmc == null)
                        {
                            buildin_cmc = item.gameObject.AddComponent<CombineMeshComp>();
                        }
                        if (!buildin_cmc.mCachedMesh.ContainsKey(buildin_cmc.name))
                        {
                            buildin_cmc.AddMesh(buildin_cmc.name, true);
                        }
                        buildin_cmc.enabled = false;
                    }
                    // Re-enables the root combiner in case SetEditMode had disabled it.
                    cmc.enabled = true;
                }
            }
            else
            {
                var bcs = mPickObject.GetComponentsInChildren<BoxCollider>(true);
                foreach (var bc in bcs)
                {
                    GameObject.Destroy(bc);
                }
            }


        }

        /// <summary>
        /// Points the shared gesture manager at the picked object and the AR camera, then rebinds
        /// the callbacks. ClearAllEvents runs first so that handlers added for an earlier model are
        /// not bound a second time.
        /// </summary>
        public void ResetGesture()
        {
            if (mPickObject == null)
            {
                return;
            }


            GestureManager manager = RalraToStateMachine.GetGestureMgr();
            

            manager.setInteraction(mGestureType);
            manager.setReasScale(false);
            manager.setOperateType(0);
            manager.setMainCamera(ARCamera);
            manager.setTarget(mPickObject);
            manager.ClearAllEvents();
            manager.AddSelectEvent(OnSelectObject);
            manager.AddUnSelectEvent(OnUnSelectObject);
            
            manager.AddBeginEvent(OnBeginObject);
            manager.AddEndEvent(OnEndObject);
            manager.AddMoveEvent(OnMoveObject);
            manager.AddRotateEvent(OnRotateObject);
            manager.AddScaleEvent(OnScaleObject);
        }

        public void ResetRigidBody()
        {
            if (mPickObject == null)
            {
                return;
            }
            // Ensures the picked object has a gravity-driven Rigidbody of mass 10, adding one if
            // it is absent.
            var rigidbody = mPickObject.GetComponent<Rigidbody>();
            if (rigidbody == null)
            {
                rigidbody = mPickObject.AddComponent<Rigidbody>();
            }
            rigidbody.useGravity = true;
            rigidbody.mass = 10;
        }
        /// <summary>
        /// Empty step, called last in LoadTarget's reset sequence.
        /// </summary>
        public void ResetCustom()
        {
        }

        /// <summary>
        /// Loads a model into the scene through the front chain. The counter entry is created at 0
        /// if it is absent. Progress is forwarded only when cur is non-negative and total is
        /// positive. An error sets the count back to 0 and calls onError.
        /// </summary>
        public virtual void LoadTarget(string targetId,Action<string> onSuccess, Action<string, long, long> onUpdate, Action<string, int, string> onError)
        {
            mLoaderBackTask = false;
            Init(mBasePage, ARCamera);
            mTaskSwitches.isEnableDynamicEnv = false;
            if (!mLoadedItems.ContainsKey(targetId))
            {
                mLoadedItems.Add(targetId, 0);
            }
            RunTasks(targetId,
                (id, type) =>
                {
                    MixDebug.Log("Return Done!");
                    if (mTargetContainer == null)
                    {
                        return;
                    }
                    MixDebug.Log("Parent Image Target:" + mTargetContainer);
                    // Only results with bit 1 set place the model; other result types are ignored
                    // here.
                    if ((type & 1) != 0)
                    {

                        var selectObj = getTarget(id);
                        if (selectObj == null)
                        {
                            MixDebug.Log("Empty One Target!");
                            return;
                        }
                        MixDebug.Log("Load One Target1:" + selectObj.name);
                        // The object is renamed to its bare id because deleteTarget finds the
                        // count and the cache entry from the object's name.
                        selectObj.name = id;
                        selectObj.SetActive(true);
                        setTarget(selectObj);
                        ResetModel();


                        ResetBoxCollider();
                        ResetGesture();
                        ResetCustom();
                        // Set to 1 rather than incremented, so reloading a target restarts its
                        // count.
                        mLoadedItems[id] = 1;
                        onSuccess(id);
                        if (mBasePage != null)
                        {
                            mBasePage.TriggerEvent(EventTag.EVENT_MODEL, new StringParam(id));
                        }
                    }

                },
                (id, cur, total) =>
                {
                    if (cur >= 0 && total > 0)
                    {
                        onUpdate(id, cur, total);
                    }
                },
                (id, errCode, msg) =>
                {
                    MixDebug.LogError("On LoadTarget Error!" + msg + ":" + errCode);
                    mLoadedItems[id] = 0;
                    onError(id, errCode, msg);
                }
                );
        }
        /// <summary>
        /// Downloads a model in the background without placing it. Any id already in the counter is
        /// skipped, and the -1 entry written first also blocks a second call while the download
        /// runs. Success is acted on only when type is negative: the count becomes 0 and the id is
        /// recorded in the config's loaded list.
        /// </summary>
        public virtual void DownloadTarget(string targetId,Action<string> onSuccess, Action<string, long,long> onUpdate, Action<string, int, string> onError)
        {
            if (mLoadedItems.ContainsKey(targetId))
            {
                return;
            }
            mLoadedItems.Add(targetId, -1);

            mLoaderBackTask = true;
            Init(mBasePage, ARCamera);
            mTaskSwitches.isEnableDynamicEnv = false;
            RunTasks(targetId,
                (id, type) =>
                {
                    if (type < 0)
                    {
                        onSuccess(id);
                        mLoadedItems[id] = 0;
                        CoreConfig.GetOne().AddLoadedModel(id);
                    }
                },
                (id,cur,total) =>
                {
                    onUpdate(id,cur,total);
                },
                (id, errCode, msg) =>
                {
                    // The entry is removed rather than zeroed, so a later call can retry the
                    // download.
                    mLoadedItems.Remove(id);
                    onError(id, errCode, msg);
                }
                );
        }
        /// <summary>
        /// Prints each id with its count for debugging.
        /// </summary>
        public void DumpLoadItems()
        {
            foreach (var name in mLoadedItems.Keys)
            {
                MixDebug.print("Load ID:" + name + ", count = " + mLoadedItems[name]);
            }
        }
    }
}
