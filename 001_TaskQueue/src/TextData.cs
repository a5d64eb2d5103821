/*
 * Text entries kept as parallel names and urls lists, where the same index in both lists describes
 * one text. Instances are built empty, copied into fresh lists, or parsed from the JSON arrays
 * "names" and "urls". toString joins each list with commas and puts imagetype in front, separated
 * by semicolons.
 */
using System;
using System.Collections.Generic;
using LitJson;


    public class TextData : UICoreEventParam
    {
        public int version;
        public int imagetype;
        public List<string> names;
        public List<string> urls;


        public TextData()
        {
            version = 1;
            imagetype = 1;
            names = new List<string>();
            urls = new List<string>();
        }

        public TextData(TextData other)
        {
            if (other == null)
            {
                return;
            }
            version = other.version;
            imagetype = other.imagetype;
            names = new List<string>();
            urls = new List<string>();
            // Each list is rebuilt item by item, and the strings are immutable, so later edits to
            // either object's lists do not reach the other.
            foreach (var name in other.names)
            {
                names.Add(name);
            }
            foreach (var url in other.urls)
            {
                urls.Add(url);
            }
        }

        public TextData(JsonData data)
        {

            version = (int)data["version"];
            imagetype = (int)data["imagetype"];
            names = new List<string>();
            urls = new List<string>();
            JsonData namesData = data["names"];
            JsonData urlsData = data["urls"];
            // Both arrays are taken only when they are non-empty and equally long. If they are
            // not, for example 2 names against 0 urls, both lists stay empty so that the indices
            // never fall out of step.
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
        /// Indices 0 to 3 return the fields in declaration order; other indices return null.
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
        /// version is left out. imagetype 2 with names t1 and t2 and urls x and y gives
        /// "2;t1,t2;x,y", and no entries gives "2;;".
        /// </summary>
        public string toString()
        {

            string temp_name = "";
            string temp_url = "";
            foreach (string item in names)
            {
                // The join treats an empty accumulator as the start, so an empty first name is
                // followed by the next one without a comma.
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
