/*
 * Lets worker threads hand actions to Unity's main thread, and runs background work on the .NET
 * thread pool with a cap on how many items are in flight. Queued actions wait in locked lists that
 * Update drains once per frame: immediate actions first, then delayed ones whose due time has
 * passed. One TaskLoom component is the shared instance. It is created on first use from the main
 * thread, but only after PagesManager has recorded that thread's id.
 */
using System.Threading;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class TaskLoom : MonoBehaviour
{
    /// <summary>
    /// Creates the instance if needed. Off the main thread, or before PagesManager.Start has run,
    /// it returns whatever instance exists, which may be null.
    /// </summary>
    public static TaskLoom Current
    {
        get
        {
            Initialize();
            return _current;
        }
    }

    /// <summary>
    /// Any TaskLoom that wakes or is enabled, including one placed in a scene, becomes the shared
    /// instance.
    /// </summary>
    void Awake()
    {
        _current = this;
        initialized = true;
    }
    void OnEnable()
    {
        _current = this;
        initialized = true;
    }
    static void Initialize()
    {
        if (!initialized)
        {
            // Unity objects can only be created on the main thread, so other threads return here.
            // While the recorded id is still -1, no thread matches.
            if (Thread.CurrentThread.ManagedThreadId != PagesManager.GetOne().getMainThreadID())
            {
                return;
            }


            if (!Application.isPlaying)
                return;
            initialized = true;
            var loomObject = new GameObject("Loom");
            _current = loomObject.AddComponent<TaskLoom>();
        }
    }

    public struct DelayedQueueItem
    {
        public float time;
        public Action action;
    }
    List<Action> _actions = new List<Action>();
    List<DelayedQueueItem> _delayed = new List<DelayedQueueItem>();

    List<DelayedQueueItem> _currentDelayed = new List<DelayedQueueItem>();
    List<Action> _currentActions = new List<Action>();

    public static void QueueOnMainThread(Action action)
    {
        QueueOnMainThread(action, 0f);
    }
    /// <summary>
    /// A nonzero time is a delay in seconds counted from the frame the wrapper runs. A negative
    /// delay is already due and runs later in that same Update.
    /// </summary>
    public static void QueueOnMainThread(Action action, float time)
    {
        if (time != 0)
        {
            // Time.time may be read on the main thread only, so the due time is set from there.
            QueueOnMainThread(() =>
            {
                lock (Current._delayed)
                {
                    Current._delayed.Add(new DelayedQueueItem { time = Time.time + time, action = action });
                }
            });
        }
        else
        {
            // Current must already exist when this is called from a worker thread, since only the
            // main thread can create it.
            lock (Current._actions)
            {
                Current._actions.Add(action);
            }
        }
    }

    /// <summary>
    /// While maxThreads items are in flight, this blocks the caller and polls every millisecond. It
    /// then counts the new item and hands it to the thread pool; the returned Thread is always
    /// null.
    /// </summary>
    public static Thread RunAsync(Action a)
    {
        Initialize();
        while (numThreads >= maxThreads)
        {
            Thread.Sleep(1);
        }
        // The matching decrement is in RunAction's finally block, so an action that throws still
        // frees its slot.
        Interlocked.Increment(ref numThreads);
        ThreadPool.QueueUserWorkItem(RunAction, new MyAction(a));
        return null;
    }

    /// <summary>
    /// Same as RunAsync(Action), but the arguments are captured in a MyAction wrapper; the
    /// overloads below take up to four arguments.
    /// </summary>
    public static Thread RunAsync<T>(Action<T> a,T p1)
    {
        Initialize();
        while (numThreads >= maxThreads)
        {
            Thread.Sleep(1);
        }
        Interlocked.Increment(ref numThreads);
        ThreadPool.QueueUserWorkItem(RunAction<T>, new MyAction<T>(a,p1));
        return null;
    }

    public static Thread RunAsync<T1, T2>(Action<T1, T2> a, T1 p1, T2 p2)
    {
        Initialize();
        while (numThreads >= maxThreads)
        {
            Thread.Sleep(1);
        }
        Interlocked.Increment(ref numThreads);
        ThreadPool.QueueUserWorkItem(RunAction<T1, T2>, new MyAction<T1,T2>(a, p1, p2));
        return null;
    }

    public static Thread RunAsync<T1, T2, T3>(Action<T1, T2, T3> a, T1 p1, T2 p2, T3 p3)
    {
        Initialize();
        while (numThreads >= maxThreads)
        {
            Thread.Sleep(1);
        }
        Interlocked.Increment(ref numThreads);
        ThreadPool.QueueUserWorkItem(RunAction<T1, T2, T3>, new MyAction<T1, T2, T3>(a, p1, p2, p3));
        return null;
    }

    public static Thread RunAsync<T1, T2, T3, T4>(Action<T1, T2, T3, T4> a, T1 p1, T2 p2, T3 p3, T4 p4)
    {
        Initialize();
        while (numThreads >= maxThreads)
        {
            Thread.Sleep(1);
        }
        Interlocked.Increment(ref numThreads);
        ThreadPool.QueueUserWorkItem(RunAction<T1, T2, T3, T4>, new MyAction<T1, T2, T3, T4>(a, p1, p2, p3, p4));
        return null;
    }

    /// <summary>
    /// Cap on queued or running RunAsync items; numThreads is changed only through Interlocked.
    /// </summary>
    public static int maxThreads = 10;
    static int numThreads;

    /// <summary>
    /// getType returns the wrapper's argument count, from 0 to 4.
    /// </summary>
    public interface IAction { int getType(); };
	
    public class MyAction : IAction
    {
        public Action action;
        public MyAction(Action a)
        {
            action = a;
        }

        public int getType()
        { return 0; }
    }

    public class MyAction<T> : IAction
    {
        public Action<T> action;
        public T p;
        public MyAction(Action<T> a, T _p)
        {
            action = a;
            p = _p;
        }

        public int getType()
        {
            return 1;
        }
    }

    public class MyAction<T1, T2> : IAction
    {
        public Action<T1,T2> action;
        public T1 p1;
        public T2 p2;
        public MyAction(Action<T1,T2> a, T1 _p1, T2 _p2)
        {
            action = a;
            p1 = _p1;
            p2 = _p2;
        }

        public int getType()
        {
            return 2;
        }
    }

    public class MyAction<T1, T2, T3> : IAction
    {
        public Action<T1, T2, T3> action;
        public T1 p1;
        public T2 p2;
        public T3 p3;
        public MyAction(Action<T1, T2, T3> a, T1 _p1, T2 _p2, T3 _p3)
        {
            action = a;
            p1 = _p1;
            p2 = _p2;
            p3 = _p3;
        }

        public int getType()
        {
            return 3;
        }
    }

    public class MyAction<T1, T2, T3, T4> : IAction
    {
        public Action<T1, T2, T3, T4> action;
        public T1 p1;
        public T2 p2;
        public T3 p3;
        public T4 p4;
        public MyAction(Action<T1, T2, T3, T4> a, T1 _p1, T2 _p2, T3 _p3, T4 _p4)
        {
            action = a;
            p1 = _p1;
            p2 = _p2;
            p3 = _p3;
            p4 = _p4;
        }

        public int getType()
        {
            return 4;
        }
    }

    /// <summary>
    /// Thread-pool entry point for RunAsync(Action). Exceptions are caught and logged, and the slot
    /// is released either way.
    /// </summary>
    static void RunAction(object action)
    {
        try
        {
            ((MyAction)action).action();
        }
        catch (Exception e)
        {
            MixDebug.LogError("RunAsync: " + e);
        }
        finally
        {
            Interlocked.Decrement(ref numThreads);
        }

    }
    /// <summary>
    /// Unpacks the argument stored by RunAsync&lt;T&gt;; the cast succeeds only with the same type
    /// argument used when queueing.
    /// </summary>
    static void RunAction<T>(object action)
    {
        try
        {
            MyAction<T> ac = (MyAction<T>)action;
            ac.action(ac.p);
        }
        catch (Exception e)
        {
            MixDebug.LogError("RunAsync: " + e);
        }
        finally
        {
            Interlocked.Decrement(ref numThreads);
        }

    }
    static void RunAction<T1,T2>(object action)
    {
        try
        {
            MyAction<T1, T2> ac = (MyAction<T1, T2>)action;
            ac.action(ac.p1, ac.p2);
        }
        catch (Exception e)
        {
            MixDebug.LogError("RunAsync: " + e);
        }
        finally
        {
            Interlocked.Decrement(ref numThreads);
        }

    }
    static void RunAction<T1, T2, T3>(object action)
    {
        try
        {
            MyAction<T1, T2, T3> ac = (MyAction<T1, T2, T3>)action;
            ac.action(ac.p1, ac.p2, ac.p3);
        }
        catch (Exception e)
        {
            MixDebug.LogError("RunAsync: " + e);
        }
        finally
        {
            Interlocked.Decrement(ref numThreads);
        }

    }
    static void RunAction<T1,T2,T3,T4>(object action)
    {
        try
        {
            MyAction<T1, T2, T3, T4> ac = (MyAction<T1, T2, T3, T4>)action;
            ac.action(ac.p1, ac.p2, ac.p3, ac.p4);
        }
        catch (Exception e)
        {
            MixDebug.LogError("RunAsync: " + e);
        }
        finally
        {
            Interlocked.Decrement(ref numThreads);
        }

    }
	
    /// <summary>
    /// Clears the shared instance only if it is this one, so the next Current access from the main
    /// thread builds a new Loom object.
    /// </summary>
    void OnDisable()
    {
        if (_current == this)
        {

            _current = null;
            initialized = false;

        }
    }
    // Use this for initialization
    void Start()
    {

    }
    static TaskLoom _current;
    int _count;

    // Update is called once per frame
    void Update()
    {
        // Actions are copied out under the lock and run after it is released. Worker threads
        // calling QueueOnMainThread are blocked only during the copy, and anything they queue
        // meanwhile runs next frame.
        lock (_actions)
        {
            _currentActions.Clear();
            _currentActions.AddRange(_actions);
            _actions.Clear();
        }
        foreach (var a in _currentActions)
        {
            a();
        }
        lock (_delayed)
        {
            _currentDelayed.Clear();
            // Due items are moved out under the lock. A 2-second delay whose wrapper runs at
            // Time.time 10.0 waits until the first frame where Time.time is at least 12.0.
            _currentDelayed.AddRange(_delayed.Where(d => d.time <= Time.time));
            foreach (var item in _currentDelayed)
                _delayed.Remove(item);
        }
        foreach (var delayed in _currentDelayed)
        {
            delayed.action();
        }
    }
    static bool initialized;
}
