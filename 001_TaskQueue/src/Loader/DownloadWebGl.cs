/*
 * Browser viewer loader built on DownloadBase. Init always builds a config-then-front chain.
 * LoadTarget runs it and on success moves the camera to the position, rotation, scale and field of
 * view in the model's config, then places the model at the container origin. SwitchAnimation
 * toggles playback of the selected model's Animation components, and Update watches the playing
 * ones so the page is told through Application.ExternalCall once they have all stopped.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using System;
using Loader;

namespace Loader
{
    public class DownloadWebGl : DownloadBase
    {
        /// <summary>
        /// True from starting playback in SwitchAnimation until it is paused there or Update sees
        /// every tracked animation finish.
        /// </summary>
        private bool isAnimPlay = false;
        /// <summary>
        /// Animations started by the last play; Update drops each one once it stops playing.
        /// </summary>
        private List<Animation> m_PlayAnims = new List<Animation>();
        public DownloadWebGl()
        {
        }
        ~DownloadWebGl()
        {
        }

        public override void ClearCache(int flag = 0xff)
        {
            base.ClearCache(flag);
        }

        public override void Start()
        {
            base.Start();
        }
        public override void Update()
        {
            base.Update();
            if (m_PlayAnims.Count > 0)
            {
                // Removing an entry shifts the later ones down by one, so i is stepped back to
                // avoid skipping the next entry.
                for (int i = 0; i < m_PlayAnims.Count; i++)
                {
                    Animation anim = m_PlayAnims[i];
                    if (!anim.isPlaying)
                    {
                        m_PlayAnims.Remove(anim);
                        i--;
                    }
                }
                // Fires once when the last tracked animation stops; after that the list is empty
                // and the outer check skips this block.
                if (m_PlayAnims.Count == 0)
                {
                    isAnimPlay = false;
                    Application.ExternalCall("PlayPauseCallBack", "pause");
                }
            }
        }
        public override void OnDisable()
        {
            base.OnDisable();
        }
        public override void OnDestory()
        {
            base.OnDestory();
        }

        /// <summary>
        /// Unlike DownloadUser, there is no background option: the chain is always config then
        /// front.
        /// </summary>
        public override void Init(BasePage page, Camera camera)
        {
            base.Init(page, camera);
            mConfigTask = new TaskQueue.PureConfigTask();
            mFrontTask = new TaskQueue.PureFrontTask();
            mConfigTask.setSuccessor(mFrontTask);
            mFrontTask.setSuccessor(null);
            mCurTask = null;
        }

        public override void UnInit()
        {
            base.UnInit();
        }

        /// <summary>
        /// Pausing sets every Animation's clip speed to 0 and clears the flag. Playing sets speed
        /// 1, calls Play and tracks each Animation for Update. Inactive children are included in
        /// both.
        /// </summary>
        public void SwitchAnimation()
        {
            if (isAnimPlay)
            {
                GameObject target = getSelectTarget();
                Animation[] animations = target.GetComponentsInChildren<Animation>(true);
                Animator[] animator = target.GetComponentsInChildren<Animator>(true);

                if (animations != null && animations.Length > 0)
                {
                    foreach (Animation anim in animations)
                    {
                        anim[anim.clip.name].speed = 0.0f;
                    }
                }
                else
                {
                }
                isAnimPlay = false;
            }
            else
            {
                // The tracked list is rebuilt from scratch on every play.
                m_PlayAnims.Clear();
                GameObject target = getSelectTarget();
                Animation[] animations = target.GetComponentsInChildren<Animation>(true);
                Animator[] animator = target.GetComponentsInChildren<Animator>(true);

                if (animations != null && animations.Length > 0)
                {
                    foreach (Animation anim in animations)
                    {
                        anim[anim.clip.name].speed = 1.0f;
                        anim.Play();
                        m_PlayAnims.Add(anim);
                    }
                }
                else
                {
                }
                isAnimPlay = true;
            }
        }

        /// <summary>
        /// Runs the task chain for targetId and places the result. The camera fields m3d_position,
        /// m3d_rotation and m3d_scale are comma-separated x,y,z strings, e.g. "0,1.5,-4" gives
        /// position (0, 1.5, -4). Rotation is applied as Euler angles in degrees, and m3d_field
        /// sets the vertical field of view. Progress is ignored; an error is logged and ends the
        /// task, so a later id loads.
        /// </summary>
        public void LoadTarget(string targetId)
        {
            RunTasks(targetId,
                (id, type) =>
                {
                    MixDebug.Log("LoadTarget Success:" + id);
                    GameObject selectObj = getTarget(id);
                    if (mTargetContainer == null)
                    {
                        return;
                    }
                    MixDebug.Log("Parent Image Target:" + mTargetContainer);
                    if (selectObj == null)
                    {
                        MixDebug.Log("Empty One Target!");
                        return;
                    }
                    MixDebug.Log("Load One Target1:" + selectObj.name);
                    if (mCamera != null)
                    {
                        ConfigData config = getConfigData(id);
                        MixDebug.Log("Config Data:" + config.camera.toString());
                        var parsedpos = config.camera.m3d_position.Split(',');
                        var parsedrot = config.camera.m3d_rotation.Split(',');
                        var parsedscale = config.camera.m3d_scale.Split(',');
                        // Position is set in world space, while rotation and scale are set in
                        // local space.
                        mCamera.transform.position = new Vector3(float.Parse(parsedpos[0], CultureInfo.InvariantCulture), float.Parse(parsedpos[1], CultureInfo.InvariantCulture), float.Parse(parsedpos[2], CultureInfo.InvariantCulture));
                        mCamera.transform.localRotation = Quaternion.Euler(new Vector3(float.Parse(parsedrot[0], CultureInfo.InvariantCulture), float.Parse(parsedrot[1], CultureInfo.InvariantCulture), float.Parse(parsedrot[2], CultureInfo.InvariantCulture)));
                        mCamera.transform.localScale = new Vector3(float.Parse(parsedscale[0], CultureInfo.InvariantCulture), float.Parse(parsedscale[1], CultureInfo.InvariantCulture), float.Parse(parsedscale[2], CultureInfo.InvariantCulture));
                        mCamera.fieldOfView = float.Parse(config.camera.m3d_field, CultureInfo.InvariantCulture);
                    }
                    // The model sits at the container origin with unit scale and identity world
                    // rotation, unlike DownloadUser, which offsets it along z.
                    selectObj.transform.parent = mTargetContainer.transform;
                    selectObj.transform.localPosition = new Vector3(0, 0, 0);
                    selectObj.transform.localScale = new Vector3(1, 1, 1);
                    selectObj.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    selectObj.SetActive(true);
                    setTarget(selectObj);
                    if (mBasePage != null)
                    {
                        mBasePage.TriggerEvent(EventTag.EVENT_MODEL, new StringParam(targetId));
                    }
                },
                (id, cur, total) =>
                {
                },
                (id, errCode, msg) =>
                {
                    MixDebug.LogError("LoadTarget Error:" + msg + ";ErrID:" + id);
                    mCurTask = null;
                }
                );
        }
    }
}
