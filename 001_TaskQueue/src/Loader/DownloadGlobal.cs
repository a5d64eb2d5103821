/*
 * Prepares recognition databases and reports their progress to listeners. Init starts
 * StartPrepare("all"), which sets mPrepareStatus to 1 and runs a DBConfigTask chain. In scan mode
 * 1 that chain continues with a DatabaseTask that stores the list to activate, sets status 2,
 * hides this object and calls OnPrepareDone. In other modes it ends after the config step with
 * status 0. Update polls DBConfigTask's static progress value and maps it to before, update and
 * after events. TaskDesc supplies the chain with coroutine, instantiation and download-progress
 * hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Loader
{
    public class DownloadGlobal : DownloadBase
    {
        /// <summary>
        /// 1 means preparing, 2 means the scan-mode-1 chain has finished, and 0 is the initial
        /// value or the end of the other modes. DownloadDevice reads it through isProcessing and
        /// isSuccess.
        /// </summary>
        protected int mPrepareStatus;
        protected List<string> mToDoActiveList = new List<string>();
        protected TaskQueue.DBConfigTask mDBConfigTask;
        protected TaskQueue.DatabaseTask mDatabaseTask;

        /// <summary>
        /// Assigned by DownloadDevice while preparation is still running.
        /// </summary>
        public Action<List<string>> OnPrepareDone;

        override public void Start()
        {
            base.Start();
        }

        override public void Update()
        {
            base.Update();

            // Example: progress 0.42 reports 42 of 100. On 1 the after event fires once and the
            // value becomes -1, which no branch handles, so nothing fires afterwards. While the
            // value stays 0, the before event fires every frame.
            if(TaskQueue.DBConfigTask.mProgressValue == 0f)
            {
                if(OnBeforeEvent != null)
                    OnBeforeEvent(LoadType.LOAD_GLOBAL, "global");
            }
            else if(TaskQueue.DBConfigTask.mProgressValue > 0f && TaskQueue.DBConfigTask.mProgressValue < 1f)
            {
                if(OnUpdateEvent != null)
                    OnUpdateEvent(LoadType.LOAD_GLOBAL, "global", (long)(100 * TaskQueue.DBConfigTask.mProgressValue), 100);
            }
            else if(TaskQueue.DBConfigTask.mProgressValue == 1f)
            {
                if(OnAfterEvent != null)
                    OnAfterEvent(LoadType.LOAD_GLOBAL, "global", 0);
                TaskQueue.DBConfigTask.mProgressValue = -1f;
            }
        }

        override public void Init(BasePage page, Camera camera)
        {
            base.Init(page, camera);
            StartPrepare("all");
        }

        public int getResultCode()
        {
            return mPrepareStatus;
        }

        public bool isSuccess()
        {
            if (mPrepareStatus == 2)
                return true;
            else
                return false;
        }

        public bool isProcessing()
        {
            if (mPrepareStatus == 1)
                return true;
            else
                return false;
        }

        public List<string> getTodoList()
        {
            return mToDoActiveList;
        }

        public void activeDatabase(string databaseXMLPath)
        {
            if (mBasePage != null)
                mBasePage.TriggerEvent(EventTag.EVENT_ACTIVEDB, new StringParam(databaseXMLPath));
        }

        public void StartPrepare(string dbname = "all")
        {
            // Set before the tasks are built so that isProcessing is already true for callers.
            mPrepareStatus = 1;

            TaskQueue.DBConfigTask.Scan_Mode = CoreConfig.GetOne().GetScanMode();
            TaskQueue.DBConfigTask.Scan_Split_Mode = CoreConfig.GetOne().GetScanSplitMode();
            TaskQueue.DBConfigTask.Scan_Subscribes = CoreConfig.GetOne().GetScanSubscribe();

            // Mode 1 runs a two-stage chain with database activation. Any other mode runs only the
            // config task, restricted to dbname.
            if(TaskQueue.DBConfigTask.Scan_Mode == 1)
            {
                mDBConfigTask = new TaskQueue.DBConfigTask();
                mDatabaseTask = new TaskQueue.DatabaseTask();
                mDBConfigTask.setSuccessor(mDatabaseTask);
                mDatabaseTask.setSuccessor(null);

                mDBConfigTask.onDBConfigDone = (dbPath) =>
                {
                    activeDatabase(dbPath);
                };

                mDatabaseTask.onDBTaskDone = (todo) =>
                {
                    mToDoActiveList = todo;
                    mPrepareStatus = 2;
                    foreach (var db in todo) activeDatabase(db);

                    // Deactivating the object stops Unity from calling Update, which ends the
                    // progress polling.
                    gameObject.SetActive(false);

                    if (OnPrepareDone != null)
                        OnPrepareDone(todo);
                };
            }
            else
            {
                TaskQueue.DBConfigTask.Scan_Subscribes = new string[] { dbname };
                mDBConfigTask = new TaskQueue.DBConfigTask();
                mDBConfigTask.setSuccessor(null);
                mDBConfigTask.onDBConfigDone = (dbPath) =>
                {
                    activeDatabase(dbPath);
                    // Status 0 makes isProcessing and isSuccess both false, so DownloadDevice goes
                    // straight to the aim stage.
                    mPrepareStatus = 0;
                };

            }

            MixDebug.Log("Start Databases Task!");
            TaskQueue.TaskDesc taskDesc = new TaskQueue.TaskDesc();

            taskDesc.downStartParallel_event = startParallelDownload;
            taskDesc.downStopParallel_event = stopParallelDownload;
            taskDesc.downUpdateParallel_event = updateParallelDownload;
            taskDesc.self_event = ()=>
            {
                return gameObject;
            };
            taskDesc.initialize_event = (obj)=> 
            {
                return (GameObject)GameObject.Instantiate(obj);
            };
            // Coroutines run on this component, so the tasks' coroutines depend on this object
            // staying active.
            taskDesc.coroutine_str_event = (routine, param)=> 
            {
                StartCoroutine(routine(param));
            };
            taskDesc.coroutine_strint_event = (routine, p1, p2) =>
            {
                StartCoroutine(routine(p1,p2));
            };
            taskDesc.coroutine_task_event = (routine, p1, p2) =>
            {
                StartCoroutine(routine(p1,p2));
            };
            // A null next task means the chain has ended, so the task references are released.
            taskDesc.taskSwitch_event = (next) =>
            {
                if (next == null)
                {
                    mDBConfigTask = null;
                    mDatabaseTask = null;
                }
                MixDebug.Log("taskSwitch_event call back!");
            };

            // The task must be initialised with the descriptor and task table before it starts.
            mDBConfigTask.InitTask(taskDesc, mTaskTable);
            mDBConfigTask.StartTask();
        }

        /// <summary>
        /// Parallel download progress is forwarded as LOAD_DATABASE events, with the count passed
        /// as the string id.
        /// </summary>
        private void startParallelDownload(int total)
        {
            if (OnBeforeEvent != null)
                OnBeforeEvent(LoadType.LOAD_DATABASE, total.ToString());
        }

        private void updateParallelDownload(int cur, int total)
        {
            if (OnUpdateEvent != null)
                OnUpdateEvent(LoadType.LOAD_DATABASE, cur.ToString(), cur, total);
        }

        private void stopParallelDownload(int total)
        {
            if (OnAfterEvent != null)
                OnAfterEvent(LoadType.LOAD_DATABASE, total.ToString(), 0);
            MixDebug.Log("model_event call back!");
        }


        public override void RunTasks(string id, Action<string, int> onSuccess, Action<string, long, long> onUpdate, Action<string, int, string> onFail)
        {
            base.RunTasks(id, onSuccess, onUpdate, onFail);
        }
    }
}
