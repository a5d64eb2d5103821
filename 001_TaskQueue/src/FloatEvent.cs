/*
 * Turns a callback that takes one FloatParam into a UICoreEvent handler. The four constructors
 * differ only in which of from, to and type the caller supplies. Anything not supplied defaults to
 * an empty string or EventType.NONE, and every constructor installs the same single-parameter
 * delegate as mFunc.
 */
using System.Collections.Generic;
using System;

public class FloatEvent : UICoreEvent
{

    public FloatEvent(string name, Action<FloatParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        mFunc = (List<UICoreEventParam> pmlist) =>
        {
            // Nothing runs for an empty list or a null callback. Otherwise only the first element
            // is passed on, cast to FloatParam, and any later elements are ignored.
            if (pmlist.Count > 0 && func != null)
            {
                func((FloatParam)pmlist[0]);
            }
        };
    }

    /// <summary>
    /// Explicit type; from and to stay empty.
    /// </summary>
    public FloatEvent(string name, EventType type, Action<FloatParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = type;
        mFunc = (List<UICoreEventParam> pmlist) =>
        {
            if (pmlist.Count > 0 && func != null)
            {
                func((FloatParam)pmlist[0]);
            }
        };
    }

    /// <summary>
    /// Caller sets from and to; the type stays EventType.NONE.
    /// </summary>
    public FloatEvent(string name, string from, string to, Action<FloatParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = EventType.NONE;
        mFunc = (List<UICoreEventParam> pmlist) =>
        {
            if (pmlist.Count > 0 && func != null)
            {
                func((FloatParam)pmlist[0]);
            }
        };
    }

    public FloatEvent(string name, string from, string to, EventType type, Action<FloatParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = type;
        mFunc = (List<UICoreEventParam> pmlist) =>
        {
            if (pmlist.Count > 0 && func != null)
            {
                func((FloatParam)pmlist[0]);
            }
        };
    }
}
