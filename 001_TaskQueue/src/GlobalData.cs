/*
 * A version number plus a list of key/value ConfigMeta entries. It is built empty, copied, or read
 * from a JSON object whose "meta" member is an array of objects with "key" and "value". getParam
 * returns version at 0 and the list at 1.
 */
using System.Collections.Generic;
using LitJson;



    public class GlobalData : UICoreEventParam
    {
        public int version;
        public List<ConfigMeta> meta;


        public GlobalData()
        {
            version = 1;
            meta = new List<ConfigMeta>();
        }

        public GlobalData(GlobalData other)
        {
            if (other == null)
            {
                return;
            }
            version = other.version;
            // The list is new, but the ConfigMeta objects in it are the same instances as in the
            // source, so editing an entry is seen through both.
            meta = new List<ConfigMeta>(other.meta);
        }

        public GlobalData(JsonData data)
        {
            version = (int)data["version"];
            meta = new List<ConfigMeta>();
            // "meta" must be present; an empty array leaves meta empty.
            JsonData meta_datas = data["meta"];
            if (meta_datas.Count > 0)
            {
                for (int i = 0; i < meta_datas.Count; i++)
                {
                    ConfigMeta item = new ConfigMeta();
                    JsonData item_data = meta_datas[i];
                    item.key = (string)item_data["key"];
                    item.value = (string)item_data["value"];
                    meta.Add(item);
                }
            }
        }

        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return version;
                case 1: return meta;

            }
            return null;
        }
    }
