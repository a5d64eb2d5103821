/*
 * Holds image entries as two parallel lists, names and urls, where index i of each list describes
 * one image. Instances are built empty, copied into new lists, or read from the JSON arrays
 * "names" and "urls". toString writes imagetype and the two comma-joined lists, separated by
 * semicolons.
 */
using System;
using System.Collections.Generic;
using LitJson;


    public class ImageData : UICoreEventParam
    {
        public int version;
        public int imagetype;
        public List<string> names;
        public List<string> urls;


        public ImageData()
        {
            version = 1;
            imagetype = 1;
            names = new List<string>();
            urls = new List<string>();
        }

        public ImageData(ImageData other)
        {
            if (other == null)
            {
                return;
            }
            version = other.version;
            imagetype = other.imagetype;
            names = new List<string>();
            urls = new List<string>();
            // Strings are immutable, so copying the references into new lists makes the copy
            // independent of the source.
            foreach (var name in other.names)
            {
                names.Add(name);
            }
            foreach (var url in other.urls)
            {
                urls.Add(url);
            }
        }

        public ImageData(JsonData data)
        {

            version = (int)data["version"];
            imagetype = (int)data["imagetype"];
            names = new List<string>();
            urls = new List<string>();
            JsonData namesData = data["names"];
            JsonData urlsData = data["urls"];
            // The arrays are read only when both are non-empty and of equal length. For example, 3
            // names with 2 urls, or an empty urls array, leaves both lists empty so that they stay
            // aligned.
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
        /// Indices 0 to 3 follow the field order; other indices return null.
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
        /// version is not written. imagetype 1 with names a and b and urls u1 and u2 gives
        /// "1;a,b;u1,u2"; empty lists give "1;;".
        /// </summary>
        public string toString()
        {

            string joinedNames = null;
            string joinedUrls = null;
            foreach (string item in names)
            {
                // Only an unset accumulator counts as the start, so a leading empty name keeps its slot.
                if (joinedNames == null)
                {
                    joinedNames = item;
                }
                else
                {
                    joinedNames = joinedNames + "," + item;
                }
            }
            foreach (string item in urls)
            {
                if (joinedUrls == null)
                {
                    joinedUrls = item;
                }
                else
                {
                    joinedUrls = joinedUrls + "," + item;
                }
            }
            return imagetype + ";" + joinedNames + ";" + joinedUrls;
        }


    }
