/*
 * A single website entry with a version, webtype, title and url. It is built with empty strings,
 * copied field by field, or read from a JSON object that has all four members. getParam returns
 * the fields at indices 0 to 3 and null otherwise.
 */
using LitJson;

    public class WebsiteData : UICoreEventParam
    {
        public int version;
        public int webtype;
        public string title;
        public string url;


        public WebsiteData()
        {
            version = 1;
            webtype = 1;
            title = "";
            url = "";
        }

        /// <summary>
        /// A null source returns early, leaving title and url null and both integers at 0.
        /// </summary>
        public WebsiteData(WebsiteData other)
        {
            if (other == null)
            {
                return;
            }
            version = other.version;
            webtype = other.webtype;
            title = other.title;
            url = other.url;
        }

        public WebsiteData(JsonData data)
        {

            version = (int)data["version"];
            webtype = (int)data["webtype"];
            title = (string)data["title"];
            url = (string)data["url"];

        }
        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return version;
                case 1: return webtype;
                case 2: return title;
                case 3: return url;
            }
            return null;
        }

        /// <summary>
        /// version is left out, so webtype 1 with title "Home" and url "u" gives "1;Home;u".
        /// </summary>
        public string toString()
        {


            return webtype + ";" + title + ";" + url;
        }


    }
