/*
 * Two integers, version and type, both defaulting to 1. They can be copied from another instance
 * or read from JSON, and getParam returns them at indices 0 and 1.
 */
using LitJson;



    public class ContentData : UICoreEventParam
    {
        public int version;
        public int type;
        public ContentData()
        {
            version = 1;
            type = 1;
        }
        /// <summary>
        /// A null source leaves both fields at 0 rather than the default 1.
        /// </summary>
        public ContentData(ContentData other)
        {
            if (other == null)
            {
                return;
            }
            version = other.version;
            type = other.type;
        }

        public ContentData(JsonData data)
        {

            version = (int)data["version"];
            type = (int)data["type"];
        }
        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return version;
                case 1: return type;
            }
            return null;
        }
    }
