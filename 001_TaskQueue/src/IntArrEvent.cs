/*
 * Turns a caller's callback that takes one IntArrParam into a UICoreEvent handler. Each
 * constructor stores the event name, the from and to strings and the event type. It then sets
 * mFunc to a delegate that reads the first value of every incoming parameter as Int32, keeps them
 * in list order, and passes them to the callback in one call.
 */
using System.Collections.Generic;
using System;

public class IntArrEvent : UICoreEvent
{

    /// <summary>
    /// Shortest form: from and to default to empty strings and the type defaults to EventType.NONE.
    /// </summary>
    public IntArrEvent(string name, Action<IntArrParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        mFunc = delegate (List<UICoreEventParam> param)
        {
            // An empty parameter list skips the callback entirely; it is never called with an
            // empty array.
            if (param.Count <= 0)
            {
                return;
            }
            List<Int32> arr = new List<Int32>();
            foreach (UICoreEventParam pm in param)
            {
                // Only index 0 of each parameter is read. Parameters holding 4, 7 and 9 become the
                // list [4, 7, 9].
                arr.Add((Int32)pm.getParam(0));
            }
            func(new IntArrParam(arr));
        };
    }

    /// <summary>
    /// Explicit type; from and to stay empty.
    /// </summary>
    public IntArrEvent(string name, EventType type, Action<IntArrParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = type;
        mFunc = delegate (List<UICoreEventParam> param)
        {
            if (param.Count <= 0)
            {
                return;
            }
            List<Int32> arr = new List<Int32>();
            foreach (UICoreEventParam pm in param)
            {
                arr.Add((Int32)pm.getParam(0));
            }
            func(new IntArrParam(arr));
        };
    }

    /// <summary>
    /// Caller sets from and to; the type stays EventType.NONE.
    /// </summary>
    public IntArrEvent(string name, string from, string to, Action<IntArrParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = EventType.NONE;
        mFunc = delegate (List<UICoreEventParam> param)
        {
            if (param.Count <= 0)
            {
                return;
            }
            List<Int32> arr = new List<Int32>();
            foreach (UICoreEventParam pm in param)
            {
                arr.Add((Int32)pm.getParam(0));
            }
            func(new IntArrParam(arr));
        };
    }

    /// <summary>
    /// All four fields come from the caller; the delegate matches the other constructors.
    /// </summary>
    public IntArrEvent(string name, string from, string to, EventType type, Action<IntArrParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = type;
        mFunc = delegate (List<UICoreEventParam> param)
        {
            if (param.Count <= 0)
            {
                return;
            }
            List<Int32> arr = new List<Int32>();
            foreach (UICoreEventParam pm in param)
            {
                arr.Add((Int32)pm.getParam(0));
            }
            func(new IntArrParam(arr));
        };
    }
}
