/*
 * Loads a target by id through a two-stage task chain and then applies the result to the scene.
 * Init picks the config and front task types by platform and links them, so it must run before
 * LoadTarget. When a run succeeds, LoadTarget's callback reads a bit mask. For the model bit it
 * activates the object and then runs ResetModel, ResetBoxCollider and ResetGesture in turn. For
 * the resource bits it raises page events built from the cached config. All of these methods share
 * state held by DownloadBase, such as mPickObject, mTargetContainer, mColliderType, mGestureType,
 * mBasePage and mTaskTable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using LitJson;
using DG.Tweening;
using ZentaTo.Mutual;

namespace Loader
{
    /// <summary>
    /// The lifecycle overrides only forward to DownloadBase; the added behaviour is in Init, the
    /// three reset methods and LoadTarget.
    /// </summary>
    public class DownloadModel : DownloadBase
    {
        public DownloadModel() : base()
        {

        }

        ~DownloadModel()
        {
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnDisable()
        {
            base.OnDisable();
        }

        public override void OnDestory()
        {
            base.OnDestory();
        }

        public override void ClearCache(int flag = (int)ClearFlag.CLEAR_ALL)
        {
            base.ClearCache(flag);
        }

        public override void Init(BasePage page, Camera camera)
        {
            base.Init(page, camera);

            // On WebGL the Pure variants of both tasks are created instead; each branch must
            // assign both fields, because the chain set up below dereferences them.
            if(Application.platform == RuntimePlatform.WebGLPlayer)
            {
                mConfigTask = new TaskQueue.PureConfigTask();
                mFrontTask = new TaskQueue.PureFrontTask();
            }
            else
            {
                mConfigTask = new TaskQueue.ConfigTask();
                mFrontTask = new TaskQueue.FrontTask();
            }

            //Set Loading Queue
            mConfigTask.setSuccessor(mFrontTask);
            // A null successor makes the front task the last one, so a run goes config task, then
            // front task, then stops.
            mFrontTask.setSuccessor(null);

            mCurTask = null;
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        public override void OnFirstCreate()
        {
            base.OnFirstCreate();
        }

        public override void OnNonFirstCreate()
        {
            base.OnNonFirstCreate();
        }

        /// <summary>
        /// With isEdit true, every CombineMeshComp below the root is enabled and the root's own one
        /// is disabled; with false it is the reverse. GetComponentsInChildren also returns the
        /// root's component, which is why each item is compared with activeCombine. Inactive
        /// children are not returned here. The method assumes the root carries a CombineMeshComp,
        /// which ResetBoxCollider adds for collider type 1.
        /// </summary>
        public void SetEditMode(bool isEdit)
        {
            if (mPickObject == null)
            {
                return;
            }
            if (isEdit == true)
            {
                var activeCombine = mPickObject.GetComponent<CombineMeshComp>();
                foreach(var combineItem in mPickObject.GetComponentsInChildren<CombineMeshComp>())
                {
                    if(combineItem != activeCombine)
                    {
                        combineItem.enabled = true;
                    }
                }
                activeCombine.enabled = false;
            }
            else
            {
                var activeCombine = mPickObject.GetComponent<CombineMeshComp>();
                foreach (var combineItem in mPickObject.GetComponentsInChildren<CombineMeshComp>())
                {
                    if (combineItem != activeCombine)
                    {
                        combineItem.enabled = false;
                    }
                }
                activeCombine.enabled = true;
            }
        }

        /// <summary>
        /// Puts the container back to an identity local transform and re-parents the object under
        /// it. It then restores the camera from the selected target's config and tweens the object
        /// back to zero rotation and unit scale.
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

            // Assigning Transform.parent keeps the world position, so the local position is zeroed
            // afterwards to centre the object in the container.
            mPickObject.transform.parent = mTargetContainer.transform;

            // reset camera position, rotation, scale, fov
            Camera camera = getCamera();
            ConfigData configData = getConfigData(getSelectTargetId().Key);
            if (configData.camera != null)
            {
                // scene[${sceneidx}]/camera/position ===> x,y,z
                string[] pos = configData.camera.m3d_position.Split(',');
                string[] rot = configData.camera.m3d_rotation.Split(',');
                string[] scl = configData.camera.m3d_scale.Split(',');
                // Each setting is a comma-separated triple parsed with the invariant culture, so
                // "1.5,0,-2" gives (1.5, 0, -2) even on locales that use a comma as the decimal
                // mark. A string with fewer than three parts makes the indexing throw.
                camera.transform.position = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture));
                camera.transform.localRotation = Quaternion.Euler(new Vector3(float.Parse(rot[0], CultureInfo.InvariantCulture), float.Parse(rot[1], CultureInfo.InvariantCulture), float.Parse(rot[2], CultureInfo.InvariantCulture)));
                camera.transform.localScale = new Vector3(float.Parse(scl[0], CultureInfo.InvariantCulture), float.Parse(scl[1], CultureInfo.InvariantCulture), float.Parse(scl[2], CultureInfo.InvariantCulture));
                // Field of view is a single float string in the same invariant format.
                camera.fieldOfView = float.Parse(configData.camera.m3d_field, CultureInfo.InvariantCulture);
            }

            mPickObject.transform.localPosition = new Vector3(0, 0, 0);
            // Unity's Vector3 equality is approximate, within about 1e-5. At unit scale the object
            // pulses, growing to 2 over 0.3 s and shrinking back to 1 over the next 0.3 s, while
            // the 0.6 s rotation runs from time 0. Otherwise it scales straight to one over the
            // same 0.6 s.
            if (mPickObject.transform.localScale == Vector3.one)
            {
                DG.Tweening.DOTween.Sequence()
                .Append(mPickObject.transform.DORotateQuaternion(Quaternion.Euler(Vector3.zero), 0.6f))
                .Insert(0, mPickObject.transform.DOScale(new Vector3(2, 2, 2), 0.3f))
                .Insert(0.3f, mPickObject.transform.DOScale(new Vector3(1, 1, 1), 0.3f));
            }
            else
            {
                DG.Tweening.DOTween.Sequence()
                .Append(mPickObject.transform.DORotateQuaternion(Quaternion.Euler(Vector3.zero), 0.6f))
                .Insert(0, mPickObject.transform.DOScale(Vector3.one, 0.6f));
            }

        }

        /// <summary>
        /// mColliderType selects the collision setup. With 2, only a root BoxCollider is kept, and
        /// one is created from the group bounds if none exists. With 1, every BoxCollider is
        /// removed and a CombineMeshComp is used instead. With any other value, every BoxCollider
        /// is removed.
        /// </summary>
        public void ResetBoxCollider()
        {
            if(mPickObject == null)
            {
                return;
            }
            if(mColliderType == 2)
            {
                // Passing true includes inactive children; the root's own collider is in the list
                // too, so it is skipped rather than destroyed.
                var boxColliders = mPickObject.GetComponentsInChildren<BoxCollider>(true);
                var curBoxCollider = mPickObject.GetComponent<BoxCollider>();
                var isExist = false;
                foreach (var collider in boxColliders)
                {
                    if (curBoxCollider != null && collider == curBoxCollider)
                    {
                        isExist = true;
                        continue;
                    }
                    // Destroy is deferred to the end of the frame, so the removed colliders still
                    // exist for the rest of this call.
                    GameObject.Destroy(collider);
                }
                if (isExist == false)
                {
                    var bounds = GetGroupBounds(mPickObject);
                    var boxCollider = mPickObject.AddComponent<BoxCollider>();
                    boxCollider.center = bounds.center;
                    boxCollider.size = bounds.size;
                }
                
            }
            else if (mColliderType == 1)
            {
                var boxColliders = mPickObject.GetComponentsInChildren<BoxCollider>(true);
                foreach (var collider in boxColliders)
                {
                    GameObject.Destroy(collider);
                }
                var combineComp = mPickObject.GetComponent<CombineMeshComp>();
                // On the first call the root component is created and gets one mesh per scene
                // name. Each GroupMeshComp child gets its own CombineMeshComp registered under its
                // object name. On later calls the root only switches to the current scene's mesh.
                if(combineComp == null)
                {
                    combineComp = mPickObject.AddComponent<CombineMeshComp>();
                    var selectPair = getSelectTargetId();
                    var targetId = selectPair.Key;
                    var meshNames = getAllSceneNames(targetId);
                    foreach(var meshName in meshNames)
                    {
                        combineComp.AddMesh(meshName, false);
                    }
                    var groupComps = mPickObject.GetComponentsInChildren<GroupMeshComp>(true);
                    foreach(var groupComp in groupComps)
                    {
                        var groupMesh = groupComp.GetComponent<CombineMeshComp>();
                        if(groupMesh == null)
                        {
                            groupMesh = groupComp.gameObject.AddComponent<CombineMeshComp>();
                        }
                        // The ContainsKey check keeps a group's mesh from being added again when
                        // its component survives from an earlier call.
                        if (!groupMesh.mCachedMesh.ContainsKey(groupMesh.name))
                        {
                            groupMesh.AddMesh(groupMesh.name, true);
                        }
                        // Group components start disabled, so only the root's combined mesh is
                        // active, matching SetEditMode(false).
                        groupMesh.enabled = false;
                    }
                }
                else
                {
                    var selectPair = getSelectTargetId();
                    var targetId = selectPair.Key;
                    var curSceneIdx = getCurSceneIdx(targetId);
                    var meshNames = getAllSceneNames(targetId);
                    // For three scene names, an index of -1 or 3 skips the switch and leaves the
                    // previously shown mesh in place.
                    if (curSceneIdx >= 0 && curSceneIdx < meshNames.Count) {
                        combineComp.SwitchMesh(meshNames[curSceneIdx]);
                    }
                    var groupComps = mPickObject.GetComponentsInChildren<GroupMeshComp>(true);
                    foreach (var groupComp in groupComps)
                    {
                        var groupMesh = groupComp.GetComponent<CombineMeshComp>();
                        if (groupMesh == null)
                        {
                            groupMesh = groupComp.gameObject.AddComponent<CombineMeshComp>();
                        }
                        if (!groupMesh.mCachedMesh.ContainsKey(groupMesh.name))
                        {
                            groupMesh.AddMesh(groupMesh.name, true);
                        }
                        groupMesh.enabled = false;
                    }
                }
                // The root component ends enabled on both the first-call path and the later-call
                // path.
                combineComp.enabled = true;

            }
            else
            {
                var boxColliders = mPickObject.GetComponentsInChildren<BoxCollider>(true);
                foreach (var collider in boxColliders)
                {
                    GameObject.Destroy(collider);
                }
            }
        }

        /// <summary>
        /// Points the shared gesture manager at the current object and camera, using this
        /// instance's interaction type.
        /// </summary>
        public void ResetGesture()
        {
            if (mPickObject == null)
            {
                return;
            }
            MixDebug.Log("name:" + mPickObject.name);
            var gestureMgr = RalraToStateMachine.GetGestureMgr();
            gestureMgr.setInteraction(mGestureType);
            gestureMgr.setReasScale(true);
            gestureMgr.setOperateType(1);
            gestureMgr.setMainCamera(mCamera);
            gestureMgr.setTarget(mPickObject);
            // Clear last target events
            gestureMgr.ClearAllEvents();
            // Add new target events
            gestureMgr.AddSelectEvent(OnSelectObject);
            // Handlers were cleared just before, so switching targets does not stack a second copy
            // of each handler on the manager.
            gestureMgr.AddUnSelectEvent(OnUnSelectObject);
            gestureMgr.AddBeginEvent(OnBeginObject);
            gestureMgr.AddEndEvent(OnEndObject);
            gestureMgr.AddMoveEvent(OnMoveObject);
            gestureMgr.AddRotateEvent(OnRotateObject);
            gestureMgr.AddScaleEvent(OnScaleObject);
        }

        /// <summary>
        /// Execute Tasks
        /// </summary>
        /// <param name="id"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onUpdate"></param>
        /// <param name="onFail"></param>
        public override void RunTasks(string id, Action<string, int> onSuccess, Action<string, long, long> onUpdate, Action<string, int, string> onFail)
        {
            base.RunTasks(id, onSuccess, onUpdate, onFail);
        }
        //Load IMG And Model Target
        public void LoadTarget(string targetId)
        {
            //Execution Queue
            RunTasks(targetId,
                (id, type) =>
                {
                    // type is a bit mask, and one callback can carry several bits. For example, 5
                    // (1|4) first applies the model and then raises EVENT_RESIMAGE. Bit 1 applies
                    // the loaded object; bits 4, 8 and 64 to 1024 each raise one page event.
                    if ((type & 1) != 0)
                    {
                        var imageTarget = getTarget(id);

                        // This return leaves the whole success callback, so resource events for
                        // other bits in the same call are skipped as well.
                        if (mTargetContainer == null)
                        {
                            return;
                        }

                        MixDebug.Log("Parent Image Target:" + mTargetContainer);

                        if (imageTarget == null)
                        {
                            MixDebug.Log("Empty One Target!");
                            return;
                        }

                        MixDebug.Log("Load One Target1:" + imageTarget.name);

                        // The object is activated before setTarget and the resets run on it.
                        imageTarget.SetActive(true);

                        // The order matters: setTarget first, then the model, collider and gesture
                        // resets, each of which returns early while mPickObject is null.
                        setTarget(imageTarget);

                            //Reset api
                            ResetModel();

                        ResetBoxCollider();

                            //Reinit Gesture
                            ResetGesture();

                        if (mBasePage != null)
                        {
                            // The event carries the targetId passed to LoadTarget, not the id the
                            // callback received.
                            mBasePage.TriggerEvent(EventTag.EVENT_MODEL, new StringParam(targetId));
                        }
                    }

                    if ((type & 4) != 0 && mBasePage != null)
                    {
                        // The config comes from the task table entry for this id; getCacheOrNew is
                        // used for every resource bit.
                        var configData = mTaskTable.getCacheOrNew(id).configData;
                        mBasePage.TriggerEvent(EventTag.EVENT_RESIMAGE, configData.resourse.images);
                    }
                    if ((type & 8) != 0 && mBasePage != null)
                    {
                        var configData = mTaskTable.getCacheOrNew(id).configData;
                        // The list holds the site url first, then its title.
                        mBasePage.TriggerEvent(EventTag.EVENT_WEB, new StringArrParam(new List<string> {
                                configData.resourse.webistes.url,
                                configData.resourse.webistes.title
                            }));
                    }
                    if ((type & 64) != 0 && mBasePage != null)
                    {
                        var configData = mTaskTable.getCacheOrNew(id).configData;
                        // Bits 64 to 1024 map one to one onto EVENT_USER1 to EVENT_USER5, and each
                        // gets a new ResourseData built from the same resource section.
                        mBasePage.TriggerEvent(EventTag.EVENT_USER1, new ResourseData(configData.resourse));
                    }
                    if ((type & 128) != 0 && mBasePage != null)
                    {
                        var configData = mTaskTable.getCacheOrNew(id).configData;
                        mBasePage.TriggerEvent(EventTag.EVENT_USER2, new ResourseData(configData.resourse));
                    }
                    if ((type & 256) != 0 && mBasePage != null)
                    {
                        var configData = mTaskTable.getCacheOrNew(id).configData;
                        mBasePage.TriggerEvent(EventTag.EVENT_USER3, new ResourseData(configData.resourse));
                    }
                    if ((type & 512) != 0 && mBasePage != null)
                    {
                        var configData = mTaskTable.getCacheOrNew(id).configData;
                        mBasePage.TriggerEvent(EventTag.EVENT_USER4, new ResourseData(configData.resourse));
                    }
                    if ((type & 1024) != 0 && mBasePage != null)
                    {
                        var configData = mTaskTable.getCacheOrNew(id).configData;
                        mBasePage.TriggerEvent(EventTag.EVENT_USER5, new ResourseData(configData.resourse));
                    }


                    return;
                },
                    (id, cur, total) =>
                {
                        // Progress and failure callbacks ignore their arguments, so nothing is
                        // shown for progress or errors during a load.
                        return;
                },
                    (id, errCode, msg) =>
                {
                        return;
                });
        }
    }
}
