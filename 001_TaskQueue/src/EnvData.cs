/*
 * Environment settings: a version plus the reslist and skybox strings, which default to empty
 * strings. Instances come from defaults, a copy or a JSON object. getParam returns the fields at
 * indices 0 to 2 in declaration order, and null for any other index.
 */
using LitJson;


    public class EnvData : UICoreEventParam
    {
        public int version;
        public string reslist;
        public string skybox;
        public EnvData()
        {
            version = 1;
            reslist = "";
            skybox = "";
        }


        /// <summary>
        /// A null source returns early, so both strings stay null and version is 0.
        /// </summary>
        public EnvData(EnvData other)
        {
            if (other == null)
            {
                return;
            }
            version = other.version;
            reslist = other.reslist;
            skybox = other.skybox;
        }

        public EnvData(JsonData data)
        {
            version = (int)data["version"];
            reslist = (string)data["reslist"];
            skybox = (string)data["skybox"];
        }


        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return version;
                case 1: return reslist;
                case 2: return skybox;
            }
            return null;
        }
    }
