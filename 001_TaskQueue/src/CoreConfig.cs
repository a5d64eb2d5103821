/*
 * Singleton that keeps the user's persisted settings in a SharpConfig binary file under
 * persistentDataPath and exposes typed getters and setters for them; each setter saves the whole
 * file at once. InitConfig must run first: it installs the caller's ConfigInfo as V, rebuilds the
 * static paths and URLs, and loads the file, or writes defaults when the file is missing,
 * unreadable or carries a different magic value. It then applies the stored language, restores a
 * recent login, and fills the notification, history, loaded-model and favorite lists in V. The
 * request methods build URLs from HomeUrl plus ApiCommonParams and hand them to HttpProxy. Their
 * callbacks turn a nonzero status into a failure object, so the caller's callback still gets a
 * value. The favorite and history lists live in V; history and notifications are mirrored into the
 * config file, and the loaded-model ids go to a separate file with one id per line.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Net;
using SharpConfig;

public class CoreConfig
{
    /// <summary>
    /// Null until InitConfig or ResetConfig runs. The accessors below index it directly and so
    /// require InitConfig first; GetCountryName alone checks for null.
    /// </summary>
    protected SharpConfig.Configuration config;
    /// <summary>
    /// A default instance until InitConfig replaces it with the caller's ConfigInfo, so values set
    /// on this default before that call are lost.
    /// </summary>
    public ConfigInfo V = new ConfigInfo();
    /// <summary>
    /// Creates the shared instance on the first call and returns the same one afterwards.
    /// </summary>
    public static CoreConfig GetOne()
    {
        if (mInstance == null)
        {
            mInstance = new CoreConfig();
        }
        return mInstance;
    }
    /// <summary>
    /// Joins the enum's getType() result and its name with a slash, giving a resource path of the
    /// form type/name.
    /// </summary>
    public virtual string getPageLoadPath(HeritableEnum.HEnum page)
    {
        return page.getType() + "/" + page.ToString();
    }
    /// <summary>
    /// Builds the query suffix that every API call appends after its own parameters. It starts with
    /// '&amp;', so the URL must already contain '?'.
    /// </summary>
    public virtual string ApiCommonParams()
    {
        // The IP is resolved only once and then cached in V.IP for all later calls.
        if (string.IsNullOrEmpty(V.IP))
        {
            V.IP = getIP();
            MixDebug.Log("IP:" + V.IP);
        }
        // A site of "default" is replaced by the stored country name and written back to V.Site.
        // That name can itself be "default" when SetCountry has never run, in which case the
        // lookup repeats on the next call.
        string site = V.Site;
        if (site.Equals("default"))
            site = GetCountryName();
        string query = "";
        V.Site = site;
        // Identity fields are sent only while a user id is set. For example, UserId "42" adds
        // "&userid=42&utype=…&token=…" ahead of the device fields.
        if (!string.IsNullOrEmpty(V.UserId))
        {
            query += "&userid=" + V.UserId + "&utype=" + V.LoginInfo.type + "&invite=" + V.LoginInfo.invite + "&belong=" + V.LoginInfo.belong + "&token=" + V.Token;
        }
        // Device id, platform, language and screen size are read live on every call; GetCountry
        // reads config, so this needs InitConfig to have loaded it.
        query += "&serial=" + SystemInfo.deviceUniqueIdentifier + "&platform=" + GetPlatform() + "&project=" + V.Project + "&version=" + V.APIVersion + "&lang=" + GetLangName() + "&modelver=" + V.ModelVersion + "&country=" + GetCountry() + "&appver=" + V.Version + "&ip=" + V.IP + "&site=" + site + "&size=" + GetScreenSize();
        return query;
    }
    /// <summary>
    /// Resolves the host name and returns the last address in its entry. If the lookup throws, it
    /// falls back to the host name, or to "unknow" when that is empty. Dns.GetHostName sits outside
    /// the try, so a failure there reaches the caller.
    /// </summary>
    public virtual string getIP()
    {
        string hostName = Dns.GetHostName();
        Debug.Log("host:" + hostName);
        try
        {
            System.Net.IPAddress[] address = Dns.GetHostEntry(hostName).AddressList;
            // An empty address list makes this index -1, which throws and is caught below, so the
            // host name is returned instead.
            return address[address.Length - 1].ToString();
        }
        catch (System.Exception)
        {
            if (string.IsNullOrEmpty(hostName))
                return "unknow";
            return hostName;
        }
    }

    /// <summary>
    /// Maps a fixed set of case-sensitive keys to live SystemInfo values converted to strings; any
    /// other key yields an empty string.
    /// </summary>
    public string getInfo(string key)
    {
        if (key.Equals("model"))
        {
            return SystemInfo.deviceModel;
        }
        if (key.Equals("name"))
        {
            return SystemInfo.deviceName;
        }
        if (key.Equals("type"))
        {
            return SystemInfo.deviceType.ToString();
        }
        if (key.Equals("memory"))
        {
            return SystemInfo.systemMemorySize.ToString();
        }
        if (key.Equals("os"))
        {
            return SystemInfo.operatingSystem;
        }
        if (key.Equals("unique"))
        {
            return SystemInfo.deviceUniqueIdentifier;
        }
        if (key.Equals("g-devid"))
        {
            return SystemInfo.graphicsDeviceID.ToString();
        }
        if (key.Equals("g-devname"))
        {
            return SystemInfo.graphicsDeviceName;
        }
        if (key.Equals("g-devtype"))
        {
            return SystemInfo.graphicsDeviceType.ToString();
        }
        if (key.Equals("g-vendor"))
        {
            return SystemInfo.graphicsDeviceVendor;
        }
        if (key.Equals("g-vendorid"))
        {
            return SystemInfo.graphicsDeviceVendorID.ToString();
        }
        if (key.Equals("g-version"))
        {
            return SystemInfo.graphicsDeviceVersion;
        }
        if (key.Equals("g-memory"))
        {
            return SystemInfo.graphicsMemorySize.ToString();
        }
        if (key.Equals("g-thread"))
        {
            return SystemInfo.graphicsMultiThreaded.ToString();
        }
        if (key.Equals("g-count"))
        {
            return SystemInfo.supportedRenderTargetCount.ToString();
        }
        return "";
    }

    //启动配置 ==============================================
    public static string HomeUrl = "http://www.app-home.example";
    public static string ModelUrl = "http://www.model-home.example";
    /// <summary>
    /// These start as relative placeholders; InitConfig prefixes them with persistentDataPath
    /// before any file is read or written.
    /// </summary>
    public static string UI_CONFIG_PATH = "/gxg/ui/";
    public static string UI_DATA_PATH = "/gxg/uidata/";
    public static string UI_DIYS_PATH = "/gxg/diy/";
    protected static CoreConfig mInstance = null;



    /// <summary>
    /// Runs the startup sequence in a fixed order. V must be assigned before the language step,
    /// because MultiLang.setLanguage writes V.Language. The login must be restored before
    /// InitFavedList, which needs UserId.
    /// </summary>
    public virtual void InitConfig(ConfigInfo info)
    {
        UI_CONFIG_PATH = Application.persistentDataPath + "/gxg/ui/";
        UI_DATA_PATH = Application.persistentDataPath + "/gxg/uidata/";
        UI_DIYS_PATH = Application.persistentDataPath + "/gxg/diy/";
        V = info;
        HomeUrl = info.HomeUrl;
        ModelUrl = info.ModelUrl;
        // Must be set before any load or save, so that string arrays are split on the same
        // separator they were joined with.
        Configuration.ArrayElementSeparator = '^';

        string path = GetConfigPath();
        // A missing file and a load that throws both end in ResetConfig, which writes defaults to
        // disk.
        if (!File.Exists(path))
        {
            ResetConfig();
        }
        else
        {
            try
            {
                config = Configuration.LoadFromBinaryFile(path);
            }
            catch
            {
                ResetConfig();
            }
        }

        Section section = config["General"];
        // A missing or different magic value discards the stored settings, including login and
        // history, and replaces them with defaults. Changing ConfigMagic therefore resets every
        // existing user file on its next start.
        if (!section.Contains("Magic") || !section["Magic"].StringValue.Equals(V.ConfigMagic))
        {
            ResetConfig();
        }

        MultiLang.setLanguage((MultiLang.LangType)config["General"]["Lang"].IntValue);
        // Web language packages are fetched only outside language debug, one request per name in
        // V.m_LangPackages. They arrive later and override the locally loaded strings.
        if (!MixDebug.isLangDebug)
        {
            UnityEngine.Debug.Log("Request Web Language Package!");
            foreach (var item in V.m_LangPackages)
            {
                MultiLang.requestWebLangInfo(item, V.Coroutine_Event);
            }
        }

        // An empty time means no login has been stored. A stored login is restored only if it is
        // at most 10 whole days old: 10 days and 23 hours gives Days 10 and is kept, while 11 days
        // is not. An older login stays in the file but is not loaded into V.
        string loginTime = config["Login"]["Time"].StringValue;
        if (loginTime != "")
        {
            DateTime time = DateTime.Parse(loginTime);
            if ((DateTime.Now - time).Days <= 10)
            {
                V.Token = config["Login"]["Token"].StringValue;
                V.UserId = config["Login"]["UserId"].StringValue;

                V.LoginInfo = new LoginData();
                V.LoginInfo.id = V.UserId;
                V.LoginInfo.token = V.Token;
                V.LoginInfo.invite = config["Login"]["Invite"].StringValue;
                V.LoginInfo.type = config["Login"]["Type"].IntValue;
                V.LoginInfo.belong = config["Login"]["Belong"].StringValue;
            }
        }

        // Notifications and history are read from config; loaded models come from their own file,
        // and favorites are fetched from the server without waiting for the reply.
        InitNotification();
        InitHistory();
        InitLoadedList();
        InitFavedList();
    }

    /// <summary>
    /// Replaces the in-memory config with defaults and saves it. The language follows the system
    /// language, and every login field is blank. CountryName is not written, so GetCountryName
    /// returns "default" afterwards.
    /// </summary>
    protected virtual void ResetConfig()
    {
        config = new Configuration();
        config["General"]["Magic"].StringValue = V.ConfigMagic;
        config["General"]["FirstLaunch"].IntValue = 1;
        config["General"]["LastRemindVersion"].StringValue = V.Version;
        // Any Chinese system language, simplified or traditional, selects CHINESE; every other
        // language selects ENGLISH.
        if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            config["General"]["Lang"].IntValue = (int)MultiLang.LangType.CHINESE;
        }
        else
        {
            config["General"]["Lang"].IntValue = (int)MultiLang.LangType.ENGLISH;
        }
        config["General"]["Country"].IntValue = 1;
        config["Teach"]["TeacherCnt"].IntValue = 0;
        config["Login"]["Time"].StringValue = "";
        config["Login"]["Token"].StringValue = "";
        config["Login"]["UserId"].StringValue = "";
        config["Login"]["Invite"].StringValue = "";
        config["Login"]["Belong"].StringValue = "";
        config["Login"]["Type"].IntValue = 0;
        config["Scan"]["Mode"].IntValue = 1;
        config["Scan"]["Split"].IntValue = 1;
        config["Scan"]["Subscribe"].StringValueArray = new string[] { "all" };

        config["Notification"]["All"].StringValueArray = new string[0];
        config["History"]["All"].StringValueArray = new string[0];
        config.SaveToBinaryFile(GetConfigPath());
    }

    /// <summary>
    /// Creates the config directory if needed; every save goes through here, so a directory deleted
    /// at runtime is recreated on the next save.
    /// </summary>
    protected virtual string GetConfigPath()
    {
        string path = UI_CONFIG_PATH;
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        return path + "user.cfg";
    }

    /// <summary>
    /// Returns true once after a reset. It clears the flag and saves at once, so later calls and
    /// later launches return false.
    /// </summary>
    public bool CheckFirstLaunch()
    {
        bool isFirstLaunch = config["General"]["FirstLaunch"].IntValue == 1;
        if (isFirstLaunch)
        {
            config["General"]["FirstLaunch"].IntValue = 0;
            config.SaveToBinaryFile(GetConfigPath());
        }
        return isFirstLaunch;
    }

    //新手指导
    public int GetTeacherFlag(int type)
    {
        // Returns -1 when this teaching step has never been recorded; SetTeacherFlag creates the
        // key on its first write.
        if (!config["Teach"].Contains("Teacher_" + type))
        {
            return -1;
        }
        return config["Teach"]["Teacher_" + type].IntValue;
    }
    public void SetTeacherFlag(int type, int flag)
    {
        config["Teach"]["Teacher_" + type].IntValue = flag;
        config.SaveToBinaryFile(GetConfigPath());
    }


    //软件升级
    public string GetRemindVersion()
    {
        return config["General"]["LastRemindVersion"].StringValue;
    }

    /// <summary>
    /// Saves the version the user was last reminded about; ResetConfig seeds it with the current
    /// V.Version.
    /// </summary>
    public void SetRemindVersion(string v)
    {
        config["General"]["LastRemindVersion"].StringValue = v;
        config.SaveToBinaryFile(GetConfigPath());
    }

    //语言相关
    public MultiLang.LangType GetLang()
    {
        return (MultiLang.LangType)config["General"]["Lang"].IntValue;
    }

    /// <summary>
    /// Reloads the string table first, then persists the choice so InitConfig applies it on the
    /// next start.
    /// </summary>
    public void SetLang(MultiLang.LangType lang)
    {
        MultiLang.setLanguage(lang);
        config["General"]["Lang"].IntValue = (int)lang;
        config.SaveToBinaryFile(GetConfigPath());
    }

    /// <summary>
    /// Converts the stored language to the code sent to the API; any value other than CHINESE maps
    /// to "us-en".
    /// </summary>
    public string GetLangName()
    {
        string langname = "us-en";
        switch (GetLang())
        {
            case MultiLang.LangType.ENGLISH:
                langname = "us-en";
                break;
            case MultiLang.LangType.CHINESE:
                langname = "zh-cn";
                break;
            default:
                langname = "us-en";
                break;
        }
        return langname;
    }

    /// <summary>
    /// Only iOS and Android are told apart; the editor and every desktop player report "x64".
    /// </summary>
    public static string GetPlatform()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return "ios";
        else if (Application.platform == RuntimePlatform.Android)
            return "android";
        return "x64";
    }

    public static string GetScreenSize()
    {
        return Screen.width + "x" + Screen.height;
    }

    //市场相关
    public int GetCountry()
    {
        // Defaults to 1 after a reset; SetCountry changes it.
        return config["General"]["Country"].IntValue;
    }

    /// <summary>
    /// Returns "default" when config is not loaded yet, or when no country name has been saved
    /// through SetCountry.
    /// </summary>
    public string GetCountryName()
    {
        if (config == null || !config.Contains("General"))
            return "default";
        if (!config["General"].Contains("CountryName"))
            return "default";
        return config["General"]["CountryName"].StringValue;
    }

    /// <summary>
    /// Also updates V.Site, so the next ApiCommonParams sends the new name without reading config.
    /// </summary>
    public void SetCountry(int country, string name)
    {
        V.Site = name;
        config["General"]["Country"].IntValue = country;
        config["General"]["CountryName"].StringValue = name;
        config.SaveToBinaryFile(GetConfigPath());
    }

    //扫描相关
    public int GetScanMode()
    {
        // Defaults to 1 after a reset.
        return config["Scan"]["Mode"].IntValue;
    }

    public void SetScanMode(int mode)
    {
        config["Scan"]["Mode"].IntValue = mode;
        config.SaveToBinaryFile(GetConfigPath());
    }

    public int GetScanSplitMode()
    {
        return config["Scan"]["Split"].IntValue;
    }

    public void SetScanSplitMode(int mode)
    {
        config["Scan"]["Split"].IntValue = mode;
        config.SaveToBinaryFile(GetConfigPath());
    }

    public string[] GetScanSubscribe()
    {
        // Defaults to a single "all" entry after a reset; elements are stored with the '^'
        // separator set in InitConfig.
        return config["Scan"]["Subscribe"].StringValueArray;
    }

    public void SetScanSubscribe(string[] list)
    {
        config["Scan"]["Subscribe"].StringValueArray = list;
        config.SaveToBinaryFile(GetConfigPath());
    }

    //在线升级
    public void RequestVersion(System.Action<VersionData> onVersionResp = null)
    {
        // On success the server's VersionData is passed on. Otherwise a VersionData(1, -1, msg) is
        // built from the error message, so the callback, when given, always receives an object.
        string url = HomeUrl + "/app/api/version?v=1";
        url += ApiCommonParams();

        HttpProxy.SendRequest<VersionData>(url,
            (status, msg, data) =>
            {
                if (status == 0)
                {
                    if (onVersionResp != null)
                    {
                        onVersionResp(data);
                    }
                }
                else
                {
                    if (onVersionResp != null)
                    {
                        onVersionResp(new VersionData(1, -1, msg));
                    }
                }
            });
    }

    /// <summary>
    /// Sends the same request and handles the reply the same way as RequestVersion.
    /// </summary>
    public void RequestVersionForce(System.Action<VersionData> onVersionResp = null)
    {
        string url = HomeUrl + "/app/api/version?v=1";
        url += ApiCommonParams();
        HttpProxy.SendRequest<VersionData>(url,
            (status, msg, data) =>
            {
                if (status == 0)
                {
                    if (onVersionResp != null)
                    {
                        onVersionResp(data);
                    }
                }
                else
                {
                    if (onVersionResp != null)
                    {
                        onVersionResp(new VersionData(1, -1, msg));
                    }
                }
            });
    }

    /// <summary>
    /// An empty token while a user id is set is treated as a logout: favorites are cleared and a
    /// logout request is sent. That request is built before V.UserId is overwritten below, so it
    /// carries the old id.
    /// </summary>
    public void UpdateLoginInfo(LoginData info, System.Action<LoginoutData> onUpdateInfo = null)
    {
        if (info.token == "" && V.UserId != "")
        {
            V.m_Favorites.Clear();
            RequestLogout(onUpdateInfo);
        }

        V.UserId = info.id;
        V.Token = info.token;

        V.LoginInfo = info;

        // The timestamp is written on logout as well, storing an empty token and id, so InitConfig
        // later restores an empty login.
        config["Login"]["Time"].StringValue = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        config["Login"]["Token"].StringValue = info.token;
        config["Login"]["UserId"].StringValue = info.id;
        config["Login"]["Invite"].StringValue = info.invite;
        config["Login"]["Type"].IntValue = info.type;
        config["Login"]["Belong"].StringValue = info.belong;
        config.SaveToBinaryFile(GetConfigPath());

        // Only a real login gets an immediate success callback; a logout reports through the
        // RequestLogout reply instead.
        if (info.token != "" && onUpdateInfo != null)
        {
            onUpdateInfo(new LoginoutData(0, 0, "Success"));
        }
    }

    public void RequestLogout(System.Action<LoginoutData> onLogoutResp = null)
    {
        // Uses V.UserId as it is at the moment of the call, not when the reply arrives.
        string url = HomeUrl + "/app/api/loginout?" + "&id=" + V.UserId;
        HttpProxy.SendRequest<LoginoutData>(url,
            (status, msg, data) =>
            {
                if (status == 0)
                {
                    if (onLogoutResp != null)
                    {
                        onLogoutResp(data);
                    }
                }
                else
                {
                    if (onLogoutResp != null)
                    {
                        // A failure reports a fixed localized network-error message rather than
                        // the server's msg.
                        onLogoutResp(new LoginoutData(1, -1, "网络错误！"));
                    }
                }
            });
    }
    /// <summary>
    /// Does nothing without a logged-in user. On success, each entry of the returned JSON array is
    /// appended to V.m_Favorites; on a nonzero status the list is left unchanged.
    /// </summary>
    public virtual void InitFavedList()
    {
        if (string.IsNullOrEmpty(V.UserId))
        {
            return;
        }
        string url = HomeUrl + "/app/api/getfav?" + "id=" + V.UserId + ApiCommonParams();
        HttpProxy.SendRequest<GetFavData>(url,
            (status, msg, data) =>
            {
                if (status == 0)
                {
                    JsonData items = data.rawdata;
                    if (items.Count > 0)
                    {
                        for (int i = 0; i < items.Count; i++)
                        {
                            V.m_Favorites.Add(new ItemInfo(items[i]));
                        }
                    }
                }
            });
    }

    /// <summary>
    /// The local state changes only after the server confirms. item.fav_count must be an integer
    /// string; for example, "5" becomes "6" after an add or "4" after a remove. On failure,
    /// ModelBase(1, status, msg) keeps the server status, unlike the other requests, which pass -1.
    /// </summary>
    public void RequsetFavoriteOp(ItemInfo item, bool add, System.Action<ModelBase> onFavoriteResp = null)
    {
        string url = HomeUrl;
        if (add)
        {
            url += "/app/api/addfav?";
        }
        else
        {
            url += "/app/api/removefav?";
        }
        url += "id=" + V.UserId + "&fid=" + item.id + ApiCommonParams();
        HttpProxy.SendRequest<ModelBase>(url,
            (status, msg, data) =>
            {
                if (status == 0)
                {
                    int count = 0;
                    if (add)
                    {
                        count = int.Parse(item.fav_count) + 1;
                        // The id is checked before adding, so repeated adds do not duplicate the
                        // entry.
                        if (!IsFavoritedItem(item.id))
                            V.m_Favorites.Add(item);

                    }
                    else
                    {
                        // An id of "-1" empties the whole list, and count stays 0, so that item's
                        // fav_count becomes "0".
                        if (item.id != "-1")
                        {
                            count = int.Parse(item.fav_count) - 1;
                            for (int i = 0; i < V.m_Favorites.Count; i++)
                            {
                                if (V.m_Favorites[i].id == item.id)
                                {
                                    V.m_Favorites.Remove(V.m_Favorites[i]);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            V.m_Favorites.Clear();
                        }
                    }
                    item.fav_count = "" + count;
                    if (onFavoriteResp != null)
                    {
                        onFavoriteResp(data);
                    }
                }
                else
                {
                    if (onFavoriteResp != null)
                    {
                        onFavoriteResp(new ModelBase(1, status, msg));
                    }
                }
            });
    }

    /// <summary>
    /// Linear scan comparing ids exactly.
    /// </summary>
    public bool IsFavoritedItem(string id)
    {
        for (int i = 0; i < V.m_Favorites.Count; i++)
        {
            if (V.m_Favorites[i].id.Equals(id))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each array element holds one NotifyData as JSON, and each is appended to V.m_Notifications.
    /// </summary>
    public virtual void InitNotification()
    {
        foreach (string json in config["Notification"]["All"].StringValueArray)
        {
            NotifyData info = JsonMapper.ToObject<NotifyData>(new JsonReader(json));
            V.m_Notifications.Add(info);
        }
    }

    /// <summary>
    /// Rewrites the stored array from the whole in-memory list; call it after changing
    /// V.m_Notifications to make the change persist.
    /// </summary>
    public void UpdateNotification()
    {
        List<string> list = new List<string>();
        if (V.m_Notifications.Count > 0)
        {
            foreach (NotifyData info in V.m_Notifications)
            {
                list.Add(JsonMapper.ToJson(info));
            }
        }
        config["Notification"]["All"].StringValueArray = list.ToArray();
        config.SaveToBinaryFile(GetConfigPath());
    }
    /// <summary>
    /// Each array element holds one ItemInfo as JSON, appended in stored order, so the newest item
    /// stays first.
    /// </summary>
    public virtual void InitHistory()
    {
        foreach (string json in config["History"]["All"].StringValueArray)
        {
            ItemInfo info = JsonMapper.ToObject<ItemInfo>(new JsonReader(json));
            V.m_History.Add(info);
        }
    }

    /// <summary>
    /// Matches on image_id, not id, and returns the first match, or null when there is none.
    /// </summary>
    public ItemInfo GetHistoryItem(string imageId)
    {
        for (int i = 0; i < V.m_History.Count; i++)
        {
            if (V.m_History[i].image_id == imageId)
            {
                return V.m_History[i];
            }
        }
        return null;
    }

    /// <summary>
    /// An item whose id is already present is ignored and nothing is saved. Otherwise it goes to
    /// the front, and the whole list is serialized and saved; the list is not trimmed.
    /// </summary>
    public void AddHistoryItem(ItemInfo info)
    {
        bool exist = false;
        for (int i = 0; i < V.m_History.Count; i++)
        {
            if (V.m_History[i].id == info.id)
            {
                exist = true;
                break;
            }
        }
        if (!exist)
        {
            V.m_History.Insert(0, info);

            List<string> list = new List<string>();
            if (V.m_History.Count > 0)
            {
                foreach (ItemInfo obj in V.m_History)
                {
                    list.Add(JsonMapper.ToJson(obj));
                }
            }
            config["History"]["All"].StringValueArray = list.ToArray();
            config.SaveToBinaryFile(GetConfigPath());
        }
    }
    /// <summary>
    /// Persists V.m_History as it stands, for use after the list has been edited directly.
    /// </summary>
    public void UpdateHistory()
    {
        List<string> list = new List<string>();
        if (V.m_History.Count > 0)
        {
            foreach (ItemInfo obj in V.m_History)
            {
                list.Add(JsonMapper.ToJson(obj));
            }
        }
        config["History"]["All"].StringValueArray = list.ToArray();
        config.SaveToBinaryFile(GetConfigPath());
    }

    /// <summary>
    /// The loaded-model ids live in their own file, one per line, outside the config file; a
    /// missing file gives an empty list.
    /// </summary>
    public virtual void InitLoadedList()
    {
        string path = UI_DATA_PATH + "diystat.dt";
        if (File.Exists(path))
        {
            V.m_LoadedLists = new List<string>(File.ReadAllLines(path));
        }
        else
        {
            V.m_LoadedLists = new List<string>();
        }
    }

    public bool IsModelLoaded(string modelId)
    {
        return V.m_LoadedLists.Contains(modelId);
    }

    /// <summary>
    /// The file is rewritten from the whole list on every call, even when the id was already
    /// present.
    /// </summary>
    public void AddLoadedModel(string modelId)
    {
        string path = UI_DATA_PATH;
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        string filepath = path + "diystat.dt";
        if (!V.m_LoadedLists.Contains(modelId))
        {
            V.m_LoadedLists.Add(modelId);
        }
        File.WriteAllLines(filepath, V.m_LoadedLists.ToArray());
    }

    /// <summary>
    /// Deletes the whole UI_DATA_PATH directory recursively, so every other file stored there is
    /// removed along with diystat.dt.
    /// </summary>
    public void ClearLoadedModels()
    {
        V.m_LoadedLists.Clear();
        if (Directory.Exists(UI_DATA_PATH))
        {
            Directory.Delete(UI_DATA_PATH, true);
        }
    }

    /// <summary>
    /// An empty or null path sends nothing and never calls the callback. Anonymous users are sent
    /// as uid 0, and the path is URL-escaped.
    /// </summary>
    public void RequestDot(int type, int lid, string path, float time, System.Action<FuncDotData> onDotResp = null)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        string url = HomeUrl + "/app/api/funcdot?" + "type=" + type + "&lid=" + lid + "&path=" + WWW.EscapeURL(path) + "&time=" + time;
        if (V.UserId != "")
        {
            url += "&uid=" + V.UserId;
        }
        else
        {
            url += "&uid=0";
        }
        url += ApiCommonParams();
        HttpProxy.SendRequest<FuncDotData>(url,
            (status, msg, data) =>
            {

                if (status == 0)
                {
                    if (onDotResp != null)
                    {
                        onDotResp(data);
                    }
                }
                else
                {
                    if (onDotResp != null)
                    {
                        onDotResp(new FuncDotData(1, -1, msg));
                    }
                }
            });
    }

    /// <summary>
    /// Reports one hit for the item's id; the callback gets the server data, or AddHitData(1, -1,
    /// msg) on failure.
    /// </summary>
    public void RequsetHit(ItemInfo item, System.Action<AddHitData> onHitResp = null)
    {
        string url = HomeUrl + "/app/api/addhit?" + "&hid=" + item.id + ApiCommonParams();
        HttpProxy.SendRequest<AddHitData>(url,
            (status, msg, data) =>
            {
                if (status == 0)
                {
                    if (onHitResp != null)
                    {
                        onHitResp(data);
                    }
                }
                else
                {
                    if (onHitResp != null)
                    {
                        onHitResp(new AddHitData(1, -1, msg));
                    }
                }
            });
    }
}
