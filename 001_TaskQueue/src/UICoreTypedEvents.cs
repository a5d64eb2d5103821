/*
 * Lets listeners be fired with a generic list of UICoreEventParam. Each event class sets the
 * inherited name, from, to and type fields in its constructor. It then stores in mFunc a closure
 * that unpacks the list into one typed holder and calls the listener. The param classes are those
 * holders; each overrides getParam(idx) so the closures can read a value without knowing the
 * concrete type, and most out-of-range indexes return a fallback instead of throwing. Whatever
 * invokes mFunc must put the expected holder types in the expected places, because the closures
 * cast without checking and a mismatch throws InvalidCastException.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// Collects the first value of every parameter in the fired list as a string (all the strings of a
/// StringArrParam), keeping list order, and passes them together as one StringArrParam; for
/// example StringParam("a") then StringParam("b") arrive as a list holding "a" then "b".
/// </summary>
public class StringArrEvent : UICoreEvent
{
    /// <summary>
    /// Constructors that omit from, to or type leave from and to empty and the type at
    /// EventType.NONE; all four overloads build the same closure.
    /// </summary>
    public StringArrEvent (string name, Action<StringArrParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        // The closure captures func, so the listener is fixed at construction and runs each time
        // mFunc is invoked with a parameter list.
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            // An empty list fires nothing, so the listener never receives an empty StringArrParam
            // from this event.
            if (param.Count <= 0) {
                return;
            }

            List<string> strings = new List<string>();
            foreach (UICoreEventParam uiparam in param) {
                // The cast throws InvalidCastException if a param yields a non-string, such as the
                // boxed int from IntParam; a null string is added as null.
                if (uiparam is StringArrParam arr) strings.AddRange (arr.stringArrParam); else strings.Add ((string)uiparam.getParam (0));
            }

            StringArrParam stringArrParam = new StringArrParam (strings);
            func (stringArrParam);
            return;
        });
    }

    public StringArrEvent (string name, EventType type, Action<StringArrParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            if (param.Count <= 0) {
                return;
            }

            List<string> strings = new List<string>();
            foreach (UICoreEventParam uiparam in param) {
                if (uiparam is StringArrParam arr) strings.AddRange (arr.stringArrParam); else strings.Add ((string)uiparam.getParam (0));
            }

            StringArrParam stringArrParam = new StringArrParam (strings);
            func (stringArrParam);
            return;
        });
    }

    public StringArrEvent (string name, string from, string to, Action<StringArrParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            if (param.Count <= 0) {
                return;
            }

            List<string> strings = new List<string>();
            foreach (UICoreEventParam uiparam in param) {
                if (uiparam is StringArrParam arr) strings.AddRange (arr.stringArrParam); else strings.Add ((string)uiparam.getParam (0));
            }

            StringArrParam stringArrParam = new StringArrParam (strings);
            func (stringArrParam);
            return;
        });
    }

    public StringArrEvent (string name, string from, string to, EventType type,  Action<StringArrParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            if (param.Count <= 0) {
                return;
            }
            List<string> strings = new List<string>();
            foreach (UICoreEventParam uiparam in param) {
                if (uiparam is StringArrParam arr) strings.AddRange (arr.stringArrParam); else strings.Add ((string)uiparam.getParam (0));
            }

            StringArrParam stringArrParam = new StringArrParam (strings);
            func (stringArrParam);
            return;
        });
    }
}

/// <summary>
/// Splits the first value of each fired parameter into two lists by whether it parses as an int,
/// keeping order within each list; for example "3", "go", "-7" give strings ["go"] and ints [3,
/// -7].
/// </summary>
public class StringIntArrEvent : UICoreEvent
{
    public StringIntArrEvent (string name, Action<StringIntArrParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            // Empty input skips the listener, as in StringArrEvent.
            if (param.Count <= 0) {
                return;
            }
            List<string> strings = new List<string>();
            List<int> intArr = new List<int>();
            foreach (UICoreEventParam uiparam in param) {
                string s = (string)uiparam.getParam (0);

                int i;
                // int.TryParse accepts a leading sign and surrounding whitespace, so " 5" lands in
                // the int list; values beyond int range such as "3000000000", and null, fail to
                // parse and stay in the string list.
                if (int.TryParse (s, out i)) {
                    intArr.Add (i);
                } else {
                    strings.Add (s);
                }
            }

            StringIntArrParam stringIntArrParam = new StringIntArrParam (strings, intArr);
            func (stringIntArrParam);
            return;
        });
    }

    public StringIntArrEvent (string name, EventType type, Action<StringIntArrParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            if (param.Count <= 0) {
                return;
            }
            List<string> strings = new List<string>();
            List<int> intArr = new List<int>();
            foreach (UICoreEventParam uiparam in param) {
                string s = (string)uiparam.getParam (0);

                int i;
                if (int.TryParse (s, out i)) {
                    intArr.Add (i);
                } else {
                    strings.Add (s);
                }
            }

            StringIntArrParam stringIntArrParam = new StringIntArrParam (strings, intArr);
            func (stringIntArrParam);
            return;
        });
    }

    public StringIntArrEvent (string name, string from, string to, Action<StringIntArrParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            if (param.Count <= 0) {
                return;
            }
            List<string> strings = new List<string>();
            List<int> intArr = new List<int>();
            foreach (UICoreEventParam uiparam in param) {
                string s = (string)uiparam.getParam (0);

                int i;
                if (int.TryParse (s, out i)) {
                    intArr.Add (i);
                } else {
                    strings.Add (s);
                }
            }

            StringIntArrParam stringIntArrParam = new StringIntArrParam (strings, intArr);
            func (stringIntArrParam);
            return;
        });
    }

    public StringIntArrEvent (string name, string from, string to, EventType type,  Action<StringIntArrParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            if (param.Count <= 0) {
                return;
            }
            List<string> strings = new List<string>();
            List<int> intArr = new List<int>();
            foreach (UICoreEventParam uiparam in param) {
                string s = (string)uiparam.getParam (0);

                int i;
                if (int.TryParse (s, out i)) {
                    intArr.Add (i);
                } else {
                    strings.Add (s);
                }
            }

            StringIntArrParam stringIntArrParam = new StringIntArrParam (strings, intArr);
            func (stringIntArrParam);
            return;
        });
    }
}

/// <summary>
/// Passes only the first parameter to the listener, cast to GameObjectParam; further entries are
/// ignored, and the cast throws InvalidCastException if the first entry is another holder type.
/// </summary>
public class GameObjectEvent : UICoreEvent {
    public GameObjectEvent (string name, Action<GameObjectParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            // The listener is skipped when the list is empty or when no callback was given, so a
            // null func is allowed for this event.
            if (pmlist.Count > 0 && func != null) {
                func ((GameObjectParam)(pmlist [0]));
            }

            return;
        });
    }

    public GameObjectEvent (string name, EventType type, Action<GameObjectParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((GameObjectParam)(pmlist [0]));
            }

            return;
        });
    }

    public GameObjectEvent (string name, string from, string to, Action<GameObjectParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((GameObjectParam)(pmlist [0]));
            }

            return;
        });
    }

    public GameObjectEvent (string name, string from, string to, EventType type,  Action<GameObjectParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((GameObjectParam)(pmlist [0]));
            }

            return;
        });
    }   
}


/// <summary>
/// Hands the first parameter over uncast, so any holder type is accepted and the listener reads it
/// through getParam or its own cast.
/// </summary>
public class ObjectEvent : UICoreEvent {
    public ObjectEvent (string name, Action<UICoreEventParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func (pmlist [0]);
            }

            return;
        });
    }

    public ObjectEvent (string name, EventType type, Action<UICoreEventParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func (pmlist [0]);
            }

            return;
        });
    }

    public ObjectEvent (string name, string from, string to, Action<UICoreEventParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func (pmlist [0]);
            }

            return;
        });
    }

    public ObjectEvent (string name, string from, string to, EventType type,  Action<UICoreEventParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func (pmlist [0]);
            }

            return;
        });
    }   
}

/// <summary>
/// Same first-parameter rule as GameObjectEvent, with the entry cast to TransformParam.
/// </summary>
public class TransformEvent : UICoreEvent {
    public TransformEvent (string name, Action<TransformParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((TransformParam)(pmlist [0]));
            }

            return;
        });
    }

    public TransformEvent (string name, EventType type, Action<TransformParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((TransformParam)(pmlist [0]));
            }

            return;
        });
    }

    public TransformEvent (string name, string from, string to, Action<TransformParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((TransformParam)(pmlist [0]));
            }

            return;
        });
    }

    public TransformEvent (string name, string from, string to, EventType type,  Action<TransformParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((TransformParam)(pmlist [0]));
            }

            return;
        });
    }
}

/// <summary>
/// Builds one StringIntParam from the first two parameters, taking each one's getParam(0); for
/// example StringParam("hp") then IntParam(5) give ("hp", 5), and any later entries are ignored.
/// </summary>
public class StringIntEvent : UICoreEvent {
    public StringIntEvent (string name, Action<StringIntParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            // Fewer than two entries skip the listener entirely, so a lone string is dropped
            // rather than paired with a default number.
            if (param.Count < 2) {
                return;
            }
            // The (int) cast unboxes, so the second value must be a boxed int exactly: a
            // FloatParam's float or a StringParam's string throws InvalidCastException.
            StringIntParam stringIntParam = new StringIntParam ((string)(param [0].getParam (0)), (int)(param [1].getParam (0)));
            func (stringIntParam);
            return;
        });
    }

    public StringIntEvent (string name, EventType type, Action<StringIntParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            if (param.Count < 2) {
                return;
            }
            StringIntParam stringIntParam = new StringIntParam ((string)(param [0].getParam (0)), (int)(param [1].getParam (0)));
            func (stringIntParam);
            return;
        });
    }

    public StringIntEvent (string name, string from, string to, Action<StringIntParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            if (param.Count < 2) {
                return;
            }
            StringIntParam stringIntParam = new StringIntParam ((string)(param [0].getParam (0)), (int)(param [1].getParam (0)));
            func (stringIntParam);
            return;
        });
    }

    public StringIntEvent (string name, string from, string to, EventType type,  Action<StringIntParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((param) => {
            if (param.Count < 2) {
                return;
            }
            StringIntParam stringIntParam = new StringIntParam ((string)(param [0].getParam (0)), (int)(param [1].getParam (0)));
            func (stringIntParam);
            return;
        });
    }
}

/// <summary>
/// Same first-parameter rule as GameObjectEvent, cast to IntParam; an IntArrParam or StringIntParam
/// in first place throws.
/// </summary>
public class IntEvent : UICoreEvent {
    public IntEvent (string name, Action<IntParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((IntParam)(pmlist [0]));
            }

            return;
        });
    }

    public IntEvent (string name, EventType type, Action<IntParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((IntParam)(pmlist [0]));
            }

            return;
        });
    }

    public IntEvent (string name, string from, string to, Action<IntParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((IntParam)(pmlist [0]));
            }

            return;
        });
    }

    public IntEvent (string name, string from, string to, EventType type,  Action<IntParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((IntParam)(pmlist [0]));
            }

            return;
        });
    }
}

/// <summary>
/// Same first-parameter rule as GameObjectEvent, cast to StringParam.
/// </summary>
public class StringEvent : UICoreEvent {
    public StringEvent (string name, Action<StringParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((StringParam)(pmlist [0]));
            }

            return;
        });
    }

    public StringEvent (string name, EventType type, Action<StringParam> func)
    {
        mEventName = name;
        mEventFrom = "";
        mEventTo = "";
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((StringParam)(pmlist [0]));
            }

            return;
        });
    }

    public StringEvent (string name, string from, string to, Action<StringParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = EventType.NONE;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((StringParam)(pmlist [0]));
            }

            return;
        });
    }

    public StringEvent (string name, string from, string to, EventType type,  Action<StringParam> func)
    {
        mEventName = name;
        mEventFrom = from;
        mEventTo = to;
        mEventType = type;
        mFunc = new Action<List<UICoreEventParam>> ((pmlist) => {
            if (pmlist.Count > 0 && func != null) {
                func ((StringParam)(pmlist [0]));
            }

            return;
        });
    }
}

/// <summary>
/// Holds one float; getParam ignores the index and always returns it boxed as a float, which
/// StringIntEvent's int unboxing does not accept.
/// </summary>
public class FloatParam : UICoreEventParam
{
    public float floatParam;

    /// <summary>
    /// The empty constructor leaves the value at 0.
    /// </summary>
    public FloatParam ()
    {
    }

    public FloatParam (float v)
    {
        floatParam = v;
    }

    public override object getParam (int idx)
    {
        return floatParam;
    }
}

public class StringArrParam : UICoreEventParam
{
    public List<string> stringArrParam;

    /// <summary>
    /// Starts with an empty list so getParam can check Count without a null test.
    /// </summary>
    public StringArrParam ()
    {
        stringArrParam = new List<string>();
    }

    /// <summary>
    /// Stores the caller's list itself, so later changes to that list show through; a null list
    /// makes getParam throw NullReferenceException.
    /// </summary>
    public StringArrParam (List<string> v)
    {
        stringArrParam = v;
    }

    public override object getParam (int idx)
    {
        // Indexes outside 0 to Count-1 return an empty string instead of throwing, so a miss looks
        // the same as a stored empty string.
        if (idx < 0 || idx >= stringArrParam.Count) {
            return "";
        }

        return stringArrParam [idx];
    }
}

public class IntArrParam : UICoreEventParam
{
    public List<int> intArrParam;

    public IntArrParam ()
    {
        intArrParam = new List<int> ();
    }

    public IntArrParam (List<int> v)
    {
        intArrParam = v;
    }

    public override object getParam (int idx)
    {
        // Out-of-range indexes return -1, which a caller cannot tell apart from a stored -1 by the
        // value alone.
        if (idx < 0 || idx >= intArrParam.Count) {
            return -1;
        }

        return intArrParam [idx];
    }
}

public class FloatArrParam : UICoreEventParam
{
    public List<float> floatArrParam;

    public FloatArrParam ()
    {
        floatArrParam = new List<float> ();
    }

    public FloatArrParam (List<float> v)
    {
        floatArrParam = v;
    }

    public override object getParam (int idx)
    {
        if (idx < 0 || idx >= floatArrParam.Count) {
            // Misses return -1f boxed as a float, so callers that unbox to float still succeed.
            return -1f;
        }

        return floatArrParam [idx];
    }
}

public class IntParam : UICoreEventParam
{
    public int intParam;

    public IntParam ()
    {
        
    }

    public IntParam (int v)
    {
        intParam = v;
    }

    /// <summary>
    /// The index is ignored; every call returns the same boxed int, which is what IntEvent
    /// listeners and StringIntEvent read at index 0.
    /// </summary>
    public override object getParam (int idx)
    {
        return intParam;
    }
}

public class StringIntParam : UICoreEventParam
{
    public string stringParam;
    public int intParam;

    public StringIntParam ()
    {
        
    }

    public StringIntParam (string v1, int v2)
    {
        stringParam = v1;
        intParam = v2;
    }

    /// <summary>
    /// Index 0 gives the string, 1 the int, and anything else a boxed 0; for example, on ("hp", 5)
    /// getParam(1) gives 5 and getParam(2) gives 0.
    /// </summary>
    public override object getParam (int idx)
    {
        if (idx < 0 || idx > 1) {
            return 0;
        }

        if (idx > 0) {
            return intParam;
        }

        return stringParam;   
    }
}

/// <summary>
/// Holds the two lists built by StringIntArrEvent and reads them through one flat index, strings
/// first, then ints.
/// </summary>
public class StringIntArrParam : UICoreEventParam
{
    public List<string> stringArrParam;
    public List<int> intArrParam;

    /// <summary>
    /// Both lists start empty so the Count sum in getParam never meets null.
    /// </summary>
    public StringIntArrParam ()
    {
        stringArrParam = new List<string> ();
        intArrParam = new List<int> ();
    }

    public StringIntArrParam (List<string> v1, List<int> v2)
    {
        stringArrParam = v1;
        intArrParam = v2;
    }

    public override object getParam (int idx)
    {
        // Misses return a boxed int 0, the same value as a stored 0 in the int list.
        if (idx < 0 || idx >= stringArrParam.Count + intArrParam.Count) {
            return 0;
        }

        // Indexes past the string list are shifted into the int list; with strings ["go"] and ints
        // [3, -7], index 0 gives "go", 1 gives 3, 2 gives -7, and 3 falls to the 0 above.
        if (idx >= stringArrParam.Count) {
            return intArrParam [idx - stringArrParam.Count];
        }

        return stringArrParam [idx];
    }
}

/// <summary>
/// Wraps one GameObject; getParam ignores the index, and the reference stays null when the empty
/// constructor is used.
/// </summary>
public class GameObjectParam : UICoreEventParam
{
    public UnityEngine.GameObject gameObjectParam;
    public GameObjectParam ()
    {
    }

    public GameObjectParam (UnityEngine.GameObject v)
    {
        gameObjectParam = v;
    }

    public override object getParam (int idx)
    {
        return gameObjectParam;
    }
}

/// <summary>
/// Wraps one Transform the same way GameObjectParam wraps a GameObject, ignoring the index in
/// getParam.
/// </summary>
public class TransformParam : UICoreEventParam
{
    public UnityEngine.Transform transformParam;
    public TransformParam ()
    {
    }

    public TransformParam (UnityEngine.Transform v)
    {
        transformParam = v;
    }

    public override object getParam (int idx)
    {
        return transformParam;
    }
}

public class StringParam : UICoreEventParam
{
    public string stringParam;
    public StringParam ()
    {   
    }

    public StringParam (string v)
    {
        stringParam = v;
    }

    /// <summary>
    /// Ignores the index and returns the stored string, which may be null; StringArrEvent and
    /// StringIntEvent read it at index 0.
    /// </summary>
    public override object getParam (int idx)
    {
        return stringParam;
    }
}
