/*
 * Builds a parallel download batch for database files from the cached config text, then reports
 * the downloaded XML paths when the batch ends. InitTask turns Config_Data_Cache into three task
 * entries per database (XML, data, template), and StartTask hands them to the base class's sliced
 * runner. The overridden hooks forward progress counts to the TaskDesc events. OnAllTaskFinished
 * delivers the collected paths before the successor stage starts.
 */
using System.Collections.Generic;
using System;

namespace TaskQueue
{
    public class DatabaseTask : DBConfigTask
    {
        public struct DBTaskData
        {
            public string url;
            public int version;
            public DBTaskData(string u, int v)
            {
                url = u;
                version = v;
            }
        };

        /// <summary>
        /// Receives the XML paths gathered during the batch; it is called before the successor
        /// starts.
        /// </summary>
        public Action<List<string>> onDBTaskDone;

        List<string> mDatabasePaths = new List<string>();
        List<TaskContent<DBTaskData>> mTasks = new List<TaskContent<DBTaskData>>();

        public override void InitTask(TaskDesc desc, MemCache.TaskTable table)
        {
            mTaskDesc = desc;
            mTaskTable = table;
            mDatabasePaths.Clear();
            mTasks.Clear();
            if (!string.IsNullOrEmpty(Config_Data_Cache))
            {
                int index = 0;
                string[] cachesplit = Config_Data_Cache.Split('\n');
                // Cache layout: the first line holds the database count, then three lines per
                // database in XML, data, template order, e.g. "2" followed by six lines yields six
                // tasks. A non-numeric first line makes Convert.ToInt32 throw.
                int databaseCount = System.Convert.ToInt32(cachesplit[index++]);
                for (int i = 0; i < databaseCount; i++)
                {
                    if (!string.IsNullOrEmpty(cachesplit[index]))
                    {
                        ResouseDesc database_xml = getOneLineResouseDesc(cachesplit[index++]);
                        ResouseDesc database_dat = getOneLineResouseDesc(cachesplit[index++]);
                        ResouseDesc database_template = getOneLineResouseDesc(cachesplit[index++]);

                        TaskContent<DBTaskData> tc_xml = new TaskContent<DBTaskData>();
                        TaskContent<DBTaskData> tc_dat = new TaskContent<DBTaskData>();
                        TaskContent<DBTaskData> tc_template = new TaskContent<DBTaskData>();

                        tc_xml.data = new DBTaskData(database_xml.Url, database_xml.version);
                        tc_dat.data = new DBTaskData(database_dat.Url, database_dat.version);
                        tc_template.data = new DBTaskData(database_template.Url, database_template.version);

                        // Task delegates run on a worker thread inside TaskLoom.RunAsync, so paths
                        // are appended in the order the downloads complete, not in config order.
                        tc_xml.task = (DBTaskData data) =>
                        {
                            string path = this.DownloadDatabaseXML(data.url, data.version);
                            mDatabasePaths.Add(path);
                        };
                        mTasks.Add(tc_xml);

                        tc_dat.task = (DBTaskData data) =>
                        {
                            this.DownloadDatabaseDat(data.url, data.version);
                        };
                        mTasks.Add(tc_dat);

                        // The template entry has no background task; its after step runs on the
                        // main thread and starts DownloadTemplate as a coroutine.
                        tc_template.after = (DBTaskData data) =>
                        {
                            mTaskDesc.coroutine_strint_event(this.DownloadTemplate, data.url, data.version);
                        };

                        // Setting delay makes the runner pass its completion callback here instead
                        // of finishing right after the after step, so this entry completes only
                        // when OnTaskDelayFinished runs.
                        tc_template.delay = (action) => {
                            setDelayTask(action);
                        };

                        mTasks.Add(tc_template);
                    }
                }
            }
        }
        public override void StartTask()
        {
            mTaskDesc.downStartParallel_event(mTasks.Count);
            // With nothing to run, finish directly so listeners still get the stop event and an
            // empty path list; RunTask on an empty list would go straight to the successor without
            // them.
            if (mTasks.Count == 0) { OnAllTaskFinished(); return; }
            RunTask(mTasks);
        }

        // show parallel progress
        public override void OnTaskBegin(int wid)
        {
            base.OnTaskBegin(wid);
        }

        public override void OnTaskFinished(int wid, int status, string result)
        {
            base.OnTaskFinished(wid, status, result);

            mTaskDesc.downUpdateParallel_event(mFinishedTasksCount, mAllToDoTasksCount);
        }

        // this is the final one
        public override void OnAllTaskFinished()
        {
            mTaskDesc.downStopParallel_event(mAllToDoTasksCount);

            if (onDBTaskDone != null)
            {
                onDBTaskDone(mDatabasePaths);
            }
            // next common as this is the last one
            base.OnAllTaskFinished();
        }
    };
}
