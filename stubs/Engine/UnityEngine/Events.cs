// Stand-in for UnityEngine.Events (Unity engine): UnityEvent with serialized (view-wired) persistent calls and runtime listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine.Host;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal string m_Argument;
        [SerializeField] internal Object m_ObjectArgument;
        public PersistentCall() { }
        public PersistentCall(Object target, string methodName, string argument = null, Object objectArgument = null)
        { m_Target = target; m_MethodName = methodName; m_Argument = argument; m_ObjectArgument = objectArgument; }
        public Object target => m_Target;
        public string methodName => m_MethodName;
        public string argument => m_Argument;

        internal void Invoke(object[] dyn)
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return;
            var ms = m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == m_MethodName).ToList();
            MethodInfo mi = null; object[] args = null;
            // This stub stores no listener mode or call state. A call that carries a string or
            // object argument binds to the first one-parameter method with that name. Otherwise
            // the event's own arguments are tried first, then a parameterless method or one whose
            // parameters all have defaults. Unity instead records a mode and typed arguments with
            // each call and can switch a call off.
            if (m_Argument != null || (object)m_ObjectArgument != null)
            {
                mi = ms.FirstOrDefault(m => m.GetParameters().Length == 1);
                if (mi != null)
                {
                    var pt = mi.GetParameters()[0].ParameterType;
                    args = new[] { (object)m_ObjectArgument != null ? m_ObjectArgument : ConvertArgument(m_Argument, pt) };
                }
            }
            else
            {
                mi = ms.FirstOrDefault(m => { var ps = m.GetParameters(); return ps.Length == dyn.Length && ps.Select((p, i) => dyn[i] == null || p.ParameterType.IsInstanceOfType(dyn[i])).All(b => b); });
                if (mi != null) args = dyn;
                else
                {
                    mi = ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? ms.FirstOrDefault(m => m.GetParameters().All(p => p.HasDefaultValue));
                    args = mi?.GetParameters().Select(p => p.DefaultValue).ToArray();
                }
            }
            if (mi == null) { Debug.LogError("UnityEvent: no method " + m_Target.GetType().Name + "." + m_MethodName + " for this call"); return; }
            try { mi.Invoke(m_Target, args); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }
        internal static object ConvertArgument(string s, Type t)
        {
            if (t == typeof(string)) return s;
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsEnum) return int.TryParse(s, out var n) ? Enum.ToObject(t, n) : Enum.Parse(t, s, true);
            if (t.IsPrimitive) return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> m_Listeners = new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public string GetPersistentMethodName(int index) => m_PersistentCalls[index].m_MethodName;
        public Object GetPersistentTarget(int index) => m_PersistentCalls[index].m_Target;
        internal void AddPersistentCall(PersistentCall call) => m_PersistentCalls.Add(call);
        public void RemoveAllListeners() => m_Listeners.Clear();
        protected void AddDelegate(Delegate d) { if (d != null) m_Listeners.Add(d); }
        /// <summary>
        /// Only the last matching delegate is removed. Unity's RemoveListener removes every runtime
        /// listener that matches the given target and method.
        /// </summary>
        protected void RemoveDelegate(Delegate d) { int i = m_Listeners.FindLastIndex(x => Equals(x, d)); if (i >= 0) m_Listeners.RemoveAt(i); }

        protected void InvokeAll(params object[] args)
        {
            foreach (var p in m_PersistentCalls.ToArray())
                try { p.Invoke(args); } catch (Exception e) { Debug.LogException(e); }
            foreach (var d in m_Listeners.ToArray())
                try { d.DynamicInvoke(args.Length == 0 ? null : args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke() => InvokeAll();
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0) => InvokeAll(arg0);
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(arg0, arg1);
    }
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(arg0, arg1, arg2);
    }
}
