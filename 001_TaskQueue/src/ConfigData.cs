/*
 * Bundles the seven configuration sections into one object. It can be built with fresh defaults,
 * deep-copied section by section, read by index through getParam, or flattened by toString into
 * one string that appends each section's own text. Each section type owns its copy, JSON and
 * string logic; this class only wires them together.
 */
using System.Collections.Generic;


    public class ConfigData : UICoreEventParam
    {
        public GlobalData global;
        public EnvData env;
        public XmlData xml;
        public CameraData camera;
        public ContentData content;
        public PlatformData platform;
        public ResourseData resourse;
        /// <summary>
        /// A name-to-path lookup that starts empty in every instance, including copies.
        /// </summary>
        public Dictionary<string, string> PATH = new Dictionary<string, string>();
        public ConfigData()
        {
            global = new GlobalData();
            env = new EnvData();
            xml = new XmlData();
            camera = new CameraData();
            content = new ContentData();
            platform = new PlatformData();
            resourse = new ResourseData();

        }
        /// <summary>
        /// Each section goes through its own copy constructor, so the copy owns new section
        /// objects. A null source leaves every section null.
        /// </summary>
        public ConfigData(ConfigData other)
        {
            if (other == null)
            {
                return;
            }
            global = new GlobalData(other.global);
            env = new EnvData(other.env);
            xml = new XmlData(other.xml);
            camera = new CameraData(other.camera);
            content = new ContentData(other.content);
            platform = new PlatformData(other.platform);
            resourse = new ResourseData(other.resourse);
        }
        /// <summary>
        /// Indices 0 to 6 follow the field order from global to resourse. Any other index yields
        /// null, and PATH has no index.
        /// </summary>
        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return global;
                case 1: return env;
                case 2: return xml;
                case 3: return camera;
                case 4: return content;
                case 5: return platform;
                case 6: return resourse;
            }
            return null;
        }

        public string toString()
        {
            // Sections are appended back to back with no separator between them. Null sections are
            // skipped rather than failing.
            string ret = "";
            if (global != null)
            {
                ret += global.ToString();
            }
            if (env != null)
            {
                ret += env.ToString();
            }
            if (xml != null)
            {
                ret += xml.toString();
            }
            if (camera != null)
            {
                ret += camera.toString();
            }
            if (content != null)
            {
                ret += content.ToString();
            }
            if (platform != null)
            {
                ret += platform.toString();
            }
            if (resourse != null)
            {
                ret += resourse.toString();
            }
            return ret;
        }

    }
