/*
 * One key and value string pair. It is built empty, copied from another pair, or read from a JSON
 * object with "key" and "value" members. getParam returns key at 0, value at 1 and null otherwise.
 */
using LitJson;


    public class ConfigMeta : UICoreEventParam
    {
        public string key;
        public string value;


        public ConfigMeta()
        {
        }

        public ConfigMeta(ConfigMeta other)
        {
            key = other.key;
            value = other.value;
        }

        public ConfigMeta(JsonData data)
        {
            key = (string)data["key"];
            value = (string)data["value"];
        }

        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return key;
                case 1: return value;
            }
            return null;
        }
    }
