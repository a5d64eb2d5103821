/*
 * Video entries stored as two parallel lists, names and urls, where position i of both lists
 * refers to one video. They are created empty, copied into new lists, or loaded from the JSON
 * arrays "names" and "urls". toString writes imagetype followed by the two comma-joined lists,
 * separated by semicolons.
 */
using System;
using System.Collections.Generic;
using LitJson;


    public class VideoData : UICoreEventParam
    {
        public int version;
        public int imagetype;
        public List<string> names;
        public List<string> urls;


        public VideoData()
        {
            version = 1;
            imagetype = 1;
            names = new List<string>();
            urls = new List<string>();
        }

        public VideoData(VideoData other)
        {
            if (other == null)
            {
                return;
            }
            version = other.version;
            imagetype = other.imagetype;
            names = new List<string>();
            urls = new List<string>();
            // New lists are filled with the same immutable strings, so adding or removing items on
            // one object leaves the other unchanged.
            foreach (var name in other.names)
            {
                names.Add(name);
            }
            foreach (var url in other.urls)
            {
                urls.Add(url);
            }
        }

        public VideoData(JsonData data)
        {

            version = (int)data["version"];
            imagetype = (int)data["imagetype"];
            names = new List<string>();
            urls = new List<string>();
            JsonData namesData = data["names"];
            JsonData urlsData = data["urls"];
            // Nothing is loaded unless both arrays have items and matching lengths. A mismatch
            // such as 4 names and 3 urls leaves both lists empty rather than partly filled.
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
        /// Indices 0 to 3 map to the fields in order; anything else returns null.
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
        /// The version is not part of the output. imagetype 1 with the single name v and url w
        /// gives "1;v;w", and empty lists give "1;;".
        /// </summary>
        public string toString()
        {

            string temp_name = "";
            string temp_url = "";
            foreach (string item in names)
            {
                // An empty accumulator is taken as the first item, so an empty leading value is
                // not followed by a comma.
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
