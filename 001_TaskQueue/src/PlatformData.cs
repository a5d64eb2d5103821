/*
 * Lists the scenes of a platform and serializes them into a newline-separated block of text.
 * Scenes come from a JSON "scenes" array, and each one is parsed by SceneData. toString groups the
 * scenes by parent scene name and writes each group's scenes along with every scene's resource
 * descriptions through ResouseDesc.toString.
 */
using System;
using System.Collections.Generic;
using LitJson;


    public class PlatformData : UICoreEventParam
    {
        public int version;
        public int type;
        /// <summary>
        /// Stored as given by JSON or a copy; nothing keeps it equal to the number of scenes.
        /// </summary>
        public int count;
        public List<SceneData> scenes;


        public PlatformData()
        {
            version = 1;
            type = 1;
            count = 0;
            scenes = new List<SceneData>();
        }

        public PlatformData(PlatformData other)
        {
            if (other == null)
            {
                return;
            }
            version = other.version;
            type = other.type;
            count = other.count;
            scenes = new List<SceneData>();
            // Each scene is copied through SceneData's copy constructor, so the list holds new
            // scene objects.
            foreach (SceneData item in other.scenes)
            {
                scenes.Add(new SceneData(item));
            }
        }

        public PlatformData(JsonData data)
        {
            version = (int)data["version"];
            type = (int)data["type"];
            count = (int)data["count"];
            scenes = new List<SceneData>();
            // "type", "count" and "scenes" must be present; an empty scenes array leaves the list
            // empty.
            JsonData scenesData = data["scenes"];
            if (scenesData.Count > 0)
            {
                for (int i = 0; i < scenesData.Count; i++)
                {
                    var sceneData = new SceneData(scenesData[i]);
                    scenes.Add(sceneData);
                }
            }
        }
        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return version;
                case 1: return type;
                case 2: return count;
                case 3: return scenes;

            }
            return null;
        }

        /// <summary>
        /// The layout is type and count, then for each group its parent name and number of scenes.
        /// For each scene it writes the name, the number of resources, and one line per resource,
        /// with front resources before back ones. Every value ends with "\n".
        /// </summary>
        public string toString()
        {

            string ret = type + "\n" + count + "\n";
            if (scenes != null)
            {
                Dictionary<string, List<SceneData>> groups = new Dictionary<string, List<SceneData>>();
                foreach (SceneData scene in scenes)
                {
                    string pname = scene.parentSceneName;
                    if (string.IsNullOrEmpty(pname))
                    {
                        // Scenes with no parent share the group "unknow", so two such scenes
                        // produce the lines "unknow" and "2" followed by their entries.
                        pname = "unknow";
                    }
                    if (groups.ContainsKey(pname))
                    {
                        groups[pname].Add(scene);
                    }
                    else
                    {
                        List<SceneData> group = new List<SceneData>();
                        group.Add(scene);
                        groups.Add(pname, group);
                    }
                }
                foreach (var parentName in groups.Keys)
                {
                    List<SceneData> groupScenes = groups[parentName];
                    ret = ret + parentName + "\n";
                    ret = ret + groupScenes.Count + "\n";
                    foreach (SceneData scene in groupScenes)
                    {
                        ret = ret + scene.sceneName + "\n";
                        // One count covers both lists, matching the lines written below it. For
                        // example, 2 front and 1 back resources give "3" and then three lines.
                        ret = ret + (scene.frontLists.Count + scene.backLists.Count) + "\n";
                        foreach (ResouseDesc front in scene.frontLists)
                        {
                            ret = ret + front.toString() + "\n";
                        }
                        foreach (ResouseDesc back in scene.backLists)
                        {
                            ret = ret + back.toString() + "\n";
                        }
                    }
                }
            }
            return ret;
        }

    }
