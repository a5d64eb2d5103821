/*
 * Describes a named page event, with optional source, target and type, whose handler takes a list
 * of parameters; BasePage.TriggerEvent calls mFunc. Constructors taking a parameterless Action
 * wrap it so the list is ignored and a null action becomes a no-op. UICoreEventParam is the
 * abstract parameter, carrying meta_type and meta, with values returned by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class UICoreEvent
{
    public string mEventName;
    public EventType mEventType;
    public string mEventFrom;
    public string mEventTo;
    public Action<List<UICoreEventParam>> mFunc;

    /// <summary>
    /// Leaves mFunc null; TriggerEvent skips such an entry until a handler is assigned.
    /// </summary>
    public UICoreEvent()
    {

    }
    public UICoreEvent(string name, Action func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        // The wrapper is never null even when func is, so TriggerEvent's mFunc check always passes
        // for events built this way.
        mFunc = (List<UICoreEventParam> list) =>
        {
            if (func != null) func();
        };
    }
    public UICoreEvent(string name, string from, string to, Action func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = EventType.NONE;
        mFunc = (List<UICoreEventParam> list) =>
        {
            if (func != null) func();
        };
    }

    public UICoreEvent(string name, EventType type, Action func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = type;
        mFunc = (List<UICoreEventParam> list) =>
        {
            if (func != null) func();
        };
    }
    public UICoreEvent(string name, string from, string to, EventType type, Action func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = type;
        mFunc = (List<UICoreEventParam> list) =>
        {
            if (func != null) func();
        };
    }
}
public abstract class UICoreEventParam
{
    public int meta_type;
    public string meta;
    // 返回参数
    public abstract object getParam(int idx);
}
