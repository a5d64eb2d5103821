// Stand-in for the Unity engine's player loop (host side): scene registry, lifecycle messages, frames, coroutines, Invoke, Destroy, idle detection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine.Host
{
    public static class Engine
    {
        /// <summary>
        /// Frame passes this fixed step to Time.Advance on every call, whereas Unity's frame time
        /// follows elapsed real time.
        /// </summary>
        public static float FrameTime = 1f / 60f;
        public static int FrameCount => Time.frameCount;
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "data");
        public static bool QuitRequested { get; internal set; }

        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        class InvokeEntry { public MonoBehaviour Target; public string Method; public float Time; public float Repeat; }
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        static readonly List<Action> s_Posted = new List<Action>();
        static int s_Work;
        static bool s_StartsPending;

        // ---- work / main-thread queue
        public static void BeginWork() => Interlocked.Increment(ref s_Work);
        public static void EndWork() => Interlocked.Decrement(ref s_Work);
        public static void Post(Action a) { lock (s_Posted) s_Posted.Add(a); }
        // Requests in flight, and work the app runs on pool threads (its own worker threads).
        internal static int PendingWork
        {
            get
            {
                ThreadPool.GetAvailableThreads(out int free, out _);
                ThreadPool.GetMaxThreads(out int max, out _);
                return Volatile.Read(ref s_Work) + (max - free) + (int)ThreadPool.PendingWorkItemCount;
            }
        }

        // ---- scene registry
        internal static void AddRoot(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive) =>
            s_Roots.ToArray().SelectMany(r => r.Walk(includeInactive));
        internal static void Register(MonoBehaviour mb) { s_Behaviours.Add(mb); s_StartsPending = true; }

        // ---- messages
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type t, string name, int args)
        {
            var key = (t, name, args);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var k = t; k != null && k != typeof(Object) && m == null; k = k.BaseType)
                foreach (var mi in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && (args < 0 ? mi.GetParameters().Length <= 1 : mi.GetParameters().Length == args)) { m = mi; break; }
            return s_Methods[key] = m;
        }
        internal static void Send(Behaviour b, string message)
        {
            var m = FindMethod(b.GetType(), message, 0);
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, null);
                if (r is IEnumerator e && b is MonoBehaviour mb && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
        internal static bool SendWithArg(MonoBehaviour mb, string method, object value)
        {
            var m = FindMethod(mb.GetType(), method, value == null ? 0 : 1) ?? FindMethod(mb.GetType(), method, value == null ? 1 : 0);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value == null ? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) : ConvertArg(value, ps[0].ParameterType) };
            try
            {
                var r = m.Invoke(mb, args);
                if (r is IEnumerator e && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }
        internal static object ConvertArg(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return v is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, v);
            if (t == typeof(string)) return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
            return Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static void Broadcast(string message, object arg = null)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (b.isActiveAndEnabled) SendWithArg(b, message, arg);
        }

        // ---- lifecycle
        internal static void ComponentAdded(Component c)
        {
            if (c is Behaviour b) ActivateBehaviour(b);
        }
        static void ActivateBehaviour(Behaviour b)
        {
            if (b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
            if (!b.m_Awoken) { b.m_Awoken = true; Send(b, "Awake"); }
            if (b.m_Enabled && !b.m_OnEnabled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_OnEnabled = true; Send(b, "OnEnable");
                s_StartsPending = true;
            }
        }
        static void DeactivateBehaviour(Behaviour b)
        {
            if (!b.m_OnEnabled) return;
            b.m_OnEnabled = false;
            Send(b, "OnDisable");
        }
        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (!go.InScene) return;
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }
        static void Activate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is Behaviour b && go.activeInHierarchy) ActivateBehaviour(b);
            foreach (var ch in go.transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf && go.activeInHierarchy) Activate(ch.m_GameObject);
        }
        static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is Behaviour b) DeactivateBehaviour(b);
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            foreach (var ch in go.transform.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) Deactivate(ch.m_GameObject);
        }
        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || !b.m_GameObject.InScene || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) ActivateBehaviour(b); else DeactivateBehaviour(b);
        }
        internal static void Activated(GameObject go) { if (go.InScene && go.activeInHierarchy) Activate(go); }

        // ---- destroy
        internal static void QueueDestroy(Object obj, float t) { if (!obj.m_Destroyed) s_DestroyQueue.Add((obj, Time.time + t)); }
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.InScene && go.activeInHierarchy) Deactivate(go);
                    foreach (var g in go.Walk(true).ToList())
                        foreach (var c in g.m_Components.ToArray())
                            if (c is Behaviour bh && bh.m_Awoken && !bh.m_Destroyed && go.InScene) Send(bh, "OnDestroy");
                    if (go.m_Destroyed) return;
                    go.transform.Detach();
                    foreach (var g in go.Walk(true).ToList())
                    {
                        foreach (var c in g.m_Components) Kill(c);
                        g.m_Destroyed = true;
                    }
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component cc:
                    if (cc is Behaviour bb && cc.m_GameObject.InScene)
                    {
                        DeactivateBehaviour(bb);
                        if (bb.m_Awoken) Send(bb, "OnDestroy");
                    }
                    cc.m_GameObject?.m_Components.Remove(cc);
                    Kill(cc);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }
        static void Kill(Component c)
        {
            c.m_Destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
                s_Invokes.RemoveAll(i => i.Target == mb);
                s_Behaviours.Remove(mb);
            }
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = MethodNameOf(routine), m_Frame = -1 };
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }
        static string MethodNameOf(IEnumerator e)
        {
            var n = e.GetType().Name;
            int a = n.IndexOf('<'), b = n.IndexOf('>');
            return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (c.m_Owner == owner && !c.m_Done && which(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
        }
        static void Step(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Frame = Time.frameCount;
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.m_Done) return;
            if (!more) { c.m_Done = true; s_Coroutines.Remove(c); return; }
            var y = c.m_Routine.Current;
            if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                y = c.m_Owner.m_GameObject.activeInHierarchy ? StartCoroutine(c.m_Owner, nested) : null;
            c.m_Wait = y;
            if (y is WaitForSeconds w) c.m_Until = Time.time + w.m_Seconds;
        }
        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.m_Wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || c.m_Frame >= Time.frameCount) return false;
            switch (c.m_Wait)
            {
                case WaitForSeconds _: return Time.time >= c.m_Until;
                case Coroutine n: return n.m_Done;
                case AsyncOperation a: return a.isDone;
                case CustomYieldInstruction y: return !y.keepWaiting;
                default: return true;
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (!c.m_Done && Ready(c, endOfFrame)) Step(c);
        }

        // ---- invoke
        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat) =>
            s_Invokes.Add(new InvokeEntry { Target = mb, Method = method, Time = Time.time + Math.Max(0, time), Repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method) => s_Invokes.RemoveAll(i => i.Target == mb && (method == null || i.Method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => s_Invokes.Any(i => i.Target == mb && (method == null || i.Method == method));
        static void RunInvokes()
        {
            foreach (var i in s_Invokes.ToArray())
            {
                if (i.Time > Time.time || !s_Invokes.Contains(i)) continue;
                if (i.Target.m_Destroyed) { s_Invokes.Remove(i); continue; }
                if (i.Repeat > 0) i.Time += i.Repeat; else s_Invokes.Remove(i);
                var m = FindMethod(i.Target.GetType(), i.Method, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.Target.GetType().Name + "." + i.Method + " couldn't be called."); continue; }
                try { m.Invoke(i.Target, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        // ---- frame
        static void ForEachBehaviour(string message, bool startedOnly)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (b.isActiveAndEnabled && (!startedOnly || b.m_Started)) Send(b, message);
        }
        static void RunStarts()
        {
            int guard = 0;
            while (s_StartsPending && guard++ < 100)
            {
                s_StartsPending = false;
                foreach (var b in s_Behaviours.ToArray())
                    if (b.isActiveAndEnabled && !b.m_Started) { b.m_Started = true; Send(b, "Start"); }
            }
        }
        /// <summary>
        /// No FixedUpdate, physics or rendering step runs here, unlike Unity's player loop.
        /// WaitForEndOfFrame coroutines resume right after LateUpdate. Messages go to behaviours in
        /// registration order, not in script execution order.
        /// </summary>
        public static void Frame()
        {
            Time.Advance(FrameTime);
            List<Action> posted;
            lock (s_Posted) { posted = new List<Action>(s_Posted); s_Posted.Clear(); }
            foreach (var a in posted)
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            RunStarts();
            ForEachBehaviour("Update", true);
            RunCoroutines(false);
            RunInvokes();
            RunStarts();
            ForEachBehaviour("LateUpdate", true);
            RunCoroutines(true);
            var due = s_DestroyQueue.Where(d => d.time <= Time.time).ToList();
            s_DestroyQueue.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
            Input.EndFrame();
        }

        static bool HasQueued() { lock (s_Posted) return s_Posted.Count > 0; }
        public static bool IsIdle(float horizon = 1f)
        {
            if (PendingWork > 0 || HasQueued()) return false;
            return !FrameWorkDue(horizon);
        }
        static bool FrameWorkDue(float horizon)
        {
            if (s_StartsPending || s_DestroyQueue.Any(d => d.time <= Time.time + horizon)) return true;
            float limit = Time.time + horizon;
            foreach (var c in s_Coroutines)
            {
                if (c.m_Done) continue;
                if (c.m_Wait is WaitForSeconds) { if (c.m_Until <= limit) return true; }
                else if (c.m_Wait is Coroutine n) { if (n.m_Done) return true; }
                else return true;
            }
            return s_Invokes.Any(i => i.Repeat <= 0 && i.Time <= limit);
        }
        public static int RunUntilIdle(float maxGameSeconds = 30f)
        {
            int frames = 0, settle = 0;
            float start = Time.time, end = start + maxGameSeconds;
            var wall = System.Diagnostics.Stopwatch.StartNew();
            do
            {
                // a worker that just ended may have handed its result to a main-thread queue of the app's own (TaskLoom): run a few more frames
                if (PendingWork > 0) settle = 3; else if (settle > 0) settle--;
                if (frames > 0 && PendingWork > 0 && !HasQueued() && (!FrameWorkDueNow() || Time.time - start > wall.Elapsed.TotalSeconds))
                {
                    if (wall.Elapsed.TotalSeconds > maxGameSeconds) break;
                    Thread.Sleep(1);
                    continue;
                }
                Frame();
                frames++;
            } while ((settle > 0 || !IsIdle()) && Time.time < end && !QuitRequested);
            return frames;
        }
        static bool FrameWorkDueNow()
        {
            if (s_StartsPending) return true;
            foreach (var c in s_Coroutines)
            {
                if (c.m_Done || (c.m_Wait is Coroutine n && !n.m_Done)) continue;
                if (c.m_Wait is WaitForSeconds) { if (c.m_Until <= Time.time + FrameTime) return true; }
                else if (c.m_Wait is AsyncOperation a) { if (a.isDone) return true; }
                else if (c.m_Wait is CustomYieldInstruction y) { if (!y.keepWaiting) return true; }
                else return true;
            }
            return s_Invokes.Any(i => i.Repeat <= 0 && i.Time <= Time.time + FrameTime) || s_DestroyQueue.Count > 0;
        }

        public static void Reset()
        {
            foreach (var r in s_Roots.ToArray())
                foreach (var g in r.Walk(true).ToList()) { foreach (var c in g.m_Components) c.m_Destroyed = true; g.m_Destroyed = true; }
            s_Roots.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear();
            lock (s_Posted) s_Posted.Clear();
            s_StartsPending = false; QuitRequested = false;
            Time.ResetTime();
            Input.ResetInput();
            Resources.ClearCache();
            AssetBundle.s_Loaded.Clear();
        }
    }
}
