/*
 * Serializable bag of runtime settings and per-user state that CoreConfig holds as V. It carries
 * API and model versions, site, server URLs, the login identity, and in-memory lists of favorites,
 * history, loaded models, language packages and notifications. getParam reads the public fields
 * declared on this class through reflection by position, and returns an empty string for an index
 * outside the field array.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[System.Serializable]
public class ConfigInfo : UICoreEventParam
{
    public override object getParam(int idx)
    {
        System.Reflection.FieldInfo[] fields = GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
        // Inherited fields are excluded by DeclaredOnly, so the valid range is 0 to the count of
        // fields declared here, minus one.
        if (idx < 0 || idx >= fields.Length)
        {
            return "";
        }
        return fields[idx].GetValue(this);
    }

    /// <summary>
    /// Supplied by the host so MultiLang can start its download coroutine: it receives the
    /// coroutine factory, a URL and a version.
    /// </summary>
    public System.Action<System.Func<string, int, System.Collections.IEnumerator>, string, int> Coroutine_Event;
    public int APIVersion = 3;
    public int ModelVersion = 1;
    public int ModelAPIVersion = 3;
    public int Country = 1;
    public string IP = "";
    public string Site = "default";
    public string Version = "46";
    public string Project = "ralrato";
    public string CompanyDir = "ralrato";
    public string UserDir = "private";
    public string SerialNb = "";
    public string Language = "zh-cn";
    public string Platform = "";
    public string UserId = "";
    public string Token = "";
    public string HomeUrl = "http://www.app-home.example";
    public string ModelUrl = "http://www.model-home.example";
    public string ConfigMagic = "SINGMR_20170417_1";
    public LoginData LoginInfo = new LoginData();

    public List<ItemInfo> m_Favorites = new List<ItemInfo>();
    public List<ItemInfo> m_History = new List<ItemInfo>();
    public List<string> m_LoadedLists = new List<string>();
    public List<string> m_LangPackages = new List<string>();
    public List<NotifyData> m_Notifications = new List<NotifyData>();
}
