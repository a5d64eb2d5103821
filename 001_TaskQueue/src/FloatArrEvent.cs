/*
 * Turns a caller's callback that takes one FloatArrParam into a UICoreEvent handler. Each
 * constructor stores the event name, the from and to strings and the event type. It then sets
 * mFunc to a delegate that reads the first value of every incoming parameter, keeps them in list
 * order, and passes the whole list to the callback in a single call.
 */
using System.Collections.Generic;
using System;

public class FloatArrEvent : UICoreEvent
{

    /// <summary>
    /// Shortest form: from and to default to empty strings and the type defaults to EventType.NONE.
    /// </summary>
    public FloatArrEvent(string name, Action<FloatArrParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        mFunc = delegate (List<UICoreEventParam> param)
        {
            // An empty parameter list means the callback is not called at all; it is never called
            // with an empty array.
            if (param.Count <= 0)
            {
                return;
            }
            List<float> arr = new List<float>();
            foreach(UICoreEventParam pm in param)
            {
                // Only index 0 of each parameter is read and cast to float. Three incoming
                // parameters holding 1.5, 2 and 0.25 become the list [1.5, 2, 0.25].
                arr.Add((float)pm.getParam(0));
            }
            func(new FloatArrParam(arr));
        };
    }

        /// <summary>
        /// Same adapter as above with an explicit event type; from and to stay empty.
        /// </summary>
        public FloatArrEvent(string name, EventType type, Action<FloatArrParam> func)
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
            List<float> arr = new List<float>();
            foreach(UICoreEventParam pm in param)
            {
                arr.Add((float)pm.getParam(0));
            }
            func(new FloatArrParam(arr));
        };
    }

        /// <summary>
        /// Caller sets from and to; the type stays EventType.NONE.
        /// </summary>
        public FloatArrEvent(string name, string from, string to, Action<FloatArrParam> func)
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
            List<float> arr = new List<float>();
            foreach(UICoreEventParam pm in param)
            {
                arr.Add((float)pm.getParam(0));
            }
            func(new FloatArrParam(arr));
        };
    }

        /// <summary>
        /// All four fields come from the caller; the delegate matches the other constructors.
        /// </summary>
        public FloatArrEvent(string name, string from, string to, EventType type, Action<FloatArrParam> func)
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
            List<float> arr = new List<float>();
            foreach(UICoreEventParam pm in param)
            {
                arr.Add((float)pm.getParam(0));
            }
            func(new FloatArrParam(arr));
        };
    }
}
