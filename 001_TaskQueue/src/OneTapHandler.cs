/*
 * Reports quick single taps on this object through OnOneTap. Start adds an EventTrigger that
 * routes pointer down, pointer up and drag to OnDown, OnUp and OnDrag. OnDown stamps the press
 * time, and OnUp fires only for a fast, undragged, single-touch release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OneTapHandler : MonoBehaviour
{
    public delegate void TapEvent();

    /// <summary>
    /// In seconds; a release 0.2 or more after the press is not a tap.
    /// </summary>
    private const float TAP_MAX_DELAY = 0.2f;

    private float m_TouchTime;
    /// <summary>
    /// Set by a drag or a multi-finger press and cleared on every release, so it blocks only the
    /// current gesture.
    /// </summary>
    private bool m_Skip;
    public TapEvent OnOneTap;
    
    void Start () 
    {
        var trigger = gameObject.AddComponent<EventTrigger>();
        AddEventTriggerListener(trigger, EventTriggerType.PointerDown, data => OnDown(data));
        AddEventTriggerListener(trigger, EventTriggerType.PointerUp, data => OnUp(data));
        AddEventTriggerListener(trigger, EventTriggerType.Drag, data => OnDrag(data));
        
    }
    
    void Update () 
    {
    }
    
    public static void AddEventTriggerListener(EventTrigger trigger, EventTriggerType eventType, System.Action<BaseEventData> callback)
    {
        var entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        entry.callback.AddListener(callback.Invoke);
        trigger.triggers.Add(entry);
    }
    
    public void OnDown(BaseEventData eventData)
    {
        MixDebug.Log("OnDown");
        if (Input.touchCount > 1)
        {
            m_Skip = true;
            return;
        }
        m_TouchTime = Time.time;
    }
    
    public void OnUp(BaseEventData eventData)
    {
        if(Time.time - m_TouchTime < TAP_MAX_DELAY && !m_Skip && Input.touchCount <= 1)
        {
            OnOneTap();
        }
        m_Skip = false;
    }
    
    public void OnDrag(BaseEventData eventData)
    {
        m_Skip = true;
    }
}
