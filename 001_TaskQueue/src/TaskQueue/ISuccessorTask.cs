/*
 * Base for chainable task stages: each stage does its own work, then initializes and starts the
 * successor given to setSuccessor with the same TaskDesc and table. RunTask runs a list of
 * TaskContent items with at most mTaskSlice in flight, and each completion starts the next
 * unstarted index. Each item runs before on the main thread, task on a worker thread, then after
 * on the main thread. Every outcome, exceptions included, is reported as a TaskResult whose status
 * 0 means success. OnTaskFinished counts results and calls OnAllTaskFinished once all are counted.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TaskQueue
{
    /// <summary>
    /// Task 任务类继承此接口类
    /// </summary>
    public abstract class ISuccessorTask
    {
        /// <summary>
        /// Next Task
        /// </summary>
        protected ISuccessorTask mSuccessor;
        /// <summary>
        /// Set by InitTask and handed unchanged to the successor's InitTask.
        /// </summary>
        protected TaskDesc mTaskDesc;
        protected MemCache.TaskTable mTaskTable;
        /// <summary>
        /// Single slot filled by setDelayTask; OnTaskDelayFinished calls whatever action was stored
        /// last.
        /// </summary>
        protected System.Action<int, string>  mDelayFinish;

        // handled task and error task
        protected int mFinishedTasksCount;
        // whole tasks count
        protected int mAllToDoTasksCount;
        // error task number
        protected int mErrorTasksCount;

        // to be done work id
        private int mWorkID;

        /// <summary>
        /// Init前置任务
        /// </summary>
        public abstract void InitTask(TaskDesc desc, MemCache.TaskTable table);

        /// <summary>
        /// 前置任务开始运行
        /// </summary>
        public abstract void StartTask();

        /// <summary>
        /// 前置任务心跳
        /// </summary>
        public abstract void UpdateTask();

        // Keep Run Task State, after one task done , exec next task
        private void callback<T>(List<TaskContent<T>> tasks, bool isInMain, int tid, TaskResult result)
        {
            // isInMain is true for results from the after step, which already runs on the main
            // thread.
            if (isInMain)
            {
                OnTaskFinished(tid, result.status, result.msg);
            }
            else
            {
                // make it on main thread , to avoid Progress value sync error in TaskLoom
                TaskLoom.QueueOnMainThread(() => {
                    OnTaskFinished(tid, result.status, result.msg);
                });
            }

            // Trace with 6 tasks and a slice of 4: RunTask starts 0 to 3 and leaves mWorkID at 4.
            // The first two completions start 4 and 5, and later completions find mWorkID at 6 or
            // more and only increment it. The lock keeps two completions from taking the same
            // index.
            lock (thisLock)
            {
                if (mWorkID < mAllToDoTasksCount)
                {
                    RunOneTask(tasks, mWorkID, this.callback);
                }
                mWorkID++;
                
            }
            
        }

        // run one task
        private void RunOneTask<T>(List<TaskContent<T>> tasks, int wid, Action<List<TaskContent<T>>,bool, int,TaskResult> onTaskDone)
        {
            // An out-of-range index starts nothing and reports no result.
            if (wid < 0 || wid >= tasks.Count)
            {
                return;
            }
            TaskContent<T> current = tasks[wid];

            // set task begin functions
            OnTaskBegin(wid);

            TaskLoom.RunAsync((int nTid, TaskContent<T> t) =>
            {
                // syncflag is reset so the wait below holds this worker until the main-thread
                // before step has run. errflag carries that step's failure back to this thread.
                t.syncflag = false;
                t.errflag = false;
                if (t.before != null)
                {
                    TaskLoom.QueueOnMainThread(() =>
                    {
                        try
                        {
                            t.before(t.data);
                        }
                        catch (Exception)
                        {
                            t.errflag = true;
                        }
                        finally
                        {
                            t.syncflag = true;
                        }
                    });
                    // wait for before finish
                    while (!t.syncflag);
                }

                // error flag to be true , task loop finished .
                if (t.errflag)
                {
                    // A failing before step skips task and after, but the item still counts as
                    // finished, with status -1.
                    onTaskDone(tasks, false,nTid, new TaskResult(-1, "Before Exception!"));
                    return;
                }

                try
                {
                    if (t.task != null)
                    {
                        t.task(t.data);
                    }
                }
                catch (Exception ex)
                {
                    t.errflag = true;
                    onTaskDone(tasks, false, nTid, new TaskResult(-1, "Background Exception!" + ex.ToString()));
                    return;
                }


                if (t.after != null)
                {
                    // task after
                    TaskLoom.QueueOnMainThread(() =>
                    {
                        try
                        {
                            // With delay set, completion is deferred: delay receives a callback
                            // that reports whatever status and message it is later given, and
                            // after then runs. Without delay, after runs and success is reported
                            // at once.
                            if (t.delay != null)
                            {
                                t.delay((status, msg) => {
                                    onTaskDone(tasks, true, nTid, new TaskResult(status, msg));
                                });
                                t.after(t.data);
                            }
                            else
                            {
                                t.after(t.data);
                                onTaskDone(tasks, true, nTid, new TaskResult(0, "Finished!"));
                            }
                            
                        }
                        catch (Exception ex)
                        {
                            t.errflag = true;
                            onTaskDone(tasks, true, nTid, new TaskResult(-1, "After Exception!" + ex.ToString()));
                        }

                    });
                    return;
                }
                // With no after step, the item finishes right after task, with status 0.
                onTaskDone(tasks, false, nTid, new TaskResult(0, "Empty After Task!"));

            }, wid, current);
            
        }

        // slice run n thread
        private int mTaskSlice = 4;
        private object thisLock = new object();
        protected virtual void RunTask<T>(List<TaskContent<T>> tasks)
        {
            // An empty or null list bypasses OnAllTaskFinished and its overrides and goes straight
            // to the successor.
            if (tasks == null || tasks.Count == 0)
            {
                OnTriggerNextTask();
                return;
            }
            // The counters are reset for each run. The loop leaves mWorkID at the first index not
            // yet started, which callback picks up.
            mErrorTasksCount = 0;
            mFinishedTasksCount = 0;
            mAllToDoTasksCount = tasks.Count;
            MixDebug.Log("All Tasks count=" + mAllToDoTasksCount);
            Queue<int> queue = new Queue<int>();
            for(mWorkID = 0; (mWorkID < mTaskSlice && mWorkID < mAllToDoTasksCount); mWorkID++)
            {
                queue.Enqueue(mWorkID);
            }

            while (queue.Count > 0)
            {
                int wid = queue.Dequeue();
                RunOneTask(tasks, wid, this.callback);
            }
        }

        public void setSuccessor(ISuccessorTask successor)
        {
            mSuccessor = successor;
        }
        public ISuccessorTask getSuccessor()
        {
            return mSuccessor;
        }

        public void setDelayTask(Action<int, string> action)
        {
            mDelayFinish = action;
        }

        /// <summary>
        /// Task Be Done  Finished
        /// </summary>
        /// <returns>true is done. false is to doing</returns>
        public virtual bool IsTaskFinished()
        {
            // Also true before any run, when both counters are 0.
            return mFinishedTasksCount >= mAllToDoTasksCount;
        }

        public virtual void OnTaskDelayFinished(int status, string result)
        {
            if (mDelayFinish != null)
            {
                MixDebug.Log("Run delay finish Task!");
                mDelayFinish(status, result);
            }
        }

        //the basetask ,can modify by customTask
        public virtual void OnTaskBegin(int wid)
        {

        }

        public virtual void OnTaskFinished(int wid, int status, string result)
        {  
            // Failed items still count toward the total, so an error does not stop the chain from
            // advancing.
            if (status != 0)
            {
                mErrorTasksCount++;
                MixDebug.LogError("OnTaskFinished error:" + result);
            }
            mFinishedTasksCount++;

            if (mFinishedTasksCount >= mAllToDoTasksCount)
            {
                OnAllTaskFinished();
            }
        }

        public virtual void OnSceneTaskFinished(string id, string scenename)
        {

        }
        /// <summary>
        /// all task run finished
        /// </summary>
        public virtual void OnAllTaskFinished()
        {
            OnTriggerNextTask();
        }
        /// <summary>
        /// Trigger an Event  to begin next Task Queue
        /// </summary>
        protected virtual void OnTriggerNextTask()
        {
            // The switch event is told about the successor even when it is null, which is the last
            // stage.
            if (mTaskDesc.taskSwitch_event != null)
            {
                MixDebug.Log("OnTriggerNextTask! successor=" + mSuccessor);
                mTaskDesc.taskSwitch_event(mSuccessor);
            }

            if (mSuccessor != null)
            {
                MixDebug.Log("start next successor!");
                // The successor starts on the current call stack and thread.
                mSuccessor.InitTask(mTaskDesc, mTaskTable);
                mSuccessor.StartTask();
            }
        }
    };
}
