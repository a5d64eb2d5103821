/*
 * Fetches the database configuration from the /glcmd HTTP endpoint, saves it as a local .config
 * file and falls back to that file when the request yields nothing. InitTask builds one
 * TaskContent whose task callback requests and parses the JSON and hands it to updateConfigData;
 * StartTask runs it. When Scan_Mode is 2, updateConfigData also fetches the database XML and DAT
 * files by version and records a template bundle. The after callback then loads that bundle
 * through the DownloadTemplate coroutine, and completion is reported via OnTaskDelayFinished. In
 * other modes the config text is only kept in the static Config_Data_Cache.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System;
using LitJson;

namespace TaskQueue
{
    public class DBConfigTask : ConfigTask
    {
        private string mDatabasePath = "";
        private string mTemplateUrl = "";
        private int mTemplateVersion = 0;
        public Action<string> onDBConfigDone = null;
        /// <summary>
        /// Progress of the single-task DAT download, from 0 to 1; it is set to 1 on both success
        /// and error.
        /// </summary>
        public static float mProgressValue;
        /// <summary>
        /// Mode 2 downloads the database files and template and keeps the task open until
        /// OnTaskDelayFinished; any other value only caches the config text. Set it before
        /// InitTask, which reads it to decide on the delay callback.
        /// </summary>
        public static int Scan_Mode = 1;
        public static int Scan_Split_Mode = 1;
        public static string[] Scan_Subscribes = null;
        protected static string Config_Data_Cache = "";
        protected static string CONFIG_API = "http://" + ConfigTask.IP + "/glcmd";
        protected static string CONFIG_API_COMMON = "&version=" + 2;
        public IEnumerator DownloadTemplate(string name, int version)
        {
            MixDebug.Log("start DownloadTemplate!" + name + version);
            string url = mTaskTable.globalConfig["CMD_ROOT_PATH"] + "/" + name;
            
            //等caching系统加载好!
            while (!Caching.ready)
                yield return null;

            AssetBundle bundle;
            {
                // LoadFromCacheOrDownload reuses Unity's cached bundle for this url and version
                // and downloads only when that version isn't cached; a failure ends the delayed
                // task with -1.
                WWW loader = WWW.LoadFromCacheOrDownload(url, version);
                yield return loader;
                if (loader == null || loader.error != null)
                {
                    if (loader != null)
                        MixDebug.LogError("start DownloadTemplate() error msg:" + url + loader.error);
                    OnTaskDelayFinished(-1, "WWW Error!");
                    yield break;
                }
                bundle = loader.assetBundle;
                loader.Dispose();
            }

            if (bundle == null)
            {
                MixDebug.LogError("Bundle Null!" + url);
                OnTaskDelayFinished(-1, "Bundle Null!");
                yield break;
            }
            MixDebug.Log("begin switch DownloadTemplate()");
            // Only the first asset name in the bundle is loaded, as a GameObject.
            AssetBundleRequest request = bundle.LoadAssetAsync(bundle.GetAllAssetNames()[0], typeof(GameObject));
            yield return request;
            if (request.asset != null)
            {
                // initialize_event builds the scene object from the loaded asset; it is then
                // parented under the task's own object and activated.
                GameObject go = mTaskDesc.initialize_event(request.asset);
                go.transform.SetParent(mTaskDesc.self_event().transform);
                go.SetActive(true);
            } else {
                MixDebug.LogError("Bundle Asset Null!" + url);
            }
            // Unload(false) frees the bundle but keeps objects already created from it; success is
            // reported even when the asset was null.
            bundle.Unload(false);
            OnTaskDelayFinished(0, "Success");
            MixDebug.Log("finsh DownloadTemplate()");
            yield break;
        }
        //1. 根据上一步获得的通用配置 + CONFIG_API -> 获取数据库配置信息
        //2. 拿到数据库的xml和dat路径，开始服务器交互
        //3. 数据库xml和dat的版本记录在 +".version" 文件中
        //5. xml 简单读取下字符串即可，dat由于是断点续传形式，采样文件流读取的方式
        public override void InitTask(TaskDesc desc, MemCache.TaskTable table)
        {
            mTaskDesc = desc;
            mTaskTable = table;
            InitPlatform();
            // The static initial values were computed at type initialization; rebuilding them here
            // picks up the current IP and model API version.
            CONFIG_API = "http://" + ConfigTask.IP + "/glcmd";
            CONFIG_API_COMMON = "&version=" + CoreConfig.GetOne().V.ModelAPIVersion;
            MixDebug.Log("Config API:" + CONFIG_API + ";Config Version:" + CONFIG_API_COMMON);
            {
                //任务1
                configTask = new TaskContent<string>();
                configTask.data = "dbconfig";
                configTask.task = delegate (string id) {
                    InitTaskTable(id);
                    string table_name = "all";
                    // Joins non-empty subscriptions with commas, e.g. {"a", "", "b"} gives "a,b";
                    // if none remain the name falls back to "all".
                    if (Scan_Subscribes != null)
                    {
                        table_name = "";
                        foreach (string sub in Scan_Subscribes)
                        {
                            if (string.IsNullOrEmpty(sub))
                                continue;
                            if (string.IsNullOrEmpty(table_name))
                                table_name = sub;
                            else
                                table_name = table_name + "," + sub;
                        }
                        if (string.IsNullOrEmpty(table_name))
                            table_name = "all";
                    }
                    string dbapi = CONFIG_API + "?company=" + ConfigTask.COMPANY + "&user=" + ConfigTask.USER + "&dbname=" + table_name + "&split_type=" + Scan_Split_Mode + "&platform=" + ConfigTask.PLATFORM + "&dbmode=" + Scan_Mode + CONFIG_API_COMMON;
                    MixDebug.Log("dburl:" + dbapi);
                    string dbjson = HttpHelper.HttpGet(dbapi);
                    // An empty response or a null parse result both pass null, so updateConfigData
                    // falls back to the locally saved file.
                    if (!string.IsNullOrEmpty(dbjson))
                    {
                        JsonData dbConfig = JsonMapper.ToObject(new JsonReader(dbjson));
                        if (dbConfig != null)
                            updateConfigData(table_name, dbConfig);
                        else
                            updateConfigData(table_name, null);
                    }
                    else
                        updateConfigData(table_name, null);
                };

                // In mode 2 this either starts the template coroutine, which reports completion
                // itself, or finishes the delayed task at once when no template URL was found.
                configTask.after = delegate (string data) {
                    MixDebug.Log("After Task");
                    if (Scan_Mode == 2)
                    { //解析模版
                        if (!string.IsNullOrEmpty(mTemplateUrl))
                        {
                            mTaskDesc.coroutine_strint_event(DownloadTemplate, mTemplateUrl, mTemplateVersion);
                        }
                        else
                        {
                            OnTaskDelayFinished(0, "No Template!");
                        }
                    }
                };
                // Only mode 2 installs a delay, handing the completion action to setDelayTask.
                if (Scan_Mode == 2)
                {
                    configTask.delay = delegate (Action<int, string> action) {
                        setDelayTask(action);
                    };
                }
            }
        }

        public override void StartTask()
        {
            RunTask<string>(new List<TaskContent<string>> {
                configTask
            });
        }

        public int getTaskCount()
        {
            // Returns the base class's pending-task count, the same value that picks the DAT
            // download path.
            return mAllToDoTasksCount;
        }

        public void updateConfigData(string configName, JsonData data)
        {
            // Any multi-table request is saved as global.config; a single name such as "all" gives
            // all.config.
            if (configName.Contains(","))
                configName = "global";
            string LocalFilePath = ConfigTask.MOBILE_LOCAL_ROOT_PATH + ConfigTask.LOCAL_FILE_PATH;
            string configpath = LocalFilePath + "/" + configName.ToLower() + ".config";
            MixDebug.Log("start DownLoadText()");
            string configText = "";

            if (data != null)
            {//load Web config
                // Web data is flattened to a count line followed by three lines per entry (xml,
                // dat, template), e.g. two entries give seven lines; the file is overwritten each
                // time.
                int count = data["list"].Count;
                MixDebug.Log("db count:" + count);
                configText = count + "\n";
                for (int i = 0; i < count; i++)
                {
                    configText = configText + (string)data["list"][i]["xml"] + "\n";
                    configText = configText + (string)data["list"][i]["dat"] + "\n";
                    configText = configText + (string)data["list"][i]["template"] + "\n";
                }
                if (!Directory.Exists(LocalFilePath))
                {
                    Directory.CreateDirectory(LocalFilePath);
                }
                File.WriteAllText(configpath, configText);
                MixDebug.Log("db from web:" + configText);
            }
            else
            {//load Local cache config
                // Without web data the last saved file is used; if none exists, configText stays
                // empty and mode 2 does nothing.
                if(File.Exists(configpath))
                {
                    configText = File.ReadAllText(configpath);
                    MixDebug.Log("db from local:" + configText);
                }
            }

            if (Scan_Mode == 2)
            {
                if (!string.IsNullOrEmpty(configText))
                {
                    // Only the first entry's three lines are read here.
                    int pos = 0;
                    string[] resouses = configText.Split('\n');
                    int resouseCount = System.Convert.ToInt32(resouses[pos++]);
                    // A count of 0 or less clears the template URL, so the after step reports "No
                    // Template!".
                    if (resouseCount <= 0)
                    {
                        mTemplateUrl = "";
                        return;
                    }
                    ResouseDesc xmlDesc = getOneLineResouseDesc(resouses[pos++]);
                    ResouseDesc datDesc = getOneLineResouseDesc(resouses[pos++]);
                    ResouseDesc templateDesc = getOneLineResouseDesc(resouses[pos++]);

                    // The XML path is what OnAllTaskFinished passes to onDBConfigDone; the DAT
                    // call's return value isn't kept.
                    mDatabasePath = DownloadDatabaseXML(xmlDesc.Url, xmlDesc.version);
                    DownloadDatabaseDat(datDesc.Url, datDesc.version);
                    mTemplateUrl = templateDesc.Url;
                    mTemplateVersion = templateDesc.version;
                }

            }
            else
            {//cache data, since Config_Data_Cache is a static;
                Config_Data_Cache = configText;
            }
        }

        public override void OnAllTaskFinished()
        {
            // The callback fires only when the XML file exists locally, and before the base class
            // finishes.
            if (!string.IsNullOrEmpty(mDatabasePath) && onDBConfigDone != null)
                onDBConfigDone(mDatabasePath);
            base.OnAllTaskFinished();
        }

        protected ResouseDesc getOneLineResouseDesc(string line)
        {
            // Trim drops a trailing carriage return. A line needs 12 comma-separated fields (7
            // integers, 4 reserve strings, then the URL), or an index or format exception is
            // thrown; a comma inside the URL would cut it short.
            string[] Items = line.Trim().Split(',');
            MixDebug.Log("GetOneLine:" + line);
            ResouseDesc desc = new ResouseDesc();
            desc.version = System.Convert.ToInt32(Items[0]);
            desc.isShow = System.Convert.ToInt32(Items[1]);
            desc.isDownload = System.Convert.ToInt32(Items[2]);
            desc.Type = System.Convert.ToInt32(Items[3]);
            desc.Size = System.Convert.ToInt32(Items[4]);
            desc.MODELID = System.Convert.ToInt32(Items[5]);
            desc.Group = System.Convert.ToInt32(Items[6]);
            desc.Reserve1 = Items[7];
            desc.Reserve2 = Items[8];
            desc.Reserve3 = Items[9];
            desc.Reserve4 = Items[10];
            desc.Url = Items[11];
            return desc;
        }

        protected string DownloadDatabaseXML(string name, int version)
        {
            string url = mTaskTable.globalConfig["CMD_ROOT_PATH"] + "/" + name;
            string LocalFilePath = ConfigTask.MOBILE_LOCAL_ROOT_PATH + ConfigTask.LOCAL_FILE_PATH;
            // The name is appended to the folder without a separator, while the URL joins with
            // "/"; the containment check rejects names such as "../x" that resolve outside the
            // folder.
            string xmlpath = LocalFilePath + name;
            if (!IsInsideFolder(LocalFilePath, xmlpath))
            {
                MixDebug.LogError("DownloadDatabaseXML() invalid name:" + name);
                return "";
            }
            MixDebug.Log("start DownloadDatabaseXML()" + url);
            string Content = "";
            int storageVersion = 0;
            // The cached copy counts only when both the XML and its version file exist; otherwise
            // the stored version is 0 and any positive version triggers a download.
            if (File.Exists(xmlpath) && File.Exists(xmlpath + ".version"))
            {
                Content = File.ReadAllText(xmlpath);
                storageVersion = int.Parse(File.ReadAllText(xmlpath + ".version"));
            }

            // E.g. stored 3 and requested 5 fetches again, while stored 5 keeps the cached file;
            // an empty response leaves the old file, and the version file is written after the
            // content.
            if (storageVersion < version)
            {
                string xml = HttpHelper.HttpGet(url);
                if (!string.IsNullOrEmpty(xml))
                {
                    Content = xml;
                    if (!Directory.Exists(LocalFilePath))
                    {
                        Directory.CreateDirectory(LocalFilePath);
                    }
                    File.WriteAllText(xmlpath, Content);
                    File.WriteAllText(xmlpath + ".version", version + "");
                }
            }
            MixDebug.Log("finsh DownloadDatabaseXML()");
            return File.Exists(xmlpath) ? xmlpath : "";
        }

        protected string DownloadDatabaseDat(string name, int version)
        {

            string url = mTaskTable.globalConfig["CMD_ROOT_PATH"] + "/" + name;
            string datpath = ConfigTask.MOBILE_LOCAL_ROOT_PATH + ConfigTask.LOCAL_FILE_PATH + name;
            if (!IsInsideFolder(ConfigTask.MOBILE_LOCAL_ROOT_PATH + ConfigTask.LOCAL_FILE_PATH, datpath))
            {
                MixDebug.LogError("DownloadDatabaseDat() invalid name:" + name);
                return "";
            }
            MixDebug.Log("start DownloadDatabaseDat()" + url);
            int storageVersion = 0;
            // Only the version file decides whether to download; the DAT file itself isn't
            // checked.
            if (File.Exists(datpath + ".version"))
            {
                storageVersion = int.Parse(File.ReadAllText(datpath + ".version"));
            }
            if (storageVersion < version)
            {
                // Status is read right after the call, so the version is recorded only if the
                // callback has already reported 0.
                if (mAllToDoTasksCount > 1)
                {
                    //阻塞
                    int status = -1;
                    HttpHelper.HttpGetFile(url, datpath, (int e) => { status = e; });
                    if (status == 0)
                        File.WriteAllText(datpath + ".version", version + "");
                }
                else
                {
                    //阻塞
                    mProgressValue = 0f;
                    bool finished = false;
                    HttpHelper.HttpGetFileSync(url, datpath, version,
                        (int v, long cur, long total) => {
                            // Guards against an unknown or zero total; e.g. 512 of 2048 bytes
                            // gives 0.25.
                            mProgressValue = cur * 1f / ((total <= 0) ? 1 : total);
                        },
                        (int v, int f) => {
                            mProgressValue = 1;
                            finished = true;
                        },
                        (int v, int e) => {
                            // The error callback leaves finished false, so no version is written
                            // and a later run retries.
                            mProgressValue = 1;
                        });
                    if (finished)
                        File.WriteAllText(datpath + ".version", version + "");
                }
            }
            MixDebug.Log("finish DownloadDatabaseDat()");
            return "";
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                // Appending a separator keeps "/data/cfg" from matching "/data/cfg2/x"; an empty
                // folder means the current directory, and the ordinal comparison is
                // case-sensitive.
                string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
                string full = Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                // Paths that GetFullPath rejects count as outside.
                return false;
            }
        }
    }
}
