// Stand-in for UnityEngine.UI ScrollRect and the auto-layout components (uGUI): scrolling content, stacking children, fitting size.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content, m_Viewport;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        /// <summary>
        /// Velocity is only stored here and never moves the content, whereas uGUI's ScrollRect
        /// applies inertia from it each frame.
        /// </summary>
        public Vector2 velocity { get; set; }
        public void StopMovement() => velocity = Vector2.zero;

        Rect ViewRect => (m_Viewport != null ? m_Viewport : (RectTransform)transform).rect;
        float Range(int axis) => m_Content == null ? 0f : Mathf.Max(0f, m_Content.rect.size[axis] - ViewRect.size[axis]);

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalized(0, value.x, false); SetNormalized(1, value.y, true); }
        }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(0, value, true); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(1, value, true); }

        // Content hangs from the top-left of the view: x grows negative and y positive as it scrolls.
        float GetNormalized(int axis)
        {
            float r = Range(axis);
            if (r <= 0f) return axis == 1 ? 1f : 0f;
            float p = m_Content.anchoredPosition[axis];
            return axis == 0 ? -p / r : 1f - p / r;
        }
        void SetNormalized(int axis, float value, bool notify)
        {
            if (m_Content == null) return;
            float r = Range(axis);
            var ap = m_Content.anchoredPosition;
            float p = axis == 0 ? -value * r : (1f - value) * r;
            if (Mathf.Approximately(ap[axis], p)) return;
            ap[axis] = p;
            m_Content.anchoredPosition = ap;
            if (notify) m_OnValueChanged.Invoke(normalizedPosition);
        }
        public virtual void OnBeginDrag(PointerEventData eventData) => StopMovement();
        public virtual void OnDrag(PointerEventData eventData) => ScrollBy(eventData.delta);
        public virtual void OnEndDrag(PointerEventData eventData) { }
        void ScrollBy(Vector2 delta)
        {
            if (m_Content == null) return;
            var ap = m_Content.anchoredPosition;
            // Dragging is clamped to the content range here; uGUI's default elastic movement lets
            // content overshoot and spring back.
            if (m_Horizontal) ap.x = Mathf.Clamp(ap.x + delta.x, -Range(0), 0f);
            if (m_Vertical) ap.y = Mathf.Clamp(ap.y + delta.y, 0f, Range(1));
            if ((ap - m_Content.anchoredPosition).sqrMagnitude < 1e-6f) return;
            m_Content.anchoredPosition = ap;
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;
        public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public float flexibleWidth { get => m_FlexibleWidth; set => m_FlexibleWidth = value; }
        public float flexibleHeight { get => m_FlexibleHeight; set => m_FlexibleHeight = value; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        protected RectTransform rectTransform => transform as RectTransform;

        protected RectTransform[] Children() => transform.Cast<Transform>().OfType<RectTransform>()
            .Where(c => c.gameObject.activeInHierarchy && !(c.GetComponent<LayoutElement>() is LayoutElement e && e.isActiveAndEnabled && e.ignoreLayout)).ToArray();

        internal static float Preferred(RectTransform c, int axis)
        {
            var e = c.GetComponent<LayoutElement>();
            float p = e != null && e.isActiveAndEnabled ? (axis == 0 ? e.preferredWidth : e.preferredHeight) : -1f;
            // An unset preferred size falls back to the minimum, then a child group's size, then
            // the current rect; uGUI takes the larger of min and preferred from all layout
            // elements, Text and Image included.
            if (p < 0 && e != null && e.isActiveAndEnabled) p = axis == 0 ? e.minWidth : e.minHeight;
            if (p < 0 && c.GetComponent<LayoutGroup>() is LayoutGroup g && g.isActiveAndEnabled) p = g.PreferredSize(axis);
            return p >= 0 ? p : c.rect.size[axis];
        }
        public abstract float PreferredSize(int axis);
        public abstract void SetLayout();
        /// <summary>
        /// Layout is recomputed every LateUpdate here, rather than only when marked dirty as in
        /// uGUI.
        /// </summary>
        protected virtual void LateUpdate() => SetLayout();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;
        [SerializeField] bool m_ChildForceExpandWidth = true, m_ChildForceExpandHeight = true, m_ChildControlWidth = true, m_ChildControlHeight = true;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }
        protected abstract int Axis { get; }

        public override float PreferredSize(int axis)
        {
            var cs = Children();
            if (axis == Axis)
                return (axis == 0 ? m_Padding.left + m_Padding.right : m_Padding.top + m_Padding.bottom)
                    + cs.Sum(c => Preferred(c, axis)) + m_Spacing * Math.Max(0, cs.Length - 1);
            return (axis == 0 ? m_Padding.left + m_Padding.right : m_Padding.top + m_Padding.bottom)
                + (cs.Length == 0 ? 0f : cs.Max(c => Preferred(c, axis)));
        }

        public override void SetLayout()
        {
            var rt = rectTransform;
            if (rt == null) return;
            int a = Axis, o = 1 - a;
            float pos = a == 0 ? m_Padding.left : m_Padding.top;
            float cross = rt.rect.size[o] - (o == 0 ? m_Padding.left + m_Padding.right : m_Padding.top + m_Padding.bottom);
            bool controlCross = o == 0 ? m_ChildControlWidth : m_ChildControlHeight;
            bool expandCross = o == 0 ? m_ChildForceExpandWidth : m_ChildForceExpandHeight;
            foreach (var c in Children())
            {
                // Along the stacking axis each child gets its preferred size whatever the control
                // and expand flags say; uGUI also honours those flags and flexible sizes.
                float size = Preferred(c, a);
                float csize = controlCross && expandCross ? cross : Preferred(c, o);
                c.SetInsetAndSizeFromParentEdge(a == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
                c.SetInsetAndSizeFromParentEdge(o == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, o == 0 ? m_Padding.left : m_Padding.top, csize);
                pos += size + m_Spacing;
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int Axis => 1; }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override int Axis => 0; }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] FitMode m_HorizontalFit, m_VerticalFit;
        public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }

        public void SetLayout()
        {
            if (!(transform is RectTransform rt)) return;
            var g = GetComponent<LayoutGroup>();
            // MinSize is handled like PreferredSize here; uGUI sizes to the minimum for it.
            if (m_HorizontalFit != FitMode.Unconstrained)
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, g != null ? g.PreferredSize(0) : LayoutGroup.Preferred(rt, 0));
            if (m_VerticalFit != FitMode.Unconstrained)
                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, g != null ? g.PreferredSize(1) : LayoutGroup.Preferred(rt, 1));
        }
        protected virtual void LateUpdate() => SetLayout();
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (var f in layoutRoot.GetComponentsInChildren<ContentSizeFitter>().Reverse()) f.SetLayout();
            foreach (var g in layoutRoot.GetComponentsInChildren<LayoutGroup>()) g.SetLayout();
        }
        /// <summary>
        /// Does nothing here, unlike uGUI, which queues the layout for rebuild.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
