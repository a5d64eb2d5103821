/*
 * Static logging front end over UnityEngine.Debug that filters by a global switch, a numeric level
 * and per-source tags. Overloads without a tag take it from the caller's source file name, read
 * off the stack trace. Overloads with a tag use the given one. A message prints when the tag is
 * empty and isDLLDebug is set, when logLevel is at or below that severity's threshold, or when its
 * tag is in OpendTags. Each call past the isDebug check records its tag in AllTags, so the set of
 * tags that have logged can be listed and chosen from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using System.IO;

public class MixDebug
{
    /// <summary>
    /// Holds each distinct tag seen by any logging call, including a null or empty one; it only
    /// grows.
    /// </summary>
    public static List<string> AllTags = new List<string>();
    /// <summary>
    /// Tags listed here print at every severity, whatever logLevel is.
    /// </summary>
    public static List<string> OpendTags = new List<string>();

    public static bool isDebug = true; // 是否Debug模式 为false时不打印日志
    public static bool isDLLDebug = false; // 是否DLL打Debug
    public static bool isLangDebug = false; // 是否切换多语言打印语言
    /// <summary>
    /// Thresholds in the shown methods: Log, LogFormat and print need 0; warnings need 1 or less;
    /// errors 2 or less; exceptions 4 or less. With the default 2, errors and exceptions print for
    /// every tag, while Log and warnings print only for opened tags or for empty tags when
    /// isDLLDebug is set.
    /// </summary>
    public static int logLevel = 2; // 日志等级

    public static void print(string msg)
    {
        // With isDebug false the method returns before tagging, so AllTags also stops growing.
        if(!isDebug) return;

        // Level 2 skips getFileTag's own frame and this method's frame, so the tag is the file
        // name of whoever called print.
        string tag = getFileTag(2);
        // The && binds tighter than ||, so this reads (empty tag and isDLLDebug) or logLevel at
        // most 0.
        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 0)
        {
            UnityEngine.Debug.Log(msg);
        }
        else if(OpendTags.Contains(tag) || logLevel <= 0)
        {
            UnityEngine.Debug.Log(msg);
        }

        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void print(string tag, string msg)
    {
        if (!isDebug) return;

        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 0)
        {
            UnityEngine.Debug.Log(msg);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 0)
        {
            UnityEngine.Debug.Log(msg);
        }
        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    /// <summary>
    /// Example with logLevel 2, empty OpendTags and a call from BasePage.cs: the tag is "BasePage",
    /// both conditions are false, nothing prints, and "BasePage" is added to AllTags.
    /// </summary>
    public static void Log(string msg)
    {
        if (!isDebug) return;

        string tag = getFileTag(2);
        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 0)
        {
            UnityEngine.Debug.Log(msg);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 0)
        {
            UnityEngine.Debug.Log(msg);
        }

        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void Log(string tag, string msg)
    {
        if (!isDebug) return;

        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 0)
        {
            UnityEngine.Debug.Log(msg);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 0)
        {
            UnityEngine.Debug.Log(msg);
        }
        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogFormat(string format, params object[] args)
    {
        if (!isDebug) return;

        string tag = getFileTag(2);
        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 0)
        {
            UnityEngine.Debug.LogFormat(format, args);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 0)
        {
            UnityEngine.Debug.LogFormat(format, args);
        }

        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogFormat(string tag, string format, params object[] args)
    {
        if (!isDebug) return;

        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 0)
        {
            UnityEngine.Debug.LogFormat(format, args);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 0)
        {
            UnityEngine.Debug.LogFormat(format, args);
        }
        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogAssertion(string msg)
    {
        if (!isDebug) return;

        string tag = getFileTag(2);
        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 3)
        {
        }
        else if(OpendTags.Contains(tag) || logLevel <= 3)
        {
        }

        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogAssertion(string tag, string msg)
    {
        if (!isDebug) return;

        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 3)
        {
        }
        else if (OpendTags.Contains(tag) || logLevel <= 3)
        {
        }
        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogAssertion(string format, params object[] args)
    {
        if (!isDebug) return;

        string tag = getFileTag(2);
        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 3)
        {
        }
        else if (OpendTags.Contains(tag) || logLevel <= 3)
        {
        }

        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogAssertion(string tag, string format, params object[] args)
    {
        if (!isDebug) return;

        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 3)
        {
        }
        else if (OpendTags.Contains(tag) || logLevel <= 3)
        {
        }
        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    /// <summary>
    /// Same rule with threshold 2, so at the default level this prints for every tag.
    /// </summary>
    public static void LogError(string msg)
    {
        if (!isDebug) return;
        string tag = getFileTag(2);
        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 2)
        {
            UnityEngine.Debug.LogError(msg);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 2)
        {
            UnityEngine.Debug.LogError(msg);
        }

        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogError(string tag, string msg)
    {
        if (!isDebug) return;

        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 2)
        {
            UnityEngine.Debug.LogError(msg);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 2)
        {
            UnityEngine.Debug.LogError(msg);
        }
        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogErrorFormat(string format, params object[] args)
    {
        if (!isDebug) return;

        string tag = getFileTag(2);
        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 2)
        {
            UnityEngine.Debug.LogErrorFormat(format, args);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 2)
        {
            UnityEngine.Debug.LogErrorFormat(format, args);
        }

        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogErrorFormat(string tag, string format, params object[] args)
    {
        if (!isDebug) return;

        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 2)
        {
            UnityEngine.Debug.LogErrorFormat(format, args);

        }
        else if (OpendTags.Contains(tag) || logLevel <= 2)
        {
            UnityEngine.Debug.LogErrorFormat(format, args);
        }
        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    /// <summary>
    /// Threshold 4 means exceptions print for every level from 0 to 4.
    /// </summary>
    public static void LogException(Exception e)
    {
        if (!isDebug) return;

        string tag = getFileTag(2);
        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 4)
        {
            UnityEngine.Debug.LogException(e);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 4)
        {
            UnityEngine.Debug.LogException(e);
        }

        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogException(string tag, Exception e)
    {
        if (!isDebug) return;

        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 4)
        {
            UnityEngine.Debug.LogException(e);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 4)
        {
            UnityEngine.Debug.LogException(e);
        }
        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    /// <summary>
    /// Threshold 1: at the default level 2 a warning needs an opened tag, or an empty tag with
    /// isDLLDebug.
    /// </summary>
    public static void LogWarning(string msg)
    {
        if (!isDebug) return;

        string tag = getFileTag(2);
        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 1)
        {
            UnityEngine.Debug.LogWarning(msg);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 1)
        {
            UnityEngine.Debug.LogWarning(msg);
        }

        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogWarning(string tag, string msg)
    {
        if (!isDebug) return;

        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 1)
        {
            UnityEngine.Debug.LogWarning(msg);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 1)
        {
            UnityEngine.Debug.LogWarning(msg);
        }
        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogWarningFormat(string format, params object[] args)
    {
        if (!isDebug) return;

        string tag = getFileTag(2);
        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 1)
        {
            UnityEngine.Debug.LogWarningFormat(format, args);
        }
        else if (OpendTags.Contains(tag) || logLevel <= 1)
        {
            UnityEngine.Debug.LogWarningFormat(format, args);
        }

        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void LogWarningFormat(string tag, string format, params object[] args)
    {
        if (!isDebug) return;

        if (string.IsNullOrEmpty(tag) && isDLLDebug || logLevel <= 1)
        {
            UnityEngine.Debug.LogWarningFormat(format, args);

        }
        else if (OpendTags.Contains(tag) || logLevel <= 1) 
        {
            UnityEngine.Debug.LogWarningFormat(format, args);
        }
        if (!AllTags.Contains(tag))
        {
            AllTags.Add(tag);
        }
    }
    public static void Trace()
    {
        // StackFrame(true) captures Trace's own frame with file info, and the output goes to
        // System.Console rather than the Unity log.
        StackTrace st = new StackTrace(new StackFrame(true));
        Console.WriteLine(" Stack trace for current level: {0}", st.ToString());

        StackFrame sf = st.GetFrame(0);

        Console.WriteLine(" File: {0}", sf.GetFileName());
        Console.WriteLine(" Method: {0}", sf.GetMethod().Name);
        Console.WriteLine(" Line Number: {0}", sf.GetFileLineNumber());
        Console.WriteLine(" Column Number: {0}", sf.GetFileColumnNumber());
    }

    public static string getMethodTag()
    {
        StackTrace st = new StackTrace();
        // Frame 1 is the method that called getMethodTag, so its name is returned.
        StackFrame sf = st.GetFrame(1);
        return sf.GetMethod().Name;
    }
    /// <summary>
    /// Level counts frames up from getFileTag itself; a level outside the trace falls back to frame
    /// 0, which is getFileTag's own file.
    /// </summary>
    public static string getFileTag(int level = 1)
    {
        StackTrace st = new StackTrace(true);
        if(level < 0 || level >= st.FrameCount)
        {
            return Path.GetFileNameWithoutExtension(st.GetFrame(0).GetFileName());
        }

        // When the frame has no file information, GetFileName gives null and so does the extension
        // strip, which sends the message down the empty-tag branch.
        return Path.GetFileNameWithoutExtension(st.GetFrame(level).GetFileName());
    }
}
