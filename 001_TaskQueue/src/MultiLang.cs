/*
 * Static table of localized UI strings keyed by name. setLanguage(LangType) picks a folder and
 * records it in CoreConfig's V.Language. It then rebuilds the table from every XML TextAsset under
 * that Resources folder, reading the children of each document's "Default" node as name-and-text
 * pairs. requestWebLangInfo asks the server for a package and, on success, hands the getWebLang
 * coroutine to a caller-supplied starter. That coroutine downloads the XML and merges it through
 * setLanguageWeb, overriding entries with the same name. Because setLanguage replaces the whole
 * table, web strings merged earlier are gone after a language switch until they are requested
 * again.
 */
using System;
using System.Collections;
using System.Xml;
using UnityEngine;

public class MultiLang
{
    public enum LangType
    {
        ENGLISH,
        CHINESE
    };
    /// <summary>
    /// Null until setLanguage first runs. Keys are stored exactly as written in the XML, but text()
    /// lowercases its lookup, so only lowercase names can be found.
    /// </summary>
    private static Hashtable Strings;

    public static void setLanguage(LangType type)
    {
        string path;
        if (type == LangType.ENGLISH)
        {
            path = "us-en/";
        }
        else
        {
            path = "zh-cn/";
        }
        // Stores the folder name with its trailing slash, such as "zh-cn/", in V.Language.
        CoreConfig.GetOne().V.Language = path;
        setLanguage("lang/" + path, "Default");
    }

    public static void setLanguage(string path, string language)
    {
        UnityEngine.Object[] xmlObjects = Resources.LoadAll(path, typeof(TextAsset));
        Strings = new Hashtable();
        foreach (TextAsset langAsset in xmlObjects)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(langAsset.text);
            // Takes the root's first child element with the requested name; an asset without it is
            // logged and skipped.
            XmlElement node = (XmlElement)xmlDoc.DocumentElement[language];
            if (node != null)
            {
                IEnumerator entries = node.GetEnumerator();

                // Assets containing this marker only fill names that are not present yet, while
                // all other assets overwrite. Application strings therefore win over SDK strings
                // whatever the load order.
                if (langAsset.text.Contains("RalraToSDK"))
                {
                    MixDebug.Log("Load SDK Language");
                    while (entries.MoveNext())
                    {
                        XmlElement element = entries.Current as XmlElement;
                        if (!Strings.ContainsKey(element.GetAttribute("name")))
                        {
                            Strings.Add(element.GetAttribute("name"), element.InnerText);
                        }
                    }
                }
                else
                {
                    MixDebug.Log("Load Non SDK Language");
                    while (entries.MoveNext())
                    {
                        XmlElement element = entries.Current as XmlElement;
                        if (Strings.ContainsKey(element.GetAttribute("name")))
                        {
                            Strings[element.GetAttribute("name")] = element.InnerText;
                        }
                        else
                        {
                            Strings.Add(element.GetAttribute("name"), element.InnerText);
                        }
                    }
                }
            }
            else
            {
                MixDebug.LogError("The specified language does not exist: " + language);
            }
        }
    }

    /// <summary>
    /// Waits for the download, decodes the body as UTF-8 and merges its "Default" node into the
    /// table.
    /// </summary>
    private static IEnumerator getWebLang(string url, int version)
    {
        WWW www = new WWW(url);
        yield return www;
        setLanguageWeb(System.Text.Encoding.UTF8.GetString(www.bytes), "Default");
    }

    public static void requestWebLangInfo(string item, Action<Func<string, int, IEnumerator>, string, int> coroutine_event)
    {
        var conf = CoreConfig.GetOne();
        // The item name is appended as-is, followed by the shared API parameters; the CoreConfig
        // instance must already be initialized.
        HttpProxy.SendRequest<LanguageData>(CoreConfig.HomeUrl + "/app/api/language?item=" + item + conf.ApiCommonParams(),
        (status, msg, data) =>
        {
            if (status == 0)
            {
                if (coroutine_event != null)
                {
                    // MultiLang is not a MonoBehaviour and cannot start coroutines itself, so the
                    // caller's delegate runs getWebLang with the returned URL and version. A
                    // nonzero status does nothing.
                    coroutine_event(getWebLang, data.path, data.version);
                }
            }
        });
    }

    /// <summary>
    /// Expects Strings to exist already, that is, setLanguage must have run first, as it does in
    /// CoreConfig.InitConfig before any web request is sent.
    /// </summary>
    public static void setLanguageWeb(string xmlText, string language)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(new System.IO.StringReader(xmlText));
        XmlElement node = (XmlElement)xmlDoc.DocumentElement[language];
        if (node != null)
        {
            IEnumerator entries = node.GetEnumerator();
            while (entries.MoveNext())
            {
                XmlElement element = (XmlElement)entries.Current;
                string name = element.GetAttribute("name");
                if (Strings.ContainsKey(name))
                {
                    Strings[name] = element.InnerText;
                }
                else
                {
                    Strings.Add(name, element.InnerText);
                }
            }
        }
        else
        {
            MixDebug.LogError("The specified language does not exist: " + language);
        }
    }


    /// <summary>
    /// Looks up the lowercased name; for example, text("Title") reads key "title". A missing key,
    /// or a table that is not loaded yet, logs a warning and returns the name unchanged.
    /// </summary>
    public static string text(string name)
    {
        if (Strings == null || !Strings.ContainsKey(name.ToLower()))
        {
            MixDebug.LogWarning("The specified string does not exist: " + name);
            return name;
        }
        else
        {
            return (string)Strings[name.ToLower()];
        }
    }

}
