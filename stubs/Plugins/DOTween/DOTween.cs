// Stand-in for DOTween (DG.Tweening): tweens, sequences and the update loop that advances them with Time.deltaTime.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Plugins { }

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public abstract class ABSSequentiable
    {
        internal float sequencedPosition;
    }

    public abstract class Tween : ABSSequentiable
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal bool autoKill = true, isPlaying = true, active = true, started, isComplete;
        internal float position;
        internal TweenCallback onComplete;
        internal Sequence parent;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * Math.Max(1, loops);

        internal virtual void Startup() { }
        internal abstract void Apply(float p);

        // Renders the tween at `pos` seconds from its start (all loops); true once its end is reached.
        internal bool Goto(float pos)
        {
            if (!started) { started = true; Startup(); }
            float full = FullDuration;
            if (pos > full) pos = full;
            position = pos;
            int loop; float local;
            if (duration <= 0f) { loop = loops < 0 ? 0 : Math.Max(1, loops) - 1; local = 1f; }
            else
            {
                loop = (int)(pos / duration);
                local = (pos - loop * duration) / duration;
                if (loops >= 0 && loop >= Math.Max(1, loops)) { loop = Math.Max(1, loops) - 1; local = 1f; }
            }
            bool back = loopType == LoopType.Yoyo && (loop & 1) == 1;
            float p = back ? 1f - local : local;
            Apply(Ease(p));
            return loops >= 0 && (duration <= 0f || pos >= full);
        }

        internal virtual float Ease(float p) => -p * (p - 2f); // DOTween's default ease, OutQuad

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        internal virtual bool Targets(object t) => target != null && ReferenceEquals(target, t);

        // Jumps to the end, fires OnComplete, kills when auto-kill is on (no effect on infinite loops).
        internal bool Complete()
        {
            if (!active || loops < 0) return false;
            if (!isComplete)
            {
                Goto(FullDuration);
                Finish();
            }
            return true;
        }

        internal void Finish()
        {
            isComplete = true;
            isPlaying = false;
            try { onComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            if (autoKill) Kill();
            TweenManager.RefreshWork();
        }

        internal void Kill()
        {
            active = false;
            isPlaying = false;
            TweenManager.Remove(this);
        }
    }

    public abstract class Tweener : Tween { }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        readonly Func<T, T, float, T> lerp;
        readonly T end;
        T start;

        internal TweenerCore(object target, Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T end, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.lerp = lerp; this.end = end; this.duration = duration;
            TweenManager.Add(this);
        }

        internal override void Startup() { if (!TargetGone) start = get(); }

        internal override void Apply(float p)
        {
            if (TargetGone) return;
            set(p >= 1f ? end : lerp(start, end, p));
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> items = new List<Tween>();
        readonly HashSet<Tween> done = new HashSet<Tween>();

        internal Sequence() { TweenManager.Add(this); }

        internal override float Ease(float p) => p;

        internal Sequence Add(float at, Tween t)
        {
            if (t == null || !t.active) return this;
            TweenManager.Remove(t);
            t.parent = this;
            t.sequencedPosition = at;
            items.Add(t);
            duration = Math.Max(duration, at + (t.loops < 0 ? 0f : t.FullDuration));
            TweenManager.RefreshWork();
            return this;
        }

        internal override void Apply(float p)
        {
            float pos = p * duration;
            foreach (var t in items)
            {
                if (pos < t.sequencedPosition) continue;
                bool end = t.Goto(pos - t.sequencedPosition);
                if (end && done.Add(t))
                {
                    t.isComplete = true;
                    try { t.onComplete?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        internal override bool Targets(object target)
        {
            foreach (var t in items) if (t.Targets(target)) return true;
            return false;
        }
    }

    // The hidden behaviour that drives every tween, on a GameObject the first tween creates.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        internal bool waiting;

        void Update() => TweenManager.Step(Time.deltaTime);
        void OnDestroy() => TweenManager.Clear(this);

        // A coroutine step is pending work for the player while a tween with an end is playing.
        internal IEnumerator WaitForTweens()
        {
            waiting = true;
            while (TweenManager.Busy) yield return null;
            waiting = false;
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        internal static IEnumerable<Tween> Active => tweens.ToArray();

        internal static void Add(Tween t)
        {
            if (driver == null)
            {
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                driver = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
            RefreshWork();
        }

        internal static void Remove(Tween t) { tweens.Remove(t); RefreshWork(); }

        internal static void Step(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.isPlaying || t.parent != null) continue;
                if (t.TargetGone) { t.Kill(); continue; }
                float pos = t.position + dt;
                bool end;
                try { end = t.Goto(pos); }
                catch (Exception e) { Debug.LogException(e); t.Kill(); continue; }
                if (end) t.Finish();
            }
            RefreshWork();
        }

        internal static void Clear(DOTweenComponent c)
        {
            if (c != driver) return;
            tweens.Clear();
            driver = null;
            RefreshWork();
        }

        internal static bool Busy
        {
            get
            {
                foreach (var t in tweens) if (t.active && t.isPlaying && t.loops >= 0 && !t.isComplete) return true;
                return false;
            }
        }

        // Playing tweens with an end keep the player waiting until they land.
        internal static void RefreshWork()
        {
            if (driver != null && !driver.waiting && driver.isActiveAndEnabled && Busy) driver.StartCoroutine(driver.WaitForTweens());
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => new Sequence();

        /// <summary>
        /// The withCallbacks flag is ignored in this stub. OnComplete always fires for each tween
        /// this completes, and Goto also fires the callbacks of tweens nested in a completed
        /// sequence. In DOTween the flag decides whether a sequence's internal callbacks fire.
        /// </summary>
        public static int CompleteAll(bool withCallbacks = false)
        {
            int n = 0;
            foreach (var t in TweenManager.Active) if (t.parent == null && t.Complete()) n++;
            return n;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (var t in TweenManager.Active)
                if (t.active && !(t.isComplete && t.autoKill) && (!alsoCheckIfIsPlaying || t.isPlaying) && t.Targets(targetOrId)) return true;
            return false;
        }

        internal static Tweener To<T>(object target, Func<T> get, Action<T> set, Func<T, T, float, T> lerp, T end, float duration)
            => new TweenerCore<T>(target, get, set, lerp, end, duration);

        internal static float Lerp(float a, float b, float p) => a + (b - a) * p;
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p) => new Vector3(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p), Lerp(a.z, b.z, p));
        internal static Vector3 Snap(Vector3 v) => new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
    }

    public static class TweenSettingsExtensions
    {
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null) return t;
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            // In this stub, changing loops on a tween already inside a sequence still changes its
            // loops and can lengthen the parent sequence. DOTween locks a tween's creation
            // settings once it has started or has been nested, so SetLoops has no effect there.
            if (t.parent != null) { var s = t.parent; s.duration = Math.Max(s.duration, t.sequencedPosition + (t.loops < 0 ? 0f : t.FullDuration)); }
            TweenManager.RefreshWork();
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) => s.Add(s.duration, t);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Add(atPosition, t);
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.isComplete) { t.isPlaying = true; TweenManager.RefreshWork(); }
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active) { t.isPlaying = false; TweenManager.RefreshWork(); }
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Func<Vector3, Vector3, float, Vector3> V3(bool snap) =>
            snap ? (a, b, p) => DOTween.Snap(DOTween.Lerp(a, b, p)) : DOTween.Lerp;
        static Func<float, float, float, float> F(bool snap) =>
            snap ? (a, b, p) => (float)Math.Round(DOTween.Lerp(a, b, p)) : DOTween.Lerp;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.To(target, () => target.position, v => target.position = v, V3(snapping), endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.To(target, () => target.localPosition, v => target.localPosition = v, V3(snapping), endValue, duration);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.To(target, () => target.localPosition.x, v => { var p = target.localPosition; p.x = v; target.localPosition = p; }, F(snapping), endValue, duration);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => DOTween.To(target, () => target.localPosition.y, v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, F(snapping), endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => DOTween.To(target, () => target.localScale, v => target.localScale = v, V3(false), endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => DOTween.To(target, () => target.localScale.x, v => { var s = target.localScale; s.x = v; target.localScale = s; }, F(false), endValue, duration);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => DOTween.To(target, () => target.rotation, v => target.rotation = v, Slerp, endValue, duration);

        static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            float s = 1f;
            if (dot < 0) { dot = -dot; s = -1f; }
            double wa, wb;
            if (dot > 0.9995) { wa = 1 - t; wb = t; }
            else
            {
                double th = Math.Acos(dot), sin = Math.Sin(th);
                wa = Math.Sin((1 - t) * th) / sin; wb = Math.Sin(t * th) / sin;
            }
            wb *= s;
            double x = wa * a.x + wb * b.x, y = wa * a.y + wb * b.y, z = wa * a.z + wb * b.z, w = wa * a.w + wb * b.w;
            double n = Math.Sqrt(x * x + y * y + z * z + w * w);
            if (n < 1e-9) return b;
            return new Quaternion((float)(x / n), (float)(y / n), (float)(z / n), (float)(w / n));
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.To(target, () => target.anchoredPosition3D, v => target.anchoredPosition3D = v,
                snapping ? (a, b, p) => DOTween.Snap(DOTween.Lerp(a, b, p)) : (Func<Vector3, Vector3, float, Vector3>)DOTween.Lerp, endValue, duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => DOTween.To(target, () => target.anchoredPosition.y, v => { var p = target.anchoredPosition; p.y = v; target.anchoredPosition = p; },
                snapping ? (a, b, p) => (float)Math.Round(DOTween.Lerp(a, b, p)) : (Func<float, float, float, float>)DOTween.Lerp, endValue, duration);
    }
}
