/*
 * Voice clip entries held as names and urls lists that line up by index. An instance is made
 * empty, copied into new lists, or read from the JSON arrays "names" and "urls". toString emits
 * imagetype and the comma-separated names and urls, with semicolons between the three parts.
 */
using System;
using System.Collections.Generic;
using LitJson;


    public class VoiceData : UICoreEventParam
    {
        public int version;
        public int imagetype;
        public List<string> names;
        public List<string> urls;


        public VoiceData()
        {
            version = 1;
            imagetype = 1;
            names = new List<string>();
            urls = new List<string>();
        }

        public VoiceData(VoiceData other)
        {
            if (other == null)
            {
                return;
            }
            version = other.version;
            imagetype = other.imagetype;
            names = new List<string>();
            urls = new List<string>();
            // Copying goes element by element into new lists; the strings are immutable, so the
            // two objects no longer share list contents.
            foreach (var name in other.names)
            {
                names.Add(name);
            }
            foreach (var url in other.urls)
            {
                urls.Add(url);
            }
        }

        public VoiceData(JsonData data)
        {

            version = (int)data["version"];
            imagetype = (int)data["imagetype"];
            names = new List<string>();
            urls = new List<string>();
            JsonData namesData = data["names"];
            JsonData urlsData = data["urls"];
            // Entries are added only when the two arrays are non-empty and the same length. With 1
            // name and 2 urls, both lists are left empty so that names and urls still correspond.
            if (namesData.Count > 0 && urlsData.Count > 0 && namesData.Count == urlsData.Count)
            {
                for (int i = 0; i < namesData.Count; i++)
                {
                    names.Add((string)namesData[i]);
                    urls.Add((string)urlsData[i]);
                }
            }

        }
        /// <summary>
        /// Indices 0 to 3 give the fields in declaration order; any other index gives null.
        /// </summary>
        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return version;
                case 1: return imagetype;
                case 2: return names;
                case 3: return urls;
            }
            return null;
        }

        /// <summary>
        /// version is omitted. imagetype 3 with names a, b, c and urls p, q, r gives
        /// "3;a,b,c;p,q,r", and no clips give "3;;".
        /// </summary>
        public string toString()
        {

            string temp_name = "";
            string temp_url = "";
            foreach (string item in names)
            {
                // Because the test is for an empty accumulator, an empty first name lets the next
                // name start the string without a comma.
                if (string.IsNullOrEmpty(temp_name))
                {
                    temp_name = item;
                }
                else
                {
                    temp_name = temp_name + "," + item;
                }
            }
            foreach (string item in urls)
            {
                if (string.IsNullOrEmpty(temp_url))
                {
                    temp_url = item;
                }
                else
                {
                    temp_url = temp_url + "," + item;
                }
            }
            return imagetype + ";" + temp_name + ";" + temp_url;
        }


    }
