/*
 * Plain data carriers for the loader's task pipeline. They hold a status-and-message result, a
 * per-run switch config, and a task description that bundles an image id with the hooks a task
 * uses to report progress, create objects, start coroutines and switch tasks. A generic
 * before/task/after container with error and sync flags completes the set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TaskQueue
{
    public class TaskSlice
    {
    }
    public class TaskBreak
    {
    }
    public class TaskResult
    {
        public int status;
        public string msg;
        public TaskResult(int s, string m)
        {
            status = s;
            msg = m;
        }
    }
    public class TaskConfig
    {
        public bool isEnableDynamicEnv = true;//是否允许动态改变开关
    }

    /// <summary>
    /// Groups one image id with every hook a task may call; the constructors set only img_id, so
    /// any hook not assigned later stays null.
    /// </summary>
    public class TaskDesc
    {
        public string img_id;
        public TaskConfig config;
        public Action<Loader.DownloadBase.LoadType,string> before_event;
        public Action<Loader.DownloadBase.LoadType, string, int> after_event;
        public Action<Loader.DownloadBase.LoadType, string, long, long> update_event;
        public Action<string,int> downSuccess_event;
        public Action<string, int, string> downFail_event;
        public Action<string, long, long> downUpdate_event;
        public Action<int> downStartParallel_event;
        public Action<int> downStopParallel_event;
        public Action<int, int> downUpdateParallel_event;
        public Func<GameObject> self_event;
        public Func<UnityEngine.Object, GameObject> initialize_event;
        /// <summary>
        /// Each coroutine hook is handed the coroutine function together with the arguments to call
        /// it with.
        /// </summary>
        public Action<Func<string, IEnumerator>, string> coroutine_str_event;
        public Action<Func<string,int, IEnumerator>, string, int> coroutine_strint_event;
        public Action<Func<TaskDesc,ResouseDesc, IEnumerator>, TaskDesc, ResouseDesc> coroutine_task_event;
        public Action<ISuccessorTask> taskSwitch_event;

        public TaskDesc()
        {

        }

        public TaskDesc(string id )
        {
            img_id = id;
        }

    }

    /// <summary>
    /// Generic step holder with optional actions run before, as and after the task on data, plus a
    /// delay hook that receives a callback taking an int and a string.
    /// </summary>
    public class TaskContent<T> 
    {
        public Action<T> before;
        public Action<T> task;
        public Action<T> after;
        public Action<Action<int, string> > delay;
        public T data;
        public bool errflag;
        public bool syncflag;

        /// <summary>
        /// Starts with no actions and with both flags false.
        /// </summary>
        public TaskContent()
        {
            before = null;
            after = null;
            task = null;
            errflag = false;
            syncflag = false;
        }
    }
}
