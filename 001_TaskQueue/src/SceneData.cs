/*
 * Describes one scene: a load status, a type, its own and its parent's name, a bound GameObject,
 * and two lists of ResouseDesc called front and back. The JSON constructor builds both lists from
 * arrays of resource objects, and PlatformData groups scenes by parent name and writes out their
 * lists. A scene counts as loaded once status is 2, which setIsLoad sets and isLoaded checks.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;


    public class SceneData : UICoreEventParam
    {
        /// <summary>
        /// This is 0 on creation or parsing, and 2 means loaded.
        /// </summary>
        public int status;
        public int sceneType;
        public string sceneName;
        public string parentSceneName;
        public GameObject gameTarget;
        public List<ResouseDesc> frontLists;
        public List<ResouseDesc> backLists;

        public SceneData()
        {
            status = 0;
            sceneType = 1;
            sceneName = "";
            gameTarget = null;
            parentSceneName = "";
            frontLists = new List<ResouseDesc>();
            backLists = new List<ResouseDesc>();
        }

        public SceneData(SceneData other)
        {
            if (other == null)
            {
                return;
            }
            status = other.status;
            sceneType = other.sceneType;
            sceneName = other.sceneName;
            parentSceneName = other.parentSceneName;
            // The GameObject is never carried over, so a copy starts unbound.
            gameTarget = null;
            frontLists = other.frontLists.ConvertAll(res => new ResouseDesc(res));
            backLists = other.backLists.ConvertAll(res => new ResouseDesc(res));
        }

        public SceneData(JsonData data)
        {
            status = 0;
            parentSceneName = (string)data["parentSceneName"];
            sceneName = (string)data["sceneName"];
            frontLists = new List<ResouseDesc>();
            backLists = new List<ResouseDesc>();
            // "frontLists" and "backLists" must both be present, and an empty array leaves its
            // list empty. Each entry is parsed by ResouseDesc.
            JsonData frontdatas = data["frontLists"];
            if (frontdatas.Count > 0)
            {
                for (int i = 0; i < frontdatas.Count; i++)
                {
                    var res = new ResouseDesc(frontdatas[i]);
                    frontLists.Add(res);
                }
            }
            JsonData backdatas = data["backLists"];
            if (backdatas.Count > 0)
            {
                for (int i = 0; i < backdatas.Count; i++)
                {
                    var res = new ResouseDesc(backdatas[i]);
                    backLists.Add(res);
                }
            }
        }
        /// <summary>
        /// Indices 0 to 6 follow the field order; other indices return null.
        /// </summary>
        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return status;
                case 1: return sceneType;
                case 2: return sceneName;
                case 3: return parentSceneName;
                case 4: return gameTarget;
                case 5: return frontLists;
                case 6: return backLists;

            }
            return null;
        }

        /// <summary>
        /// Only status 2 counts as loaded; 0, 1 or any other value returns false.
        /// </summary>
        public bool isLoaded()
        {
            if (this.status != 2)
                return false;
            return true;
        }
        public void setIsLoad()
        {
            this.status = 2;
        }
    }
