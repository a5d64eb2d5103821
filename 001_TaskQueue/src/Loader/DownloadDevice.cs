/*
 * Loads and places the content for one tracked image target. When a target is found, it records
 * the image name, attaches the surface and requests item info. It then runs the config and front
 * task chain through RunTasks, and in the success callback it places the model, rebuilds its
 * colliders and wires gesture callbacks. When a target is lost, it hides the surface and then
 * either leaves the loss to the running load, returns to the aim stage, or moves the model in
 * front of the camera. Init builds the task chain and subscribes to the page so it can capture the
 * DownloadGlobal loader. OnFirstCreate then waits for, or reads, that loader's database
 * preparation result. mIsLost and mIsLoading are shared between the found and lost handlers and
 * the load callbacks, so a loss that happens during loading is replayed once loading ends.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Policy;
using UnityEngine;

namespace Loader
{
    public class DownloadDevice : DownloadBase
    {
        /// <summary>
        /// Set by the page callback registered in Init. It is null if the delivered loader is not a
        /// DownloadGlobal or has not arrived yet, and OnFirstCreate then only logs an error.
        /// </summary>
        protected DownloadGlobal mGlobal;

        /// <summary>
        /// Set from the found target object's name in OnTargetFound, and overwritten by ResetModel
        /// with the key of the current selection.
        /// </summary>
        protected string mTargetId;
        /// <summary>
        /// Becomes true in BackClick only when a target is being tracked at that moment; cleared by
        /// clearWait.
        /// </summary>
        protected bool mIsWait;
        /// <summary>
        /// True from OnTargetFound until the load's success or failure callback finishes. While it
        /// is set, OnTargetLost only records the loss.
        /// </summary>
        protected bool mIsLoading;
        /// <summary>
        /// Starts true so that a lost event arriving before any found event passes nothing through
        /// OnTargetLost's guard.
        /// </summary>
        protected bool mIsLost = true;

        /// <summary>
        /// Optional object that ResetSurface moves onto the found image target and OnTargetLost
        /// deactivates.
        /// </summary>
        public GameObject mSurface;

        public DownloadDevice() { }
        ~DownloadDevice() { }

        override public void Start()
        {
            base.Start();
        }

        override public void Update()
        {
            base.Update();
        }

        override public void Init(BasePage page, Camera camera)
        {
            base.Init(page, camera);
            if (page != null)
            {
                page.TriggerEvent(EventTag.EVENT_ACTIVEDB);
                // The handler casts whatever loader arrives, so a loader of any other type leaves
                // mGlobal null.
                page.On((LoaderBase loader) =>
                {
                    mGlobal = loader as DownloadGlobal;
                });
            }
            // WebGL builds use the Pure task variants, and every other platform uses the regular
            // ones. Both chains have the same shape.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                mConfigTask = new TaskQueue.PureConfigTask();
                mFrontTask = new TaskQueue.PureFrontTask();
            }
            else
            {
                mConfigTask = new TaskQueue.ConfigTask();
                mFrontTask = new TaskQueue.FrontTask();
            }
            // The config task hands off to the front task, and the front task ends the chain.
            mConfigTask.setSuccessor(mFrontTask);
            mFrontTask.setSuccessor(null);

            mCurTask = null;
        }

        override public void UnInit()
        {
            base.UnInit();
        }

        override public void OnFirstCreate()
        {
            base.OnFirstCreate();
            MixDebug.Log("First Create!");
            //load databases
            if(mGlobal != null)
            {
                // Three outcomes. While preparation is running, the page shows the config stage
                // and activation waits for OnPrepareDone. After success, the stored list is
                // activated at once. In every other state the page goes straight to the aim stage.
                if (mGlobal.isProcessing())
                {
                    MixDebug.Log("Database Is Processing!" + mBasePage);
                    
                    if (mBasePage != null)
                        mBasePage.TriggerEvent(EventTag.EVENT_STAGE_CONFIG);

                    // The assignment replaces any earlier handler. In DownloadGlobal only the
                    // scan-mode-1 database task completion invokes it, and it passes the list that
                    // task produced.
                    mGlobal.OnPrepareDone = (todoList) =>
                    {
                        if (mBasePage != null)
                            mBasePage.TriggerEvent(EventTag.EVENT_ACTIVEDB);
                        foreach (var dbpath in todoList)
                        {
                            mGlobal.activeDatabase(dbpath);
                        }
                        MixDebug.Log("Active Databases Count:" + todoList.Count);

                        if (mBasePage != null)
                            mBasePage.TriggerEvent(EventTag.EVENT_STAGE_AIM);
                    };
                }
                else if(mGlobal.isSuccess())
                {
                    // Preparation has already finished, so its saved list is activated here; in
                    // the processing case the same list arrives through the callback.
                    var todoList = mGlobal.getTodoList();
                    foreach (var dbpath in todoList)
                    {
                        mGlobal.activeDatabase(dbpath);
                    }
                    MixDebug.Log("Active Databases Count:" + todoList.Count);

                    if (mBasePage != null)
                        mBasePage.TriggerEvent(EventTag.EVENT_STAGE_AIM);
                }
                else
                {
                    if (mBasePage != null)
                        mBasePage.TriggerEvent(EventTag.EVENT_STAGE_AIM);
                }
            }
            else
            {
                MixDebug.LogError("Global Is Null!");
            }
        }

        /// <summary>
        /// Later creations skip database activation and return straight to aiming.
        /// </summary>
        override public void OnNonFirstCreate()
        {
            base.OnNonFirstCreate();
            if (mBasePage != null)
                mBasePage.TriggerEvent(EventTag.EVENT_STAGE_AIM);
        }

        override public void OnDisable()
        {
            base.OnDisable();
        }

        override public void OnDestory()
        {
            MixDebug.Log("On Destory()!");
            base.OnDestory();
        }

        override public void BackClick()
        {
            base.BackClick();
            // Records whether a target was being tracked when back was pressed.
            mIsWait = !mIsLost;
        }

        public bool isWait()
        {
            return mIsWait;
        }

        public bool isLost()
        {
            return mIsLost;
        }

        public void clearWait()
        {
            mIsWait = false;
        }

        public virtual void setTargetId(string id)
        {
            mTargetId = id;
        }

        public void ClearTargetDef()
        {
            // Drops only the reference; the model object itself stays in the scene.
            mPickObject = null;
        }

        /// <summary>
        /// Switches between the root CombineMeshComp and the ones on descendants. It expects the
        /// root to carry one, which ResetBoxCollider adds when mColliderType is 1.
        /// </summary>
        public void SetEditMode(bool isEdit)
        {
            if (mPickObject == null)
                return;

            if (isEdit)
            {
                var parentMeshComp = mPickObject.GetComponent <CombineMeshComp>();
                // GetComponentsInChildren also returns the root's own component, so the comparison
                // keeps the root out of the loop and sets it separately.
                foreach (var meshComp in mPickObject.GetComponentsInChildren<CombineMeshComp>())
                {
                    if (meshComp != parentMeshComp)
                        meshComp.enabled = true;
                }
                parentMeshComp.enabled = false;
            }
            else
            {
                var parentMeshComp = mPickObject.GetComponent<CombineMeshComp>();
                foreach (var meshComp in mPickObject.GetComponentsInChildren<CombineMeshComp>())
                {
                    if (meshComp != parentMeshComp)
                        meshComp.enabled = false;
                }
                parentMeshComp.enabled = true;
                
            }
        }

        /// <summary>
        /// Attaches the surface to the found target at its origin with scale 100 and shows it. Only
        /// renderers on the surface object itself are enabled, not those on its children. Nothing
        /// happens when there is no surface.
        /// </summary>
        public void ResetSurface(GameObject obj)
        {
            if(mSurface != null)
            {
                var target = mSurface;
                target.transform.parent = obj.transform;
                target.transform.localPosition = new Vector3(0f, 0f, 0f);
                target.transform.localRotation = Quaternion.identity;
                target.transform.localScale = new Vector3(100f, 100f, 100f);
                foreach (var renderer in target.GetComponents<Renderer>())
                {
                    renderer.enabled = true;
                }
                target.SetActive(true);
            }
        }

        /// <summary>
        /// Places the model either on a given parent or in front of the camera. It then sets the
        /// transform of the child that matches the current scene, using the config's xml values
        /// when isFound is true and defaults otherwise.
        /// </summary>
        public void ResetModel(GameObject parent = null, bool isFound = true)
        {
            if (mPickObject == null)
                return;
            // Uses the current selection rather than the last found target, so the config read
            // below matches the model being placed.
            mTargetId = getSelectTargetId().Key;
            ConfigData configData = mTaskTable.getCacheOrNew(mTargetId).configData;

            if (parent != null)
            {
                mPickObject.transform.SetParent(parent.transform);
                mPickObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                mPickObject.transform.localScale = new Vector3(1f, 1f, 1f);
                mPickObject.transform.localRotation = Quaternion.identity;
            }
            else
            {
                // The container is briefly parented to the AR camera so it can be positioned in
                // camera space, then placed ar_posz ahead on the camera's local z axis with its
                // world rotation reset.
                var target = mTargetContainer.transform;
                var originalParent = target.transform.parent;
                target.transform.parent = ARCamera.transform;
                // Invariant culture makes a value such as "0.5" parse the same in every device
                // locale. A non-numeric value throws FormatException.
                target.transform.localPosition = new Vector3(0f, 0f, float.Parse(configData.camera.ar_posz, CultureInfo.InvariantCulture));
                target.transform.localScale = new Vector3(1f, 1f, 1f);
                target.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));

                mPickObject.transform.parent = target.transform;
                mPickObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                mPickObject.transform.localScale = new Vector3(1f, 1f, 1f);
                // Only the camera's yaw is copied, so the model faces the same horizontal
                // direction as the camera and stays upright.
                mPickObject.transform.rotation =
                    Quaternion.Euler(new Vector3(0, ARCamera.transform.rotation.eulerAngles.y, 0));

                // Setting Transform.parent keeps the world pose, so the container stays where the
                // camera put it after it is returned to its original parent.
                target.transform.parent = originalParent;
            }


            List<String> nameList = getAllSceneNames(mTargetId);
            int curSceneIdx = getCurSceneIdx(mTargetId);

            Transform curSwitchModel = null;
            // The scene name is compared case-insensitively with each child's name. If several
            // children match, the last one wins, and an out-of-range scene index matches none.
            for (int i = 0; i < mPickObject.transform.childCount; i++)
            {
                if (curSceneIdx >= 0 && curSceneIdx < nameList.Count
                     && nameList[curSceneIdx].ToLower().Equals(mPickObject.transform.GetChild(i).name.ToLower()))
                    curSwitchModel = mPickObject.transform.GetChild(i);
            }
            var xmlData = configData.xml;
            var positions = xmlData.position.Split(',');
            var rotations = xmlData.rotation.Split(',');
            var scales = xmlData.scale.Split(',');
            // Example: position "0,0.1,0", rotation "0,90,0" and scale "2,2,2" give local position
            // (0,0.1,0), a 90-degree yaw and a uniform scale of 2. Lists shorter than three
            // entries, or a lost target, fall back to identity.
            if (curSwitchModel != null)
            {
                if (positions != null && rotations != null && scales != null
                    && isFound
                    && positions.Length >= 3 && rotations.Length >= 3 && scales.Length >= 3)
                {
                    MixDebug.Log("Init Device Mode!");
                    curSwitchModel.transform.localPosition = new Vector3(float.Parse(positions[0], CultureInfo.InvariantCulture), float.Parse(positions[1], CultureInfo.InvariantCulture), float.Parse(positions[2], CultureInfo.InvariantCulture));
                    curSwitchModel.transform.localRotation = Quaternion.Euler(new Vector3(float.Parse(rotations[0], CultureInfo.InvariantCulture), float.Parse(rotations[1], CultureInfo.InvariantCulture), float.Parse(rotations[2], CultureInfo.InvariantCulture)));
                    curSwitchModel.transform.localScale = new Vector3(float.Parse(scales[0], CultureInfo.InvariantCulture), float.Parse(scales[1], CultureInfo.InvariantCulture), float.Parse(scales[2], CultureInfo.InvariantCulture));
                }
                else
                {
                    MixDebug.Log("Init Normal Mode!");
                    curSwitchModel.transform.localPosition = new Vector3(0, 0, 0);
                    curSwitchModel.transform.localRotation = Quaternion.identity;
                    curSwitchModel.transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }

        /// <summary>
        /// Rebuilds interaction colliders according to mColliderType. Mode 2 keeps a single box
        /// collider on the root. Mode 1 replaces colliders with mesh combiners. Any other value
        /// removes every box collider.
        /// </summary>
        public void ResetBoxCollider()
        {
            if (mPickObject == null)
                return;

            if (mColliderType == 2)
            {
                // Inactive children are included, so colliders on hidden parts are also removed.
                // Destroy takes effect at the end of the frame.
                var boxColliders = mPickObject.GetComponentsInChildren<BoxCollider>(true);
                var fatherBoxCollider = mPickObject.GetComponent<BoxCollider>();
                bool isParentColliderExisted = false;
                bool isSizeZero = false;
                foreach (var collider in boxColliders)
                {
                    // A zero-size collider anywhere, including the root, makes a newly added root
                    // collider zero-size too. This matters only when the root had no collider of
                    // its own.
                    if (collider.size == Vector3.zero)
                        isSizeZero = true;
                    if (fatherBoxCollider != null && collider == fatherBoxCollider)
                    {
                        isParentColliderExisted = true;
                    }
                    else
                    {
                        GameObject.Destroy(collider);
                    }
                }

                if (isParentColliderExisted == false)
                {
                    // The new root collider takes its center and size from the model's group
                    // bounds unless the zero-size case above applies.
                    Bounds bounds = GetGroupBounds(mPickObject);
                    fatherBoxCollider = mPickObject.AddComponent<BoxCollider>();
                    fatherBoxCollider.center = bounds.center;
                    if (isSizeZero)
                        fatherBoxCollider.size = Vector3.zero;
                    else
                        fatherBoxCollider.size = bounds.size;
                }
            }
            else if (mColliderType == 1)
            {


                var boxColliders = mPickObject.GetComponentsInChildren<BoxCollider>(true);
                foreach (var collider in boxColliders)
                {
                    GameObject.Destroy(collider);
                }

                var parentMeshComp = mPickObject.GetComponent<CombineMeshComp>();

                // With no root combiner this is the first setup: the root gets one, with every
                // scene name's mesh registered under flag false. Otherwise the existing combiner
                // switches to the current scene's mesh.
                if (parentMeshComp == null)
                {
                    List<String> nameList;
                    KeyValuePair<string, int> targetSelect;
                    //add combineComp
                    parentMeshComp = mPickObject.AddComponent<CombineMeshComp>();
                    targetSelect = getSelectTargetId();
                    string targetId = targetSelect.Key;
                    nameList = getAllSceneNames(targetId);
                    foreach (string meshName in nameList)
                    {
                        parentMeshComp.AddMesh(meshName, false);
                    }

                    // Each GroupMeshComp object gets its own combiner, registered once under its
                    // object name with flag true and left disabled. This is what SetEditMode later
                    // enables in edit mode.
                    foreach (var groupMeshComp in mPickObject.GetComponentsInChildren<GroupMeshComp>(true))
                    {
                        var groupMesh = groupMeshComp.GetComponent<CombineMeshComp>();
                        if (groupMesh == null)
                            groupMesh = groupMeshComp.gameObject.AddComponent<CombineMeshComp>();

                        if (!groupMesh.mCachedMesh.ContainsKey(groupMesh.name))
                            groupMesh.AddMesh(groupMesh.name, true);

                        groupMesh.enabled = false;
                    }
                }
                else
                {
                    //reset mesh
                    KeyValuePair<string, int> targetSelect = getSelectTargetId();
                    string targetId = targetSelect.Key;
                    int curSceneIdx = getCurSceneIdx(targetId);
                    List<String> nameList = getAllSceneNames(targetId);
                    if (curSceneIdx >= 0 && curSceneIdx < nameList.Count)
                    {
                        parentMeshComp.SwitchMesh(nameList[curSceneIdx]);
                    }

                    foreach (var groupMeshComp in mPickObject.GetComponentsInChildren<GroupMeshComp>(true))
                    {
                        var groupMesh = groupMeshComp.GetComponent<CombineMeshComp>();
                        if (groupMesh == null)
                            groupMesh = groupMeshComp.gameObject.AddComponent<CombineMeshComp>();

                        if (!groupMesh.mCachedMesh.ContainsKey(groupMesh.name))
                            groupMesh.AddMesh(groupMesh.name, true);

                        groupMesh.enabled = false;
                    }
                }
                // Leaves the root combiner on, which matches SetEditMode's non-edit state.
                parentMeshComp.enabled = true;

               
            }
            else
            {
                var boxColliders = mPickObject.GetComponentsInChildren<BoxCollider>(true);
                foreach (var collider in boxColliders)
                    GameObject.Destroy(collider);
            }
        }

        /// <summary>
        /// Points the gesture manager at the current model and camera. Existing handlers are
        /// cleared before they are added, so repeated calls do not stack duplicate callbacks.
        /// </summary>
        public void ResetGesture()
        {
            if (mPickObject == null)
                return;

            GestureManager mgr = ZentaTo.Mutual.RalraToStateMachine.GetGestureMgr();
            mgr.setInteraction(mGestureType);

            mgr.setReasScale(false);
            mgr.setOperateType(2);
            mgr.setMainCamera(ARCamera);
            mgr.setTarget(mPickObject);

            mgr.ClearAllEvents();
            mgr.AddSelectEvent(OnSelectObject);
            mgr.AddUnSelectEvent(OnUnSelectObject);
            mgr.AddBeginEvent(OnBeginObject);
            mgr.AddEndEvent(OnEndObject);
            mgr.AddMoveEvent(OnMoveObject);
            mgr.AddRotateEvent(OnRotateObject);
            mgr.AddScaleEvent(OnScaleObject);
        }

        public void ResetCustom()
        {
        }

        /// <summary>
        /// Fire-and-forget item request keyed by target id. Only status 0 raises EVENT_ITEM, and
        /// failures are dropped without touching the loading flags.
        /// </summary>
        private void RequsetModelTarget(string targetId)
        {
            CoreConfig coreConfig = CoreConfig.GetOne();
            string requesturl = CoreConfig.HomeUrl + "/app/api/item?targetid=" + targetId + coreConfig.ApiCommonParams();

            MixDebug.Log(requesturl);
            HttpProxy.SendRequest<ItemData>(requesturl, (status, msg, data) =>
            {
                if (status == 0)
                {
                    if(mBasePage != null)
                        mBasePage.TriggerEvent(EventTag.EVENT_ITEM, new ItemInfo(data.rawdata));
                }
            }, null);
        }

        /// <summary>
        /// The image name is stored on the task-table entry keyed by the target object's name
        /// before loading starts. mIsLoading is set before LoadTarget so that a loss during the
        /// load is deferred.
        /// </summary>
        public virtual void OnTargetFound(GameObject parentObj, String name)
        {
            MixDebug.Log("RalraTo OnTrackingFound!" + name);
            mTaskTable.getCacheOrNew(parentObj.name).imagename = name;
            ResetSurface(parentObj);
            RequsetModelTarget(parentObj.name);

            mIsLost = false;
            mIsLoading = true;
            setTargetId(parentObj.name);

            if(mBasePage != null)
                mBasePage.TriggerEvent(EventTag.EVENT_FOUND, new StringParam(parentObj.name));

            LoadTarget(parentObj, name);

            // In scan mode 2, databases are prepared per found image. StartPrepare then subscribes
            // only to this image name.
            if(TaskQueue.DBConfigTask.Scan_Mode == 2)
                if (mGlobal != null)
                    mGlobal.StartPrepare(name);
        }

        public virtual void OnTargetLost(GameObject parentObj, string name)
        {
            MixDebug.Log("RalraTo OnTrackingLost!" + name);

            // Only the first loss after a found event acts, because this branch sets mIsLost
            // again.
            if (!mIsLost)
            {
                mIsLost = true;

                if (mSurface != null)
                    mSurface.SetActive(false);

                // During a load only the flag is recorded; LoadTarget's callbacks call back here
                // once the load ends.
                if (mIsLoading)
                {
                    MixDebug.Log("OnTrackingLost: loading...");
                }
                else if (getSelectTarget() == null)
                {
                    MixDebug.Log("OnTrackingLost: null target...");
                    if (mBasePage != null)
                        mBasePage.TriggerEvent(EventTag.EVENT_STAGE_AIM);
                }
                else
                {
                    MixDebug.Log("OnTrackingLost: normal...");

                    if(mBasePage != null)
                        mBasePage.TriggerEvent(EventTag.EVENT_LOST, new StringParam(parentObj.name));

                    // The model goes back in front of the camera with default transforms, because
                    // isFound is false.
                    ResetModel(null, false);
                }
            }
        }

        /// <summary>
        /// onSuccess receives a bit mask. Bit 1 is the model, 4 images, 8 a website, and 64, 128,
        /// 256, 512 and 1024 map to user events 1 to 5. For example, type 5 places the model and
        /// then raises EVENT_RESIMAGE.
        /// </summary>
        protected void LoadTarget(GameObject parentObj, String targetName)
        {
            mIsLoading = true;
            RunTasks(parentObj.name, (id, type) =>
            {
                MixDebug.Log("type:" + type);
                if ((type & 1) == 1)
                {
                    GameObject model = getTarget(id);
                    MixDebug.Log("Parent Image Target:" + parentObj);
                    if (model != null)
                    {
                        MixDebug.Log("Load One Target1:" + model.name);
                        setTarget(model);
                        model.SetActive(true);

                        ResetModel(parentObj);
                        ResetBoxCollider();
                        ResetGesture();

                        // If the target was lost during the load, both flags are cleared so
                        // OnTargetLost passes its guard, skips its loading branch and handles the
                        // deferred loss now.
                        if (mIsLost)
                        {
                            mIsLost = mIsLoading = false;
                            OnTargetLost(parentObj, targetName);
                        }

                        mIsLoading = false;

                        MixDebug.Log("RalraTo Trackable " + targetName + " found");

                        if(mBasePage != null)
                            mBasePage.TriggerEvent(EventTag.EVENT_MODEL, new StringParam(parentObj.name));
                    }
                    else
                    {
                        MixDebug.Log("Empty One Target!");
                        mIsLoading = false;
                        // Returning here skips every resource bit, even when those bits are set in
                        // the same mask.
                        return;
                    }
                }
                if ((type & 4) == 4)
                {
                    if (mBasePage != null)
                    {
                        var configData = mTaskTable.getCacheOrNew(id).configData;
                        mBasePage.TriggerEvent(EventTag.EVENT_RESIMAGE, configData.resourse.images);
                    }
                }
                if ((type & 8) == 8)
                {
                    if (mBasePage != null)
                    {
                        var configData = mTaskTable.getCacheOrNew(id).configData;
                        mBasePage.TriggerEvent(EventTag.EVENT_RESWEBURL,
                            new StringArrParam(new List<string> { configData.resourse.webistes.url, configData.resourse.webistes.title }));
                    }
                }

                //type control!
                if ((type & 64) == 64
                    && mBasePage != null)
                {
                    var configData = mTaskTable.getCacheOrNew(id).configData;
                    mBasePage.TriggerEvent(EventTag.EVENT_USER1, new ResourseData(configData.resourse));
                }

                if ((type & 128) == 128
                    && mBasePage != null)
                {
                    var configData = mTaskTable.getCacheOrNew(id).configData;
                    mBasePage.TriggerEvent(EventTag.EVENT_USER2, new ResourseData(configData.resourse));
                }

                if ((type & 256) == 256
                    && mBasePage != null)
                {
                    var configData = mTaskTable.getCacheOrNew(id).configData;
                    mBasePage.TriggerEvent(EventTag.EVENT_USER3, new ResourseData(configData.resourse));
                }
                if ((type & 512) == 512
                    && mBasePage != null)
                {
                    var configData = mTaskTable.getCacheOrNew(id).configData;
                    mBasePage.TriggerEvent(EventTag.EVENT_USER4, new ResourseData(configData.resourse));
                }
                if ((type & 1024) == 1024
                    && mBasePage != null)
                {
                    var configData = mTaskTable.getCacheOrNew(id).configData;
                    mBasePage.TriggerEvent(EventTag.EVENT_USER5, new ResourseData(configData.resourse));
                }
            }, (id, cur, total) =>
            {
                // A progress call with both counts negative signals a switch: the cache is cleared
                // per mClearFlag, the current target is removed and EVENT_SWITCH is raised.
                // Ordinary progress values are ignored.
                if (cur < 0 && total < 0)//switch return 
                {
                    ClearCache(mClearFlag);
                    removeTarget();
                    if (mBasePage != null)
                        mBasePage.TriggerEvent(EventTag.EVENT_SWITCH, new StringParam(id));
                }
            }, (id, errCode, msg) =>
            {
                // A failed load still ends loading. A loss recorded meanwhile is replayed by
                // resetting mIsLost so OnTargetLost's guard lets it through.
                mIsLoading = false;
                if (mIsLost)
                {
                    mIsLost = false;
                    OnTargetLost(parentObj, targetName);
                }
            });
        }

        override public void RunTasks(string id, Action<string, int> onSuccess, Action<string, long, long> onUpdate, Action<string, int, string> onFail)
        {
            base.RunTasks(id, onSuccess, onUpdate, onFail);
        }
    }
}
