/*
 * Fetches the configuration text for one id with a single GET request to the config API, hands it
 * to the ConfigTask base, then reports the task finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine.Events;

using Loader;
using MemCache;

namespace TaskQueue
{
    public class PureConfigTask : ConfigTask
    {
        public PureConfigTask() { }

        /// <summary>
        /// An HTTP error status stores an empty string as the id's config; otherwise the response
        /// body is stored. Either way, setOnConfigDone and OnTaskFinished follow, and the using
        /// block disposes the request.
        /// </summary>
        IEnumerator LoadConfig(string url)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                if (request.isHttpError)
                {
                    this.setConfigData(mTaskDesc.img_id, "");
                }
                else
                {
                    this.setConfigData(mTaskDesc.img_id, request.downloadHandler.text);
                }
                this.setOnConfigDone(configTask.data);
                OnTaskFinished(-1, 0, "Finished!");
            }
        }

        public override void InitTask(TaskDesc desc, TaskTable table)
        {
            this.mTaskDesc = desc;
            this.mTaskTable = table;
            this.InitPlatform();
            this.InitTaskTable(desc.img_id);
            // configTask is created fresh on each init; LoadConfig passes its data to
            // setOnConfigDone.
            configTask = new TaskContent<string>();
        }

        public override void StartTask()
        {
            string localid = mTaskDesc.img_id;
            string url = CMD_API + "?company=" + COMPANY + "&user=" + USER + "&platform=" + PLATFORM + "&id=" + localid + CMD_API_COMMON;
            MixDebug.Log("startTask:" + url);
            mTaskDesc.coroutine_str_event(LoadConfig, url);
        }

    }
}
