/*
 * Fetches one id's configuration from a remote command API, reconciles each section with a
 * versioned copy cached on local disk, and applies the result to the shared task table and to
 * Unity's render settings. InitTask builds a single task whose closure resets the table's global
 * entries, sends an HTTP GET and passes the JSON reply to setConfigData, which parses it and calls
 * the set* methods in a fixed order with setGlobal first, so later paths use the updated roots.
 * Each set* method compares a ".version" file with the incoming version, writes the new data when
 * it is newer, and otherwise rebuilds the section from the cache or from defaults. setEnv leaves a
 * "reslist=skybox;version" string in configTask.data, and setOnConfigDone splits that shape to
 * apply lighting and queue the skybox load. All settings are static, so every instance shares them
 * and InitPlatform and setGlobal overwrite them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.Rendering;

using System.IO;


using System.Xml.Serialization;
using LitJson;



namespace TaskQueue
{
    /* -------------------------(begin)config task -------------------------- */
    public class ConfigTask : ISuccessorTask
	{


        /// <summary>
        /// Static defaults shared by every ConfigTask instance; InitPlatform replaces the host,
        /// company and user, and setGlobal can replace any of them from server meta entries.
        /// </summary>
        protected static string IP = "www.models.example";
        protected static string DIR = "/models";
        protected static string COMPANY = "ralrato";
        protected static string USER = "private";
        protected static string DIR_NAME = "unity_models";
        protected static string MODELDIR = "unity_models";
        protected static string VIDEODIR = "unity_videos";
        protected static string IMAGEDIR = "unity_images";
        protected static string WEBDIR = "unity_websites";
        protected static string TEXTDIR = "unity_texts";

        /// <summary>
        /// Derived URLs built from the defaults when the type initializes; they are not updated
        /// automatically, so InitPlatform and setGlobal rebuild them whenever IP, DIR, COMPANY or
        /// USER change.
        /// </summary>
        protected static string WEB_ROOT = "http://" + IP + DIR;
        protected static string ROOT_PATH = "http://" + IP + DIR + "/" + COMPANY + "/" + USER;


        /// <summary>
        /// Local folders appended to MOBILE_LOCAL_ROOT_PATH and followed by the id and "/", so the
        /// leading and trailing slashes matter: a root of "/data/app" and id "42" give
        /// "/data/app/gxg/singar/42/".
        /// </summary>
        protected static string LOCAL_CACHE_PATH = "/gxg/caches/";
        protected static string LOCAL_FILE_PATH = "/gxg/singar/";
        /// <summary>
        /// Empty until InitPlatform assigns Application.persistentDataPath; before that the cache
        /// paths begin with LOCAL_FILE_PATH alone.
        /// </summary>
        protected static string MOBILE_LOCAL_ROOT_PATH = "";

        /// <summary>
        /// Platform segment used both in the request query and in the remote folder path that
        /// setConfigData builds.
        /// </summary>
        protected static string PLATFORM = "x64";

        /// <summary>
        /// CMD_API_COMMON is appended directly after the id parameter of the request, so it must
        /// begin with '&amp;'.
        /// </summary>
        protected static string CMD_API = "http://" + IP + "/cmd";
        protected static string CMD_API_COMMON = "&version=2";

        /// <summary>
        /// The single unit of work handed to RunTask: its data starts as the id and is later
        /// overwritten by setEnv with the environment string consumed in setOnConfigDone.
        /// </summary>
        protected TaskContent<string> configTask;

        /// <summary>
        /// Does no setup; fields are filled in InitTask, which must run before StartTask.
        /// </summary>
        public ConfigTask()
        {
        }


        /// <summary>
        /// Copies host, company, user and API version from CoreConfig into the statics, rebuilds
        /// every derived URL from them, and picks the platform name.
        /// </summary>
        protected void InitPlatform()
        {
            COMPANY = CoreConfig.GetOne().V.CompanyDir;
            USER = CoreConfig.GetOne().V.UserDir;
            IP = CoreConfig.GetOne().V.ModelUrl.Replace("http://", "");
            CMD_API = "http://" + IP + "/cmd";
            WEB_ROOT = "http://" + IP + DIR;
            ROOT_PATH = "http://" + IP + DIR + "/" + COMPANY + "/" + USER;
            CMD_API_COMMON = "&version=" + CoreConfig.GetOne().V.ModelAPIVersion;
            MixDebug.Log("company:" + COMPANY + ";user:" + USER + ";api:" + CMD_API_COMMON + ";IP:" + IP);
            // Only the iOS, Android and Windows player runtimes have their own names; every other
            // runtime, editors included, is reported as "webgl".
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                PLATFORM = "ios";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                PLATFORM = "android";
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                PLATFORM = "x64";
            }
            else
            {
                PLATFORM = "webgl";
            }
            // Root for every local cache path built by the set* methods.
            MOBILE_LOCAL_ROOT_PATH = Application.persistentDataPath;


        }

        /// <summary>
        /// Clears the table's global entries and refills them from the current statics plus per-id
        /// paths, so values from an earlier id do not remain; with no table it returns without
        /// changes. For ROOT_PATH "R" and id "42", CMD_MODEL_PATH becomes "R/42/unity_models".
        /// setGlobal later overwrites these keys, so this must run first.
        /// </summary>
        protected void InitTaskTable(string id)
        {
            if (mTaskTable == null)
            {
                return;
            }
            // Starting version; setGlobal replaces it with the server's version when global data
            // arrives.
            mTaskTable.version = 1;
            mTaskTable.globalConfig.Clear();
            mTaskTable.globalConfig.Add("CMD_IP", IP);
            mTaskTable.globalConfig.Add("CMD_DIR", DIR);
            mTaskTable.globalConfig.Add("CMD_COMPANY", COMPANY);
            mTaskTable.globalConfig.Add("CMD_USER", USER);
            mTaskTable.globalConfig.Add("CMD_ID", id);
            mTaskTable.globalConfig.Add("CMD_PLATFORM", PLATFORM);
            mTaskTable.globalConfig.Add("CMD_WEB_ROOT", WEB_ROOT);
            mTaskTable.globalConfig.Add("CMD_ROOT_PATH", ROOT_PATH);
            mTaskTable.globalConfig.Add("CMD_MODEL_DIR", MODELDIR);
            mTaskTable.globalConfig.Add("CMD_VIDEO_DIR", VIDEODIR);
            mTaskTable.globalConfig.Add("CMD_IMAGE_DIR", IMAGEDIR);
            mTaskTable.globalConfig.Add("CMD_TEXT_DIR", TEXTDIR);
            mTaskTable.globalConfig.Add("CMD_WEBSITE_DIR", WEBDIR);
            mTaskTable.globalConfig.Add("CMD_LOCAL_FILE_PATH", LOCAL_FILE_PATH);
            mTaskTable.globalConfig.Add("CMD_MODEL_PATH", ROOT_PATH + "/" + id + "/" + MODELDIR);
            mTaskTable.globalConfig.Add("CMD_VIDEO_PATH", ROOT_PATH + "/" + id + "/" + VIDEODIR);
            mTaskTable.globalConfig.Add("CMD_IMAGE_PATH", ROOT_PATH + "/" + id + "/" + IMAGEDIR);
            mTaskTable.globalConfig.Add("CMD_WEBSITE_PATH", ROOT_PATH + "/" + id + "/" + WEBDIR);
            mTaskTable.globalConfig.Add("CMD_TEXT_PATH", ROOT_PATH + "/" + id + "/" + TEXTDIR);
            mTaskTable.globalConfig.Add("CMD_LOCAL_CACHE_PATH", LOCAL_CACHE_PATH);
        }

        /// <summary>
        /// Coroutine that loads a skybox material from an asset bundle described as "url;version",
        /// for example "S;5" gives url "S" and version 5. Input without ';' ends at once, and a
        /// non-numeric version makes int.Parse throw.
        /// </summary>
        protected IEnumerator LoadSkybox(string data)
        {
            if (!data.Contains(";"))
            {
                yield break;
            }
            string env = data.Split(';')[0];
            int version = int.Parse(data.Split(';')[1]);
            // Unity reuses a cached bundle for this url when its cached version matches; a higher
            // version downloads again.
            WWW loader = WWW.LoadFromCacheOrDownload(env, version);
            yield return loader;
            AssetBundle skyboxAssetBundle = loader.assetBundle;
            if (skyboxAssetBundle == null)
            {
                yield break;
            }
            // The first asset in the bundle is loaded as a Material and copied into a new Material
            // before being assigned as the scene skybox.
            RenderSettings.skybox = new Material(skyboxAssetBundle.LoadAsset(skyboxAssetBundle.GetAllAssetNames()[0], typeof(Material)) as Material);
            // Writes ambientIntensity up by 0.001 and then back down, so the property is set twice
            // and ends at roughly its previous value.
            RenderSettings.ambientIntensity = (RenderSettings.ambientIntensity + 0.001f);
            RenderSettings.ambientIntensity = (RenderSettings.ambientIntensity - 0.001f);
            // Unload(false) releases the bundle but keeps objects already loaded from it, so the
            // copied skybox material stays valid.
            skyboxAssetBundle.Unload(false);

        }


        /// <summary>
        /// Parses one resource line of twelve comma-separated fields: seven integers (version,
        /// show, download, type, size, model id, group), four reserve strings and a url. Fewer
        /// fields throw IndexOutOfRangeException and non-numeric integer fields make Convert throw.
        /// Types 0 and 1 go to the scene's front list; every other type goes to the back list, so
        /// "1,1,0,3,…" lands in backLists.
        /// </summary>
        protected void AddOneLineToTable(SceneData scene, string line)
        {
            // Trim removes the trailing whitespace, such as '\r', that a line split only on '\n'
            // can keep.
            string[] splitValues = line.Trim().Split(',');
            MixDebug.Log("AddOneLineToTable:"+line);
            ResouseDesc res = new ResouseDesc();
            res.version = Convert.ToInt32(splitValues[0]);
            res.isShow = Convert.ToInt32(splitValues[1]);
            res.isDownload = Convert.ToInt32(splitValues[2]);
            res.Type = Convert.ToInt32(splitValues[3]);
            res.Size = Convert.ToInt32(splitValues[4]);
            res.MODELID = Convert.ToInt32(splitValues[5]);
            res.Group = Convert.ToInt32(splitValues[6]);
            res.Reserve1 = splitValues[7];
            res.Reserve2 = splitValues[8];
            res.Reserve3 = splitValues[9];
            res.Reserve4 = splitValues[10];
            res.Url = splitValues[11];

            int type = res.Type;
            if (type == 0 || type == 1)
            {
                scene.frontLists.Add(res);
                return;
            }
            scene.backLists.Add(res);
        }


        /// <summary>
        /// Merges the server's meta entries into the table and statics, then rebuilds the roots and
        /// per-id paths; null data yields a fresh GlobalData carrying the table's current version
        /// and no meta. Known keys are overwritten, unknown keys are added as they are, and
        /// duplicate keys leave the last value. The type bits then choose DIR_NAME, which
        /// setConfigData uses in the remote folder path.
        /// </summary>
        protected GlobalData setGlobal(GlobalData data, int type, string id)
        {
            if (data != null)
            {
                mTaskTable.version = data.version;

                if (data.meta != null && data.meta.Count > 0)
                {
                    // Explicit root overrides are only collected here and applied after the loop,
                    // so they win over the rebuilt defaults whatever order the meta entries arrive
                    // in.
                    string aliRootPath = "";
                    string webRootPath = "";
                    foreach (ConfigMeta config in data.meta)
                    {
                        if (mTaskTable.globalConfig.ContainsKey(config.key))
                        {
                            mTaskTable.globalConfig[config.key] = config.value;
                            if (config.key == "CMD_IP")            //特殊处理 因为这些是全局变量 具体设置 还是走下面路经
                            {
                                IP = config.value;
                            }
                            else if (config.key == "CMD_DIR")
                            {
                                DIR = config.value;
                            }
                            else if (config.key == "CMD_COMPANY")
                            {
                                COMPANY = config.value;
                            }
                            else if (config.key == "CMD_USER")
                            {
                                USER = config.value;

                            }
                            else if (config.key == "CMD_MODEL_DIR")
                            {
                                MODELDIR = config.value;
                            }
                            else if (config.key == "CMD_VIDEO_DIR")
                            {
                                VIDEODIR = config.value;
                            }
                            else if (config.key == "CMD_IMAGE_DIR")
                            {
                                IMAGEDIR = config.value;
                            }
                            else if (config.key == "CMD_TEXT_DIR")
                            {
                                TEXTDIR = config.value;
                            }
                            else if (config.key == "CMD_WEBSITE_DIR")
                            {
                                WEBDIR = config.value;
                            }
                            else if (config.key == "CMD_WEB_ROOT")
                            {
                                webRootPath = config.value;
                            }
                            else if (config.key == "CMD_ROOT_PATH")
                            {
                                aliRootPath = config.value;
                            }
                            else if (config.key == "CMD_LOCAL_FILE_PATH")
                            {
                                // A local path containing a ".." segment is rejected: the static
                                // keeps its old value and the table entry written above is set
                                // back to it.
                                if (!HasParentSegment(config.value))
                                {
                                    LOCAL_FILE_PATH = config.value;
                                }
                                else
                                {
                                    mTaskTable.globalConfig[config.key] = LOCAL_FILE_PATH;
                                }
                            }
                            else if (config.key == "CMD_LOCAL_CACHE_PATH")
                            {
                                if (!HasParentSegment(config.value))
                                {
                                    LOCAL_CACHE_PATH = config.value;
                                }
                                else
                                {
                                    mTaskTable.globalConfig[config.key] = LOCAL_CACHE_PATH;
                                }
                            }
                        }
                        else
                        {
                            mTaskTable.globalConfig.Add(config.key, config.value);
                        }
                    }
                    // Rebuilt once after the loop, so host, directory, company and user changes
                    // combine no matter which entry came first.
                    WEB_ROOT = "http://" + IP + DIR;
                    ROOT_PATH = "http://" + IP + DIR + "/" + COMPANY + "/" + USER;

                    MixDebug.Log("Root Path:" + ROOT_PATH);
                    // A non-empty CMD_ROOT_PATH replaces the rebuilt ROOT_PATH completely,
                    // including the company and user parts.
                    if (!string.IsNullOrEmpty(aliRootPath))
                    {
                        ROOT_PATH = aliRootPath;
                    }

                    if (!string.IsNullOrEmpty(webRootPath))
                    {
                        WEB_ROOT = webRootPath;
                    }

                    // Per-id paths are recomputed from the final root and folder names so they
                    // match any overrides applied above.
                    mTaskTable.globalConfig["CMD_ROOT_PATH"] = ROOT_PATH;
                    mTaskTable.globalConfig["CMD_MODEL_PATH"] = ROOT_PATH + "/" + id + "/" + MODELDIR;
                    mTaskTable.globalConfig["CMD_VIDEO_PATH"] = ROOT_PATH + "/" + id + "/" + VIDEODIR;
                    mTaskTable.globalConfig["CMD_IMAGE_PATH"] = ROOT_PATH + "/" + id + "/" + IMAGEDIR;
                    mTaskTable.globalConfig["CMD_WEBSITE_PATH"] = ROOT_PATH + "/" + id + "/" + WEBDIR;
                    mTaskTable.globalConfig["CMD_TEXT_PATH"] = ROOT_PATH + "/" + id + "/" + TEXTDIR;
                    mTaskTable.globalConfig["CMD_LOCAL_CACHE_PATH"] = LOCAL_CACHE_PATH;

                }

            }
            else
            {
                data = new GlobalData();
                data.version = mTaskTable.version;
                data.meta = null;
            }

            // DIR_NAME defaults to the model folder and is replaced by the first set bit in the
            // order 1, 2, 4, 8: type 6 has bits 2 and 4 and gives VIDEODIR, and type 0 keeps
            // MODELDIR.
            DIR_NAME = MODELDIR;
            if ((type & 1) != 0)
            {
                DIR_NAME = MODELDIR;
            }
            else if ((type & 2) != 0)
            {
                DIR_NAME = VIDEODIR;
            }
            else if ((type & 4) != 0)
            {
                DIR_NAME = IMAGEDIR;
            }
            else if ((type & 8) != 0)
            {
                DIR_NAME = WEBDIR;
            }
            else if ((type & 22) != 0)
            {
                // Bits 2 and 4 of this mask were already ruled out above, so this branch is taken
                // only when bit 16 is set.
                DIR_NAME = TEXTDIR;
            }
            return data;
        }

        /// <summary>
        /// Splits on both '/' and '\\' and trims each segment, so "a/../b" and "a\\ .. \\b" return
        /// true while "a/..b" returns false; null or empty input returns false.
        /// </summary>
        private static bool HasParentSegment(string path)
        {
            return !string.IsNullOrEmpty(path) && path.Split('/', '\\').Any(s => s.Trim() == "..");
        }

        /// <summary>
        /// Reconciles the environment section with env.config, skybox.config and env.config.version
        /// under the id's local folder. The cache is read only when env.config and its version file
        /// both exist; a strictly newer incoming version with a non-empty reslist replaces all
        /// three files. Otherwise an EnvData is built from the cache. Either way configTask.data
        /// gets "reslist=skybox;version", or "reslist=" when there is no skybox.
        /// </summary>
        protected EnvData setEnv(EnvData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "env.config";
            string skybox_file_path = FILE_ROOT_PATH + "skybox.config";

            string reslist_str = "";
            string skybox_str = "";
            int currentVersion = 0;

            if (File.Exists(env_file_path) && File.Exists(env_file_path + ".version"))
            {
                reslist_str = File.ReadAllText(env_file_path);
                skybox_str = File.ReadAllText(skybox_file_path);
                currentVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            // A strictly newer version is required, so an equal version keeps the cached text; a
            // newer version with an empty reslist returns the incoming data but keeps the cached
            // strings for configTask.data.
            if (data != null && currentVersion < data.version)
            {
                string newreslist_str = data.reslist;
                if (!string.IsNullOrEmpty(newreslist_str))
                {
                    reslist_str = newreslist_str;
                    skybox_str = data.skybox;

                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }

                    File.WriteAllText(env_file_path, reslist_str);
                    File.WriteAllText(skybox_file_path, skybox_str);
                    // The version file is the marker every later read checks together with
                    // env.config, so it must be rewritten along with the content.
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }
            }
            else
            {
                data = new EnvData();
                data.version = currentVersion;
                data.reslist = reslist_str;
                data.skybox = skybox_str;
            }

            if (!string.IsNullOrEmpty(skybox_str))
            {
                // With reslist "R", skybox "S" and version 5 this gives "R=S;5", which
                // setOnConfigDone splits at '=' and LoadSkybox splits at ';'.
                configTask.data = reslist_str + "=" + skybox_str + ";" + data.version;
            }
            else
            {
                configTask.data = reslist_str + "=";
            }
            return data;
        }

        /// <summary>
        /// Reconciles the scene placement section with MainScene.txt and its version file, in the
        /// same way as setEnv. The cached text holds five ';'-separated fields: scene name, object
        /// name, position, rotation and scale. Fewer fields throw when they are read back. With no
        /// cache, it returns empty names, zero position and rotation, and unit scale.
        /// </summary>
        protected XmlData setXml(XmlData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "MainScene.txt";
            int currentVersion = 0;
            string lastconfig_xml_str = "";
            if (File.Exists(env_file_path) && File.Exists(env_file_path + ".version"))
            {
                lastconfig_xml_str = File.ReadAllText(env_file_path);
                currentVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            if (data != null && currentVersion < data.version)
            {
                // Incoming data is serialized with its own toString and written only when that
                // text is non-empty; the incoming object is returned unchanged.
                lastconfig_xml_str = data.toString();
                if (!string.IsNullOrEmpty(lastconfig_xml_str))
                {
                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }
                    File.WriteAllText(env_file_path, lastconfig_xml_str);
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }
            }
            else
            {
                data = new XmlData();
                data.version = currentVersion;
                if (!string.IsNullOrEmpty(lastconfig_xml_str))
                {
                    int index = 0;
                    string[] xmlvalues = lastconfig_xml_str.Split(';');
                    data.scenename = xmlvalues[index++];
                    data.objectname = xmlvalues[index++];
                    data.position = xmlvalues[index++];
                    data.rotation = xmlvalues[index++];
                    data.scale = xmlvalues[index++];
                }
                else
                {
                    data.scenename = "";
                    data.objectname = "";
                    data.position = "0,0,0";
                    data.rotation = "0,0,0";
                    data.scale = "1,1,1";
                }
            }
            return data;
        }

        /// <summary>
        /// Reconciles the camera section with camera.txt in the same newer-version-wins way. The
        /// cached fields, separated by ';', are ar_posz, m3d_field, m3d_position, m3d_rotation and
        /// m3d_scale. Without a cache the defaults are "0", "80", zero vectors and unit scale.
        /// </summary>
        protected CameraData setCamera(CameraData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "camera.txt";
            int currentVersion = 0;
            string cameraconfig_xml_str = "";
            if (File.Exists(env_file_path) && File.Exists(env_file_path + ".version"))
            {
                cameraconfig_xml_str = File.ReadAllText(env_file_path);
                currentVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            if (data != null && currentVersion < data.version)
            {
                cameraconfig_xml_str = data.toString();
                if (!string.IsNullOrEmpty(cameraconfig_xml_str))
                {
                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }
                    File.WriteAllText(env_file_path, cameraconfig_xml_str);
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }
            }
            else
            {
                data = new CameraData();
                data.version = currentVersion;
                if (!string.IsNullOrEmpty(cameraconfig_xml_str))
                {
                    int index = 0;
                    string[] values = cameraconfig_xml_str.Split(';');
                    data.ar_posz = values[index++];
                    data.m3d_field = values[index++];
                    data.m3d_position = values[index++];
                    data.m3d_rotation = values[index++];
                    data.m3d_scale = values[index++];
                }
                else
                {
                    data.ar_posz = "0";
                    data.m3d_field = "80";
                    data.m3d_position = "0,0,0";
                    data.m3d_rotation = "0,0,0";
                    data.m3d_scale = "1,1,1";
                }
            }
            return data;
        }

        /// <summary>
        /// Reconciles the content type, a single integer stored as text in content.txt. Only the
        /// version file's existence is checked before both files are read. Without a cache the type
        /// defaults to 1. The type is a bit set: setGlobal uses it to pick DIR_NAME and
        /// setOnConfigDone tests bit 1 to apply the environment.
        /// </summary>
        protected ContentData setContent(ContentData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "content.txt";
            int currentVersion = 0;

            int datatype = 1;
            if (File.Exists(env_file_path + ".version"))
            {
                datatype = int.Parse(File.ReadAllText(env_file_path).Trim());
                currentVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            if (data != null && currentVersion < data.version)
            {
                // An int always formats to a non-empty string, so a newer incoming version is
                // always written.
                string newconfig_xml_str = data.type.ToString();

                if (!string.IsNullOrEmpty(newconfig_xml_str))
                {
                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }
                    File.WriteAllText(env_file_path, newconfig_xml_str);
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }
            }
            else
            {
                data = new ContentData();
                data.version = currentVersion;
                data.type = datatype;
            }

            return data;

        }

        /// <summary>
        /// Reconciles the scene list in platform.config and parses it into the table's per-id scene
        /// cache. The text is '\n'-separated: package type, group count, then for each group a
        /// title and a scene count, and for each scene its name, a line count N and N resource
        /// lines. For example "1\n1\nG\n2\nA\n1\nr\nB\n1\nr" gives type 1 and one group G; scene A
        /// parses one resource and scene B skips one line. Empty text raises the download-failure
        /// event instead.
        /// </summary>
        protected PlatformData setPlatform(PlatformData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "/platform.config";
            MixDebug.Log("start DownLoadText()");
            string platform_str = "";
            int currentPlatVersion = 0;
            if (File.Exists(env_file_path) && File.Exists(env_file_path + ".version"))
            {
                platform_str = File.ReadAllText(env_file_path);
                currentPlatVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            if (data != null && currentPlatVersion < data.version)
            {
                string newconfig_xml_str = data.toString();

                if (!string.IsNullOrEmpty(newconfig_xml_str))
                {
                    // Only here does the incoming text replace the cached string; when the
                    // incoming version is not newer, the cached text is parsed below.
                    platform_str = newconfig_xml_str;
                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }
                    File.WriteAllText(env_file_path, platform_str);
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }

            }
            else
            {
                data = new PlatformData();
                data.count = 0;
                data.version = currentPlatVersion;
                data.scenes = new List<SceneData>();
                data.type = 0;  //0本地文件 1阿里云
            }
            MixDebug.Log("finsh DownLoadText()");
            if (!string.IsNullOrEmpty(platform_str))
            {
                int index = 0;
                string[] values = platform_str.Split('\n');
                int type = Convert.ToInt32(values[index++]);
                // The package type is stored as text under CONFIG_PACKAGE_TYPE, added on first use
                // and overwritten afterwards.
                if (mTaskTable.globalConfig.ContainsKey("CONFIG_PACKAGE_TYPE"))
                {
                    mTaskTable.globalConfig["CONFIG_PACKAGE_TYPE"] = type.ToString();
                }
                else
                {
                    mTaskTable.globalConfig.Add("CONFIG_PACKAGE_TYPE", type.ToString());
                }
                int groupCount = Convert.ToInt32(values[index++]);
                // Each parse resets the id's cache position to 0 and its switchType to 1.
                var cache = mTaskTable.getCacheOrNew(id);
                cache.curIdx = 0;
                cache.switchType = 1;
                for (int i = 0; i < groupCount; i++)
                {
                    string title = values[index++];
                    int sceneCount = Convert.ToInt32(values[index++]);
                    for (int sceneIndex = 0; sceneIndex < sceneCount; sceneIndex++)
                    {
                        string content = values[index++];
                        // Lists are cleared before filling, so a scene object returned again for
                        // the same id and name does not keep resources from an earlier parse.
                        var sceneData = mTaskTable.getSceneOrNew(id, content);
                        sceneData.parentSceneName = title;
                        sceneData.status = 1;
                        sceneData.sceneType = type;
                        sceneData.frontLists.Clear();
                        sceneData.backLists.Clear();
                        // Only the first scene of each group gets its resource lines parsed; later
                        // scenes keep empty lists but still need their count line so the index
                        // skips their resource lines.
                        if (sceneIndex == 0)
                        {
                            int res_count = Convert.ToInt32(values[index++]);
                            for (int r = 0; r < res_count; r++)
                            {
                                AddOneLineToTable(sceneData, values[index++]);
                            }
                        }
                        else
                        {
                            int skipCount = Convert.ToInt32(values[index++]);
                            index += skipCount;    //ignore all other scene.
                        }
                    }
                }
            }
            else
            {
                MixDebug.LogError("Empty List!");
                // With no list at all, the package type falls back to 0.
                mTaskTable.globalConfig["CONFIG_PACKAGE_TYPE"] = "0"; //默认 本地文件
                if (mTaskDesc.downFail_event != null)
                {
                    // The handler is queued through TaskLoom.QueueOnMainThread, so it runs on the
                    // main thread rather than on the thread running the task closure.
                    TaskLoom.QueueOnMainThread(() =>
                    {
                        mTaskDesc.downFail_event(id, 1, "no cache,no web connected");
                    });
                }
            }
            return data;
        }


        /// <summary>
        /// Reconciles image.config in the same newer-version-wins way. The cached text is
        /// "type;names;urls" with names and urls as parallel comma-separated lists, so
        /// "0;a,b;u1,u2" gives two names and two urls. With no cache it returns type 0 and empty
        /// lists.
        /// </summary>
        protected ImageData setImageData(ImageData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "/image.config";
            string lastconfig_xml_str = "";
            int currentVersion = 0;
            if (File.Exists(env_file_path) && File.Exists(env_file_path + ".version"))
            {
                lastconfig_xml_str = File.ReadAllText(env_file_path);
                currentVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            if (data != null && currentVersion < data.version)
            {
                string newconfig_xml_str = data.toString();
                if (!string.IsNullOrEmpty(newconfig_xml_str))
                {
                    lastconfig_xml_str = newconfig_xml_str;

                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }

                    File.WriteAllText(env_file_path, lastconfig_xml_str);
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }
            }
            else
            {
                data = new ImageData();

                if (!string.IsNullOrEmpty(lastconfig_xml_str))
                {
                    int index = 0;
                    string[] values = lastconfig_xml_str.Split(';');
                    data.imagetype = int.Parse(values[index++]);
                    // Splitting a non-empty field always yields at least one element, so an empty
                    // names field inside a cached string gives a list with one empty name.
                    data.names = new List<string>(values[index++].Split(','));
                    data.urls = new List<string>(values[index++].Split(','));
                }
                else
                {
                    data.version = currentVersion;
                    data.imagetype = 0;
                    data.names = new List<string>();
                    data.urls = new List<string>();
                }
            }

            return data;
        }

        /// <summary>
        /// Same cache handling and "type;names;urls" layout as setImageData, stored in
        /// video.config.
        /// </summary>
        protected VideoData setVideoData(VideoData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "/video.config";
            string lastconfig_xml_str = "";
            int currentVersion = 0;
            if (File.Exists(env_file_path) && File.Exists(env_file_path + ".version"))
            {
                lastconfig_xml_str = File.ReadAllText(env_file_path);
                currentVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            if (data != null && currentVersion < data.version)
            {
                string newconfig_xml_str = data.toString();
                if (!string.IsNullOrEmpty(newconfig_xml_str))
                {
                    lastconfig_xml_str = newconfig_xml_str;

                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }

                    File.WriteAllText(env_file_path, lastconfig_xml_str);
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }
            }
            else
            {
                data = new VideoData();

                if (!string.IsNullOrEmpty(lastconfig_xml_str))
                {
                    int index = 0;
                    string[] values = lastconfig_xml_str.Split(';');
                    data.imagetype = int.Parse(values[index++]);
                    data.names = new List<string>(values[index++].Split(','));
                    data.urls = new List<string>(values[index++].Split(','));
                }
                else
                {
                    data.version = currentVersion;
                    data.imagetype = 0;
                    data.names = new List<string>();
                    data.urls = new List<string>();
                }
            }

            return data;
        }

        /// <summary>
        /// Same cache handling and "type;names;urls" layout as setImageData, stored in
        /// voice.config.
        /// </summary>
        protected VoiceData setVoiceData(VoiceData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "/voice.config";
            string lastconfig_xml_str = "";
            int currentVersion = 0;
            if (File.Exists(env_file_path) && File.Exists(env_file_path + ".version"))
            {
                lastconfig_xml_str = File.ReadAllText(env_file_path);
                currentVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            if (data != null && currentVersion < data.version)
            {
                string newconfig_xml_str = data.toString();
                if (!string.IsNullOrEmpty(newconfig_xml_str))
                {
                    lastconfig_xml_str = newconfig_xml_str;

                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }

                    File.WriteAllText(env_file_path, lastconfig_xml_str);
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }
            }
            else
            {
                data = new VoiceData();

                if (!string.IsNullOrEmpty(lastconfig_xml_str))
                {
                    int index = 0;
                    string[] values = lastconfig_xml_str.Split(';');
                    data.imagetype = int.Parse(values[index++]);
                    data.names = new List<string>(values[index++].Split(','));
                    data.urls = new List<string>(values[index++].Split(','));
                }
                else
                {
                    data.version = currentVersion;
                    data.imagetype = 0;
                    data.names = new List<string>();
                    data.urls = new List<string>();
                }
            }


            return data;
        }

        /// <summary>
        /// Same cache handling and "type;names;urls" layout as setImageData, stored in text.config.
        /// </summary>
        protected TextData setTextData(TextData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "/text.config";
            string lastconfig_xml_str = "";
            int currentVersion = 0;
            if (File.Exists(env_file_path) && File.Exists(env_file_path + ".version"))
            {
                lastconfig_xml_str = File.ReadAllText(env_file_path);
                currentVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            if (data != null && currentVersion < data.version)
            {
                string newconfig_xml_str = data.toString();
                if (!string.IsNullOrEmpty(newconfig_xml_str))
                {
                    lastconfig_xml_str = newconfig_xml_str;

                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }

                    File.WriteAllText(env_file_path, lastconfig_xml_str);
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }
            }
            else
            {
                data = new TextData();

                if (!string.IsNullOrEmpty(lastconfig_xml_str))
                {
                    int index = 0;
                    string[] values = lastconfig_xml_str.Split(';');
                    data.imagetype = int.Parse(values[index++]);
                    data.names = new List<string>(values[index++].Split(','));
                    data.urls = new List<string>(values[index++].Split(','));
                }
                else
                {
                    data.version = currentVersion;
                    data.imagetype = 0;
                    data.names = new List<string>();
                    data.urls = new List<string>();
                }
            }

            return data;
        }

        /// <summary>
        /// Reconciles website.config, whose cached text is "webtype;title;url". Without a cache it
        /// returns type 0 with an empty title and url.
        /// </summary>
        protected WebsiteData setWebsiteData(WebsiteData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "/website.config";
            string lastconfig_xml_str = "";
            int currentVersion = 0;
            if (File.Exists(env_file_path) && File.Exists(env_file_path + ".version"))
            {
                lastconfig_xml_str = File.ReadAllText(env_file_path);
                currentVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            if (data != null && currentVersion < data.version)
            {
                string newconfig_xml_str = data.toString();
                if (!string.IsNullOrEmpty(newconfig_xml_str))
                {
                    lastconfig_xml_str = newconfig_xml_str;

                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }

                    File.WriteAllText(env_file_path, lastconfig_xml_str);
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }
            }
            else
            {
                data = new WebsiteData();
                if (!string.IsNullOrEmpty(lastconfig_xml_str))
                {
                    int index = 0;
                    string[] values = lastconfig_xml_str.Split(';');
                    data.webtype = int.Parse(values[index++]);
                    data.title = values[index++];
                    data.url = values[index++];
                }
                else
                {
                    data.version = currentVersion;
                    data.webtype = 0;
                    data.title = "";
                    data.url = "";
                }
            }

            return data;
        }

        /// <summary>
        /// Reconciles material.config. The cached text has seven ';'-separated fields: version,
        /// then comma lists of part types, item names, images, materials, part titles and per-part
        /// item counts. Items are stored back to back, so the counts split the names, images and
        /// materials lists into parts. A part with count 0 is skipped but keeps its numbering.
        /// Cached data gets mattype 600, and the empty default gets 601.
        /// </summary>
        protected MaterialData setMaterialData(MaterialData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "/material.config";
            string lastconfig_xml_str = "";
            int currentVersion = 0;
            if (File.Exists(env_file_path) && File.Exists(env_file_path + ".version"))
            {
                lastconfig_xml_str = File.ReadAllText(env_file_path);
                currentVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            if (data != null && currentVersion < data.version)
            {
                string newconfig_xml_str = data.toString();
                if (!string.IsNullOrEmpty(newconfig_xml_str))
                {
                    lastconfig_xml_str = newconfig_xml_str;

                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }

                    File.WriteAllText(env_file_path, lastconfig_xml_str);
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }
            }
            else
            {
                data = new MaterialData();

                if (!string.IsNullOrEmpty(lastconfig_xml_str))
                {
                    int index = 0;
                    string[] values = lastconfig_xml_str.Split(';');
                    // In this branch the version comes from the first field of the cached text
                    // itself, not from the version file.
                    data.version = int.Parse(values[index++]);
                    data.mattype = 600;
                    data.parts = new List<MaterialData.PartData>();
                    string[] types = new string[0];
                    string[] names = new string[0];
                    string[] imgs = new string[0];
                    string[] mats = new string[0];
                    string[] titles = new string[0];
                    string[] counts = new string[0];

                    string typeLine = values[index++];
                    string nameLine = values[index++];
                    string imgLine = values[index++];
                    string matsLine = values[index++];
                    string titleLine = values[index++];
                    string countLine = values[index++];

                    // An empty field leaves its array empty instead of holding one empty string;
                    // with no counts, no parts are produced.
                    if (!string.IsNullOrEmpty(typeLine))
                    {
                        types = typeLine.Split(',');
                    }
                    if (!string.IsNullOrEmpty(nameLine))
                    {
                        names = nameLine.Split(',');
                    }
                    if (!string.IsNullOrEmpty(imgLine))
                    {
                        imgs = imgLine.Split(',');
                    }
                    if (!string.IsNullOrEmpty(matsLine))
                    {
                        mats = matsLine.Split(',');
                    }
                    if (!string.IsNullOrEmpty(titleLine))
                    {
                        titles = titleLine.Split(',');
                    }
                    if (!string.IsNullOrEmpty(countLine))
                    {
                        counts = countLine.Split(',');
                    }

                    // offset is the index of the current part's first item: for counts "2,0,3",
                    // part_1 takes items 0 and 1, the second part is skipped, and part_3 takes
                    // items 2 to 4 because the offset becomes 2 + 0.
                    int offset = 0;
                    for (int i = 0; i < counts.Length; i++)
                    {
                        int count = int.Parse(counts[i]);
                        if (i > 0)
                        {
                            offset += int.Parse(counts[i - 1]);
                        }
                        if (count > 0)
                        {
                            MaterialData.PartData part = new MaterialData.PartData();
                            // Part type and title are indexed by part position i, while names,
                            // images and materials are indexed by the running item position j.
                            part.type = int.Parse(types[i]);
                            part.name = "part_" + (i + 1);
                            part.title = titles[i];
                            part.mats = new List<MaterialData.MaterialItem>();
                            for (int j = offset; j < offset + count; j++)
                            {
                                MaterialData.MaterialItem mat_item = new MaterialData.MaterialItem();
                                mat_item.name = names[j];
                                mat_item.img = imgs[j];
                                mat_item.mat = mats[j];
                                part.mats.Add(mat_item);
                            }
                            data.parts.Add(part);
                        }
                    }
                }
                else
                {
                    data.version = currentVersion;
                    data.mattype = 601;
                    data.parts = new List<MaterialData.PartData>();
                }
            }

            return data;
        }


        /// <summary>
        /// Reconciles resourse.config, whose first ';'-separated field is the resource subtype.
        /// Whenever that text is non-empty, from the cache or from newer data, the six resource
        /// sub-sections are reconciled through their own setters and cache files. This happens
        /// whatever the subtype bits are; a sub-section that paraseJsonData left unset arrives as
        /// null there and is rebuilt from its cache.
        /// </summary>
        protected ResourseData setResourse(ResourseData data, string id)
        {
            string FILE_ROOT_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            string env_file_path = FILE_ROOT_PATH + "/resourse.config";
            string lastconfig_xml_str = "";
            int currentVersion = 0;
            if (File.Exists(env_file_path) && File.Exists(env_file_path + ".version"))
            {
                lastconfig_xml_str = File.ReadAllText(env_file_path);
                currentVersion = int.Parse(File.ReadAllText(env_file_path + ".version"));
            }

            if (data != null && currentVersion < data.version)
            {
                string newconfig_xml_str = data.toString();
                if (!string.IsNullOrEmpty(newconfig_xml_str))
                {
                    lastconfig_xml_str = newconfig_xml_str;

                    if (!Directory.Exists(FILE_ROOT_PATH))
                    {
                        Directory.CreateDirectory(FILE_ROOT_PATH);
                    }

                    File.WriteAllText(env_file_path, lastconfig_xml_str);
                    File.WriteAllText(env_file_path + ".version", data.version.ToString());
                }
            }
            else
            {
                data = new ResourseData();
                data.version = currentVersion;
                data.subtype = 0;
            }

            // With neither cached nor newer text, the sub-setters are not called and the
            // sub-sections stay as the ResourseData object holds them.
            if (!string.IsNullOrEmpty(lastconfig_xml_str))
            {
                int index = 0;
                string[] values = lastconfig_xml_str.Split(';');
                data.subtype = int.Parse(values[index++]);

                data.videos = setVideoData(data.videos, id);
                data.images = setImageData(data.images, id);
                data.texts = setTextData(data.texts, id);
                data.webistes = setWebsiteData(data.webistes, id);
                data.voices = setVoiceData(data.voices, id);
                data.materials = setMaterialData(data.materials, id);
            }

            return data;
        }

        /// <summary>
        /// Applies a ';'-separated lighting description to RenderSettings, DynamicGI and
        /// LightmapSettings, unless the task config disables dynamic environments; a null config
        /// leaves it enabled. The string needs at least 31 fields in the fixed order read below;
        /// fewer throw, and extra fields are ignored. Color fields are four comma-separated floats
        /// in RGBA order.
        /// </summary>
        protected void updateEnvironment(string resList)
        {
            bool isEnableEnv = true;
            if (mTaskDesc.config != null)
            {
                isEnableEnv = mTaskDesc.config.isEnableDynamicEnv;
            }
            if (!string.IsNullOrEmpty(resList) & isEnableEnv)
            {
                int index = 0;
                string[] values = resList.Split(';');
                string[] skyBoxColor = values[index++].Split(',');
                string[] equatorColor = values[index++].Split(',');
                // Floats are parsed with the invariant culture, so '.' is the decimal mark
                // whatever the device locale is.
                float intensity = float.Parse(values[index++], CultureInfo.InvariantCulture);
                string[] ambientLight = values[index++].Split(',');
                // Enum fields are sent as their integer values and cast directly to the Unity
                // enum.
                AmbientMode ambientMode = (AmbientMode)int.Parse(values[index++]);
                string[] skyColor = values[index++].Split(',');
                DefaultReflectionMode reflectMode = (DefaultReflectionMode)int.Parse(values[index++]);
                int reflectionResolution = int.Parse(values[index++]);
                float flareFadeSpeed = float.Parse(values[index++], CultureInfo.InvariantCulture);
                float flareStrength = float.Parse(values[index++], CultureInfo.InvariantCulture);
                bool fog = int.Parse(values[index++]) == 0 ? false : true;
                string[] fogColor = values[index++].Split(',');
                float fogDensity = float.Parse(values[index++], CultureInfo.InvariantCulture);
                float fogEndDistance = float.Parse(values[index++], CultureInfo.InvariantCulture);
                FogMode fogMode = (FogMode)int.Parse(values[index++]);
                float fogStartDistance = float.Parse(values[index++], CultureInfo.InvariantCulture);
                float haloStrength = float.Parse(values[index++], CultureInfo.InvariantCulture);
                int reflectionBounces = int.Parse(values[index++]);
                float reflectionIntensity = float.Parse(values[index++], CultureInfo.InvariantCulture);
                float indirectScale = float.Parse(values[index++], CultureInfo.InvariantCulture);
                bool giSyncMode = int.Parse(values[index++]) == 0 ? false : true;
                float updateTreshold = float.Parse(values[index++], CultureInfo.InvariantCulture);


                // Positions 22 to 29 must be present and valid numbers, because parsing them runs
                // before any setting is applied.
                float lightMapResolution = float.Parse(values[index++], CultureInfo.InvariantCulture);
                float indirectResolution = float.Parse(values[index++], CultureInfo.InvariantCulture);
                int maxAtlasWidth = int.Parse(values[index++]);
                int maxAtlasHeight = int.Parse(values[index++]);
                int directionalityMode = int.Parse(values[index++]);
                int lightmapBakeMode = int.Parse(values[index++]);
                float lightProbeDensity = float.Parse(values[index++], CultureInfo.InvariantCulture);

                int lightmapCompression = int.Parse(values[index++]);
                LightmapsMode lightmapsMode = (LightmapsMode)(int.Parse(values[index++]));

                Color skyBoxCol = new Color(float.Parse(skyBoxColor[0], CultureInfo.InvariantCulture), float.Parse(skyBoxColor[1], CultureInfo.InvariantCulture), float.Parse(skyBoxColor[2], CultureInfo.InvariantCulture), float.Parse(skyBoxColor[3], CultureInfo.InvariantCulture));
                Color equaCol = new Color(float.Parse(equatorColor[0], CultureInfo.InvariantCulture), float.Parse(equatorColor[1], CultureInfo.InvariantCulture), float.Parse(equatorColor[2], CultureInfo.InvariantCulture), float.Parse(equatorColor[3], CultureInfo.InvariantCulture));
                Color ambLight = new Color(float.Parse(ambientLight[0], CultureInfo.InvariantCulture), float.Parse(ambientLight[1], CultureInfo.InvariantCulture), float.Parse(ambientLight[2], CultureInfo.InvariantCulture), float.Parse(ambientLight[3], CultureInfo.InvariantCulture));
                Color skyCol = new Color(float.Parse(skyColor[0], CultureInfo.InvariantCulture), float.Parse(skyColor[1], CultureInfo.InvariantCulture), float.Parse(skyColor[2], CultureInfo.InvariantCulture), float.Parse(skyColor[3], CultureInfo.InvariantCulture));
                Color fogCol = new Color(float.Parse(fogColor[0], CultureInfo.InvariantCulture), float.Parse(fogColor[1], CultureInfo.InvariantCulture), float.Parse(fogColor[2], CultureInfo.InvariantCulture), float.Parse(fogColor[3], CultureInfo.InvariantCulture));

                // The first color field goes to ambientEquatorColor and the second to
                // ambientGroundColor; fields are applied only after every field has parsed.
                RenderSettings.ambientEquatorColor = skyBoxCol;
                RenderSettings.ambientGroundColor = equaCol;
                RenderSettings.ambientIntensity = intensity;
                RenderSettings.ambientLight = ambLight;
                RenderSettings.ambientMode = ambientMode;
                RenderSettings.ambientSkyColor = skyCol;
                RenderSettings.defaultReflectionMode = reflectMode;
                RenderSettings.defaultReflectionResolution = reflectionResolution;
                RenderSettings.flareFadeSpeed = flareFadeSpeed;
                RenderSettings.flareStrength = flareStrength;
                RenderSettings.fog = fog;
                RenderSettings.fogColor = fogCol;
                RenderSettings.fogDensity = fogDensity;
                RenderSettings.fogEndDistance = fogEndDistance;
                RenderSettings.fogMode = fogMode;
                RenderSettings.fogStartDistance = fogStartDistance;
                RenderSettings.haloStrength = haloStrength;
                RenderSettings.reflectionBounces = reflectionBounces;
                RenderSettings.reflectionIntensity = reflectionIntensity;
                DynamicGI.indirectScale = indirectScale;
                DynamicGI.synchronousMode = giSyncMode;
                DynamicGI.updateThreshold = updateTreshold;
                LightmapSettings.lightmapsMode = lightmapsMode;

            }
        }

        /// <summary>
        /// Builds a ConfigData from the parsed JSON, reading the global, content, env, xml, camera,
        /// platform and resourse sections. Resource sub-sections are read only when their subtype
        /// bit is set: 2 videos, 4 images, 8 websites, 16 texts, 32 voices, 64 materials. Subtype
        /// 6, for example, reads videos and images only. The JSON key "websites" fills the field
        /// spelled webistes.
        /// </summary>
        protected ConfigData paraseJsonData(JsonData json)
        {
            ConfigData config = new ConfigData();

            config.global = new GlobalData(json["global"]);
            config.content = new ContentData(json["content"]);
            config.env = new EnvData(json["env"]);
            config.xml = new XmlData(json["xml"]);
            config.camera = new CameraData(json["camera"]);
            config.platform = new PlatformData(json["platform"]);
            config.resourse = new ResourseData(json["resourse"]);
            if ((config.resourse.subtype & 2) != 0)
            {
                config.resourse.videos = new VideoData(json["resourse"]["videos"]);
            }
            if ((config.resourse.subtype & 4) != 0)
            {
                config.resourse.images = new ImageData(json["resourse"]["images"]);
            }
            if ((config.resourse.subtype & 8) != 0)
            {
                config.resourse.webistes = new WebsiteData(json["resourse"]["websites"]);
            }
            if ((config.resourse.subtype & 16) != 0)
            {
                config.resourse.texts = new TextData(json["resourse"]["texts"]);
            }
            if ((config.resourse.subtype & 32) != 0)
            {
                config.resourse.voices = new VoiceData(json["resourse"]["voices"]);
            }
            if ((config.resourse.subtype & 64) != 0)
            {
                config.resourse.materials = new MaterialData(json["resourse"]["materials"]);
            }

            return config;
        }


        /// <summary>
        /// Parses the server reply and reconciles every section with the local cache for this id,
        /// then records the remote and local path prefixes for it. An empty reply runs every setter
        /// with null, so everything comes from the cache or the defaults. setGlobal runs first
        /// because it sets ROOT_PATH and DIR_NAME, which are used below.
        /// </summary>
        protected void setConfigData(string id, string config)
        {
            string FILE_ROOT_PATH, MOBILE_LOCAL_PATH, MOBILE_LOCAL_URL;
            //----------------------------read config url ------------------------------
            //if the config is empty,we show the old config file.

            if (!string.IsNullOrEmpty(config))
            {
                JsonReader reader = new JsonReader(config);
                ConfigData configModeData = paraseJsonData(JsonMapper.ToObject(reader));

                if (configModeData != null)
                {
                    // In this branch the setters' return values are not stored: configData keeps
                    // the parsed objects, and the calls count for their disk, table, static and
                    // configTask.data writes.
                    setGlobal(configModeData.global, configModeData.content.type, id);
                    setContent(configModeData.content, id);
                    setEnv(configModeData.env, id);
                    setXml(configModeData.xml, id);
                    setCamera(configModeData.camera, id);
                    setPlatform(configModeData.platform, id);
                    setResourse(configModeData.resourse, id);
                    mTaskTable.getCacheOrNew(id).configData = configModeData;
                }
                else
                {
                    configModeData = new ConfigData();
                    configModeData.global = setGlobal(configModeData.global, 0, id);
                    configModeData.content = setContent(configModeData.content, id);
                    configModeData.env = setEnv(configModeData.env, id);
                    configModeData.xml = setXml(configModeData.xml, id);
                    configModeData.camera = setCamera(configModeData.camera, id);
                    configModeData.platform = setPlatform(configModeData.platform, id);
                    configModeData.resourse = setResourse(configModeData.resourse, id);
                    mTaskTable.getCacheOrNew(id).configData = configModeData;
                }

            }
            else
            {
                ConfigData configModeData = new ConfigData();
                configModeData.global = setGlobal(null, 0, id);
                configModeData.content = setContent(null, id);
                configModeData.env = setEnv(null, id);
                configModeData.xml = setXml(null, id);
                configModeData.camera = setCamera(null, id);
                configModeData.platform = setPlatform(null, id);
                configModeData.resourse = setResourse(null, id);
                mTaskTable.getCacheOrNew(id).configData = configModeData;
            }

            // For ROOT_PATH "R", id "42", DIR_NAME "unity_models" and platform "android" this
            // gives "R/42/unity_models/android/".
            FILE_ROOT_PATH = ROOT_PATH + "/" + id + "/" + DIR_NAME + "/" + PLATFORM + "/";
            MOBILE_LOCAL_PATH = MOBILE_LOCAL_ROOT_PATH + LOCAL_FILE_PATH + id + "/";
            MOBILE_LOCAL_URL = "file:///" + MOBILE_LOCAL_PATH;
            // The id's PATH dictionary is cleared first so the three prefix keys can be added
            // again without duplicate-key exceptions.
            Dictionary<string, string> config_path = mTaskTable.getCacheOrNew(id).configData.PATH;
            config_path.Clear();
            config_path.Add("CMD_URL_PREFIX", FILE_ROOT_PATH);
            config_path.Add("CMD_LOCAL_PATH_PREFIX", MOBILE_LOCAL_PATH);
            config_path.Add("CMD_LOCAL_URL_PREFIX", MOBILE_LOCAL_URL);

        }
        /// <summary>
        /// Runs after the task with the environment string written by setEnv. It raises the success
        /// event for the current id with bit 0 of the content type cleared; type 5 reports 4.
        /// downSuccess_event must be set, since it is called without a null check. When bit 0 is
        /// set it applies the lighting part and, if present, queues the skybox part.
        /// </summary>
        protected void setOnConfigDone(string config)
        {
            ConfigData configData = mTaskTable.getCacheOrNew(mTaskDesc.img_id).configData;
            mTaskDesc.downSuccess_event(mTaskDesc.img_id, configData.content.type & 65534);
           
            if ((configData.content.type & 1) != 0)
            {
                if (config.Contains("="))
                {
                    // Only the text before the first '=' is the lighting list, and the text
                    // between the first and second '=' is "url;version" for LoadSkybox.
                    string reslist = config.Split('=')[0];
                    string skyboxlist = config.Split('=')[1];
                    updateEnvironment(reslist);
                    // An empty skybox part, written by setEnv when there is no skybox, or the
                    // value "0" means there is no skybox to load.
                    if (!string.IsNullOrEmpty(skyboxlist) && !skyboxlist.Equals("0"))
                    {
                        mTaskDesc.coroutine_str_event(LoadSkybox, skyboxlist);
                    }
                }
                else
                {
                    updateEnvironment(config);
                }


            }
        }

        /// <summary>
        /// Stores the task description and shared table, refreshes the platform statics, and builds
        /// the one task this class runs. Its closure receives the id stored in configTask.data,
        /// resets the table's global entries, fetches the configuration and reconciles it. Its
        /// after callback hands the environment string to setOnConfigDone.
        /// </summary>
        public override void InitTask(TaskDesc desc, MemCache.TaskTable table)
		{
            mTaskDesc = desc;
            mTaskTable = table;
            InitPlatform();
            configTask = new TaskContent<string>();
            configTask.data = desc.img_id;
            configTask.task = (id) =>
            {
                InitTaskTable(id);
                // With company "C", user "U", platform "android", id "42" and API version 2, the
                // query part is "?company=C&user=U&platform=android&id=42&version=2" after
                // CMD_API.
                string request_url = CMD_API + "?company=" + COMPANY + "&user=" + USER + "&platform=" + PLATFORM + "&id=" + id + CMD_API_COMMON;
                MixDebug.Log("InitTask Url:" + request_url);
                string config = HttpHelper.HttpGet(request_url);
                MixDebug.Log("InitTask:" + config);
                // Whatever HttpGet returns is passed on; an empty reply makes setConfigData fall
                // back to the cached files.
                setConfigData(id, config);
            };

            //json config.
            configTask.after = (resList) =>
            {
                setOnConfigDone(resList);
            };
        }

        public override void StartTask()
		{
            // Hands the single config task to RunTask; configTask is created in InitTask, so
            // InitTask must run first.
            RunTask(new List<TaskContent<String>>() { configTask});
        }

        /// <summary>
        /// Nothing happens per update; all work runs through the task closure and its after
        /// callback.
        /// </summary>
        public override void UpdateTask()
		{
            
		}

    }
    /* -------------------------(end)config task -------------------------- */



}
