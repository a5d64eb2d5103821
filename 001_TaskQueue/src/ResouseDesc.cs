/*
 * Describes one downloadable resource: flags, type, size, model id, group, four reserve strings, a
 * URL, and a Unity object in target. It is read from the JSON objects in a scene's lists, copied
 * field by field, and written by toString as one comma-separated line, which PlatformData puts on
 * a line of its own.
 */
using UnityEngine;
using LitJson;



    public class ResouseDesc : UICoreEventParam
    {
        public int version;
        public int isShow;
        public int isDownload;
        public int Type;
        public int Size;
        public int MODELID;
        public int Group;
        public string Reserve1;
        public string Reserve2;
        public string Reserve3;
        public string Reserve4;
        public string Url;
        /// <summary>
        /// This is UnityEngine.Object, since UnityEngine is the only import that defines Object.
        /// None of the constructors here fill it.
        /// </summary>
        public Object target;
        public ResouseDesc()
        {
        }
        public ResouseDesc(ResouseDesc other)
        {
            version = other.version;
            isShow = other.isShow;
            isDownload = other.isDownload;
            Type = other.Type;
            Size = other.Size;
            MODELID = other.MODELID;
            Group = other.Group;
            Reserve1 = other.Reserve1;
            Reserve2 = other.Reserve2;
            Reserve3 = other.Reserve3;
            Reserve4 = other.Reserve4;
            Url = other.Url;
        }

        /// <summary>
        /// Every key read here must be present in the object and hold the type it is cast to.
        /// </summary>
        public ResouseDesc(JsonData data)
        {
            version = (int)data["version"];
            isShow = (int)data["isShow"];
            isDownload = (int)data["isDownload"];
            Type = (int)data["Type"];
            Size = (int)data["Size"];
            MODELID = (int)data["MODELID"];
            Group = (int)data["Group"];
            Reserve1 = (string)data["Reserve1"];
            Reserve2 = (string)data["Reserve2"];
            Reserve3 = (string)data["Reserve3"];
            Reserve4 = (string)data["Reserve4"];
            Url = (string)data["Url"];
        }

        /// <summary>
        /// Indices 0 to 10 run from version to Url; other indices return null.
        /// </summary>
        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return version;
                case 1: return isShow;
                case 2: return isDownload;
                case 3: return Type;
                case 4: return Size;
                case 5: return MODELID;
                case 6: return Reserve1;
                case 7: return Reserve2;
                case 8: return Reserve3;
                case 9: return Reserve4;
                case 10: return Url;
            }
            return null;
        }

        /// <summary>
        /// Twelve fields in declaration order, version first and Url last, joined by commas. A
        /// fresh instance gives "0,0,0,0,0,0,0,,,,," because the reserve strings and Url start out
        /// null.
        /// </summary>
        public string toString()
        {
            return version + "," + isShow + "," + isDownload + "," + Type + "," + Size + "," + MODELID + "," + Group + "," + Reserve1 + "," + Reserve2 + "," + Reserve3 + "," + Reserve4 + "," + Url;
        }


    }
