/*
 * Holds one entry per image id, plus numbered copies of those entries, each with its scenes, rough
 * position, command settings and root GameObject. TaskTable keeps two maps: main entries by id,
 * and for each id a list of copies whose ids are the source id plus "_" plus their list position.
 * getCacheOrNew resolves both id forms and creates a main entry when nothing matches. Copies come
 * from cloneCache, and every entry carries the table's DestoryEvent, which DataCache.clearTarget
 * calls to remove the GameObject. Clear methods act on one id or on all but one, separately for
 * position, settings, object or scene data, while DataCache tracks a current scene index that
 * switchScene moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MemCache
{
    /// <summary>
    /// Main entries and copies are kept apart so a copy can be addressed by source id and position,
    /// and so the last copy can later take the main entry's place (see clearTargetIndex).
    /// </summary>
    public class TaskTable
    {
        /// <summary>
        /// Set to 0 here; nothing in this class changes it.
        /// </summary>
        public int version = 0;

        /// <summary>
        /// Handed to every DataCache this table creates or copies at that moment, so assigning a
        /// new handler later does not reach existing entries.
        /// </summary>
        public Action<GameObject> DestoryEvent;

        //filepath, filedata,只给需要在开始演出之前下载的图片用的。
        public Dictionary<string, string> globalConfig;

        //id对应的DataCache对象
        private Dictionary<string, DataCache> targetCaches;

        //cloned id对应的DataCache对象列表
        private Dictionary<string, List<DataCache>> clonedCaches;

        public TaskTable()
        {
            version = 0;
            globalConfig = new Dictionary<string, string>();
            targetCaches = new Dictionary<string, DataCache>();
            clonedCaches = new Dictionary<string, List<DataCache>>();
        }

        /// <summary>
        /// Checks main entries only, so an id that exists only as copies gives false.
        /// </summary>
        public bool HasCache(string id)
        {
            if (targetCaches != null && targetCaches.ContainsKey(id))
                return true;

            return false;
        }
        #region "clear"
        public void clearGlobalConfig()
        {
            if (globalConfig != null)
                globalConfig.Clear();
        }

        //清理图片的位置
        public void clearTargetPRS(string id, bool includeClone = true)
        {
            // A missing id is ignored. With includeClone, the copies listed under the same id are
            // also reset, each to a fresh PosData.
            if (targetCaches.ContainsKey(id))
            {
                targetCaches[id].clearPRS();
            }
            if (includeClone)
            {
                if (clonedCaches.ContainsKey(id))
                {
                    foreach (DataCache c in clonedCaches[id])
                    {
                        c.clearPRS();
                    }
                }
            }
        }

        //清理图片的CMD配置
        public void clearTargetConfig(string id, bool includeClone = true)
        {
            if (targetCaches.ContainsKey(id))
            {
                targetCaches[id].clearConfig();
            }
            if (includeClone)
            {
                if (clonedCaches.ContainsKey(id))
                {
                    foreach (DataCache c in clonedCaches[id])
                    {
                        c.clearConfig();
                    }
                }
            }
        }

        //清理图片
        public void clearTargetObject(string id, bool includeClone = true)
        {
            // Each clearTarget passes the GameObject to DestoryEvent and drops the reference,
            // while scene, position and settings data stay.
            if (targetCaches.ContainsKey(id))
            {
                targetCaches[id].clearTarget();
            }
            if (includeClone)
            {
                if (clonedCaches.ContainsKey(id))
                {
                    foreach (DataCache c in clonedCaches[id])
                    {
                        c.clearTarget();
                    }
                }
            }
        }

        //清理所有图片索引
        public int clearTargetIndex(string id, bool includeClone = true)
        {
            // clearIndex only forgets the GameObject reference without calling DestoryEvent, so
            // clearTargetObject must run first if the object should leave the scene, as
            // clearAllCacheSafe does.
            if (targetCaches.ContainsKey(id))
            {
                targetCaches[id].clearIndex();
                targetCaches.Remove(id);
            }
            if (includeClone)
            {
                if (clonedCaches.ContainsKey(id))
                {
                    foreach (DataCache c in clonedCaches[id])
                    {
                        c.clearIndex();
                    }

                    clonedCaches.Remove(id);
                }
                // With includeClone, the main entry and all its copies are gone and the result is
                // 0.
                return 0;
            }
            else
            {   //移除最后一个
                // Without includeClone, the last copy takes the main entry's place; the Add below
                // cannot collide because the main entry was removed above. The result is 0 with no
                // copies, 1 when the promoted copy was the only one, and otherwise the remaining
                // copies plus one. For example, with copies a_0, a_1 and a_2, a_2 becomes main
                // entry a, two copies remain, and the result is 3.
                if (clonedCaches.ContainsKey(id))
                {
                    List<DataCache> listcache = clonedCaches[id];
                    if (listcache.Count <= 0)
                    {
                        clonedCaches.Remove(id);
                        return 0;
                    }
                    int lastIdx = listcache.Count - 1;
                    DataCache uncloneitem = listcache[lastIdx];
                    // Renames the promoted copy and its GameObject to the plain id so lookups
                    // treat it as the main entry.
                    uncloneitem.imageid = id;
                    if (uncloneitem.rootContainer != null)
                        uncloneitem.rootContainer.name = id;
                    //加入到正式缓存中
                    targetCaches.Add(id, uncloneitem);
                    //移除 clone列表中的这个对象
                    clonedCaches[id].RemoveAt(lastIdx);
                    if (clonedCaches[id].Count <= 0)
                    {
                        clonedCaches.Remove(id);
                        return 1;
                    }
                    else
                    {
                        return clonedCaches[id].Count + 1;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }

        //清理除了taskid， 所有的PRS
        public void clearExceptPRS(string id)
        {
            // Only the kept main entry is spared; copies of every id, including the kept id's own,
            // are reset.
            foreach (string key in targetCaches.Keys)
            {
                if (!key.Equals(id))
                {
                    targetCaches[key].clearPRS();
                }
            }
            foreach (string key in clonedCaches.Keys)
            {
                foreach (DataCache c in clonedCaches[key])
                {
                    c.clearPRS();
                }
            }
        }

        //清理除了taskid， 所有的图片配置
        public void clearExceptConfig(string id)
        {
            foreach (string key in targetCaches.Keys)
            {
                if (!key.Equals(id))
                {
                    targetCaches[key].clearConfig();
                }
            }
            foreach (string key in clonedCaches.Keys)
            {
                foreach (DataCache c in clonedCaches[key])
                {
                    c.clearConfig();
                }
            }
        }

        //清理除了taskid， 所有图片
        public void clearExceptObject(string id)
        {
            foreach (string key in targetCaches.Keys)
            {
                if (!key.Equals(id))
                {
                    targetCaches[key].clearTarget();
                }
            }
            // As in clearExceptPRS, copies of the kept id are cleared too.
            foreach (string key in clonedCaches.Keys)
            {
                foreach (DataCache c in clonedCaches[key])
                {
                    c.clearTarget();
                }
            }
        }

        //清理除了taskid， 所有图片索引
        public int clearExceptIndex(string id)
        {
            // Other main entries are dropped from the map without clearIndex or DestoryEvent, and
            // if id has no main entry the map is left unchanged. All copies of all ids are reset
            // and removed, and the result is always 0.
            if (targetCaches.ContainsKey(id))
            {
                DataCache keptCache = targetCaches[id];
                targetCaches.Clear();
                targetCaches.Add(id, keptCache);
            }
            foreach (string key in clonedCaches.Keys)
            {
                foreach (DataCache c in clonedCaches[key])
                {
                    c.clearIndex();
                }
            }
            clonedCaches.Clear();

            return 0;
        }

        //清理指导ID，IDX的Clone缓存
        public void clearClone(string id, int idx)
        {
            // An unknown id or an out-of-range idx does nothing.
            if (clonedCaches.ContainsKey(id) && idx >= 0 && idx < clonedCaches[id].Count)
            {
                DataCache hitcache = clonedCaches[id][idx];
                if (hitcache != null)
                {
                    // Destroys the object through DestoryEvent before forgetting the scenes, since
                    // clearIndex alone only drops the reference.
                    hitcache.clearTarget();
                    hitcache.clearIndex();
                }
                clonedCaches[id].RemoveAt(idx);

                // Renumbers the remaining copies so each suffix again equals its list position,
                // which getCacheOrNew relies on. For example, removing idx 1 from a_0, a_1 and a_2
                // renames a_2 to a_1. An emptied list stays stored under id.
                List<DataCache> oldlist = clonedCaches[id];
                for (int ci = 0; ci < oldlist.Count; ci++)
                {
                    DataCache cache = oldlist[ci];
                    cache.imageid = id + "_" + ci;
                    if (cache.rootContainer != null)
                        cache.rootContainer.name = cache.imageid;
                }
            }
        }
        #endregion

        //安全的清理当前应用域内的缓存
        public void clearAllCacheSafe()
        {
            // Keys are copied first because clearTargetIndex removes entries from targetCaches,
            // and removing while enumerating the live key collection would throw. Copies are
            // reached only through ids that still have a main entry.
            List<string> keys = new List<string>(targetCaches.Keys);
            foreach (string key in keys)
            {
                clearTargetObject(key, true);
                clearTargetIndex(key, true);
            }
            keys.Clear();
        }

        //克隆指定ID的对象，指定的ID必须存在且有效
        public DataCache cloneCache(string id)
        {
            if (!targetCaches.ContainsKey(id))
                return null;

            DataCache src = targetCaches[id];
            DataCache clone = null;

            if (clonedCaches.ContainsKey(id))
            {
                List<DataCache> caches = clonedCaches[id];
                // The new copy's suffix is the current list length, so copies are numbered id_0,
                // id_1 and so on in creation order. The list is created on the first copy.
                clone = new DataCache(src, caches.Count);
                clone.DestoryEvent = DestoryEvent;
            }
            else
            {
                clone = new DataCache(src, 0);
                clone.DestoryEvent = DestoryEvent;
                clonedCaches.Add(id, new List<DataCache>());
            }
            clonedCaches[id].Add(clone);
            return clone; //DataCache要拷贝一个副本
        }

        //获取一个克隆对象
        public DataCache getClonedCache(string id, int idx)
        {
            if (clonedCaches.ContainsKey(id))
            {
                if (idx < 0 || idx >= clonedCaches[id].Count)
                    return null;

                return clonedCaches[id][idx];
            }
            return null;
        }

        public List<DataCache> getClonedCaches(string id)
        {
            if (clonedCaches.ContainsKey(id))
            {
                // Returns the stored list itself, so changes to it change the table. An unknown id
                // gets a new empty list that is not stored.
                return clonedCaches[id];
            }
            else
            {
                return new List<DataCache>();
            }
        }

        public Dictionary<string, string> getCachePath(string id)
        {
            // When id has a main entry, paths becomes that entry's configData.PATH dictionary, so
            // the default keys added below are written into the entry's own settings. Otherwise a
            // fresh dictionary is filled. Missing prefixes default to empty strings.
            Dictionary<string, string> paths = new Dictionary<string, string>();
            if (targetCaches.ContainsKey(id))
            {
                paths = targetCaches[id].configData.PATH;
            }

            if (!paths.ContainsKey("CMD_URL_PREFIX"))
                paths.Add("CMD_URL_PREFIX", "");
            if (!paths.ContainsKey("CMD_LOCAL_PATH_PREFIX"))
                paths.Add("CMD_LOCAL_PATH_PREFIX", "");
            if (!paths.ContainsKey("CMD_LOCAL_URL_PREFIX"))
                paths.Add("CMD_LOCAL_URL_PREFIX", "");

            return paths;
        }

        //获取一个缓存对象，若不存在，直接创建出来(targetCached类型)
        public DataCache getCacheOrNew(string id)
        {
            // An id containing "_" is read as sourceId_index, so "a_2" looks up copy 2 of "a".
            // Only the first two parts are used, and int.Parse throws if the part after the first
            // underscore is not a number. When no such copy exists, the code falls through to the
            // main entry under the full id, such as "a_5", and creates it when missing.
            if(!string.IsNullOrEmpty(id) && id.Contains("_"))
            {
                //是clone对象的复合ID
                string[] ids = id.Split('_');
                if (ids.Length > 1)
                {
                    string sourceId = ids[0];
                    int cloneIdx = int.Parse(ids[1]);
                    if (clonedCaches.ContainsKey(sourceId) && cloneIdx >= 0 && cloneIdx < clonedCaches[sourceId].Count)
                    {
                        return clonedCaches[sourceId][cloneIdx];
                    }
                }
            }
            if (targetCaches.ContainsKey(id))
            {
                return targetCaches[id];
            }
            // New entries get the table's DestoryEvent so that clearTarget can remove their
            // GameObject later.
            DataCache newcache = new DataCache();
            newcache.imageid = id;
            newcache.DestoryEvent = DestoryEvent;
            targetCaches.Add(id, newcache);
            return newcache;
        }

        //获取缓存对象的指定场景，若不存在则新建
        public SceneData getSceneOrNew(string id, string scname)
        {
            // Creates both the entry and the scene when missing. A null or empty scene name
            // returns null but still leaves the entry created.
            return getCacheOrNew(id).getSceneOrNew(scname);
        }

        #region "Dump"
        //Dump当前的Caches
        public void DumpCaches()
        {
            // Prints each main entry through DataCache.Dump; copies are printed by
            // DumpCloneCaches.
            MixDebug.print("Total Cache Count:"+targetCaches.Count);
            foreach (string key in targetCaches.Keys)
            {
                MixDebug.print("++++ Target ID=" + key + "'s Data List:");
                targetCaches[key].Dump();
            }
        }

        //Dump当前Clone
        public void DumpCloneCaches()
        {
            MixDebug.print("Total ClonedCache Count:" + clonedCaches.Count);
            foreach (string key in clonedCaches.Keys)
            {
                List<DataCache> cloneds = clonedCaches[key];
                MixDebug.print("---- Cloned ID=" + key + ",Clone Count=" + cloneds.Count);
                foreach(DataCache c in cloneds)
                {
                    c.Dump();
                }

                MixDebug.print("============================");
            }
        }

        public void DumpCache(string id)
        {

        }

        public void DumpCloneCache(string id)
        {

        }
        #endregion
    }

    //缓存类型为Target
    public class DataCache
    {
        /// <summary>
        /// Position in sceneList of the current scene. The getters treat an out-of-range value as
        /// having no current scene.
        /// </summary>
        public int curIdx;
        /// <summary>
        /// Starts at 1 and is carried over to copies; nothing in this class reads it.
        /// </summary>
        public int switchType;
        public string imageid;
        public string imagename;

        public PosData rootPosData; //缓存对应所有场景时的切换的粗略位置
        public ConfigData configData; //缓存对象当前的应用的CMD配置(全局对各个场景)
        public GameObject rootContainer; //GameObject对象根节点
        private List<SceneData> sceneList;   //场景列表

        public Action<GameObject> DestoryEvent;

        public DataCache()
        {
            curIdx = 0;
            switchType = 1;
            rootContainer = null;
            imageid = "";
            imagename = "";
            rootPosData = new PosData();
            configData = new ConfigData();
            sceneList = new List<SceneData>();
        }

        /// <summary>
        /// Deep-copies position, settings and each scene, names the copy with the source id plus
        /// "_" plus idx, and restarts curIdx at 0. imagename, rootContainer and DestoryEvent are
        /// not copied, so the copy has no GameObject until one is assigned, and cloneCache sets the
        /// event. With a null source, the constructor returns before setting any field.
        /// </summary>
        public DataCache(DataCache other, int idx)
        {
            if (other == null)
                return;

            curIdx = 0;
            switchType = other.switchType;
            imageid = other.imageid + "_" + idx;
            rootPosData = new PosData(other.rootPosData);
            configData = new ConfigData(other.configData);
            sceneList = new List<SceneData>();
            for (var i = 0; i < other.sceneList.Count ; i++)
            {
                sceneList.Add(new SceneData(other.sceneList[i]));
            }
        }

        #region "is"
        //用于判断缓存的对象是否已经有效加载完了(缓存对象有多个场景图片, 只有在几个场景图片均加载完成了才有效)
        public bool isLoaded()
        {
            // An entry with no scenes counts as loaded.
            foreach (SceneData sd in sceneList)
            {
                if (!sd.isLoaded())
                    return false;
            }
            return true;
        }
        #endregion

        #region "clear"

        //清理游戏对象
        public void clearTarget()
        {
            // The GameObject is handed to DestoryEvent for removal, and with no handler only an
            // error is logged. The reference is dropped either way, so a second call does nothing
            // to the object.
            if (rootContainer != null && DestoryEvent != null)
            {
                DestoryEvent(rootContainer);
            }
            else if (DestoryEvent == null)
            {
                Debug.LogError("Empty Destory Event!");
            }
            rootContainer = null;
        }

        //清理粗略位置数据
        public void clearPRS()
        {
            rootPosData = new PosData();
        }

        //清理CMD配置数据
        public void clearConfig()
        {
            configData = new ConfigData();
        }

        //清理图片名称和ID
        public void clearNameID()
        {
            imageid = "";
            imagename = "";
        }

        //清理场景加载信息
        public void clearIndex()
        {
            // Forgets the scenes and the GameObject reference without calling DestoryEvent; call
            // clearTarget first if the object must be removed.
            sceneList.Clear();
            curIdx = 0;
            rootContainer = null;
        }
        #endregion

        #region "get"
        public List<SceneData> getSameScene(SceneData src)
        {
            // Collects the scenes whose parentSceneName equals src's, compared with ==. If none
            // match, src alone is returned, so the result is never empty.
            List<SceneData> sames = new List<SceneData>(); 
            foreach(SceneData c in sceneList)
            {
                if(c.parentSceneName == src.parentSceneName)
                {
                    sames.Add(c);
                }
            }
            if(sames.Count <= 0)
            {
                sames.Add(src);
            }

            return sames; 
        }

        public List<SceneData> getScenes()
        {
            // Returns the live list, so changes by the caller change this entry.
            return sceneList;
        }

        public SceneData getScene(int idx)
        {
            if (idx >= 0 && idx < sceneList.Count)
            {
                return sceneList[idx];
            }
            return null;
        }

        public SceneData getScene(string name)
        {
            // Names compare case-insensitively here, but getSceneOrNew matches exactly. "Main" and
            // "main" can therefore both be added, and this returns the first one.
            foreach (SceneData sd in sceneList)
            {
                if (sd.sceneName.ToLower().Equals(name.ToLower()))
                    return sd;
            }
            return null;
        }

        //如果不能存在，则新建一个
        public SceneData getSceneOrNew(string sceneName)
        {
            // A null or empty name gives null and adds nothing.
            if (string.IsNullOrEmpty(sceneName))
                return null;

            SceneData newScene;
            foreach (SceneData c in sceneList)
            {
                if (c.sceneName == sceneName)
                {
                    return c;
                }
            }
            newScene = new SceneData();
            newScene.sceneName = sceneName;
            sceneList.Add(newScene);
            return newScene;
        }

        public string getCurSceneName()
        {
            // Gives an empty string when there are no scenes or curIdx is out of range.
            if (curIdx >= 0 && curIdx < sceneList.Count)
            {
                return sceneList[curIdx].sceneName;
            }
            return "";
        }

        public int getCurSceneIdx()
        {
            return curIdx;
        }

        public SceneData getCurScene()
        {
            if (curIdx >= 0 && curIdx < sceneList.Count)
            {
                return sceneList[curIdx];
            }
            return null;
        }
        #endregion

        #region "switch"
        //切换哪个场景，以后会自动调用图片的粗略位置
        public SceneData switchScene(string name)
        {
            // Case-insensitive like getScene, and curIdx moves to the match's position. No match
            // returns null and leaves curIdx unchanged.
            foreach (SceneData sd in sceneList)
            {
                if (sd.sceneName.ToLower().Equals(name.ToLower()))
                {
                    curIdx = sceneList.IndexOf(sd);
                    return sd;
                }
            }
            return null;
        }

        //向左 或者 向右切换
        public SceneData switchScene(bool isRight)
        {
            // With no scenes, returns null and leaves curIdx alone.
            if (sceneList.Count <= 0)
                return null;
            var newIdx = 0;
            if(isRight)
            {
                // Moving right wraps from last to first, so with 3 scenes curIdx 2 becomes 0.
                newIdx = (curIdx + 1) % sceneList.Count;
                curIdx = newIdx;
                return sceneList[newIdx];
            }
            else
            {
                // Moving left from 0 first sets curIdx to Count, so that (Count - 1) % Count lands
                // on the last scene. With 3 scenes, 0 becomes 2.
                if (curIdx == 0)
                {
                    curIdx = sceneList.Count;
                }
                newIdx = (curIdx - 1) % sceneList.Count;
                curIdx = newIdx;
                return sceneList[newIdx];
            }
        }
        #endregion

        #region "Dump"

        public void Dump()
        {
            // Prints only the GameObject name, and logs an error when no object is assigned.
            if (rootContainer != null)
            {
                MixDebug.print("GameObject Name:" + rootContainer.name);
            }
            else
            {
                MixDebug.LogError("GameObject is Null!");
            }
        }
        #endregion
    }
}
