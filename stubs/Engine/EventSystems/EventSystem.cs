// Stand-in for UnityEngine.EventSystems (uGUI): UIBehaviour, EventSystem (selection), event data and the handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
        public bool IsDestroyed() => this == null;
        internal bool IsTemplate => m_GameObject != null && m_GameObject.isAsset;
    }

    /// <summary>
    /// It only tracks registration and selection. It has no Update, so unlike Unity's EventSystem
    /// it ticks no input module.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        GameObject m_Selected;

        public static EventSystem current
        {
            get
            {
                // When no system is registered, this stub adds a new EventSystem object and
                // returns it if it registered, whereas Unity gives null.
                s_Systems.RemoveAll(s => s == null);
                if (s_Systems.Count == 0) new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
            set { s_Systems.Remove(value); s_Systems.Insert(0, value); }
        }

        public GameObject currentSelectedGameObject => m_Selected;
        public bool alreadySelecting { get; private set; }

        protected virtual void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        protected virtual void OnDisable() => s_Systems.Remove(this);

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, null);
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A call made while a selection is in progress returns silently here; Unity logs an
            // error for it.
            if (alreadySelecting || selected == m_Selected) return;
            alreadySelecting = true;
            var data = pointer ?? new BaseEventData(this);
            try
            {
                ExecuteEvents.Execute(m_Selected, data, ExecuteEvents.deselectHandler);
                m_Selected = selected;
                ExecuteEvents.Execute(m_Selected, data, ExecuteEvents.selectHandler);
            }
            finally { alreadySelecting = false; }
        }
    }

    public abstract class AbstractEventData
    {
        protected bool m_Used;
        public virtual void Reset() => m_Used = false;
        public virtual void Use() => m_Used = true;
        public virtual bool used => m_Used;
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set => m_EventSystem?.SetSelectedGameObject(value, this);
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject rawPointerPress { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
}
