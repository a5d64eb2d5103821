/*
 * Describes selectable materials grouped into parts. Each PartData has a type, name, title and a
 * list of MaterialItem entries, and each entry holds a name, an image and a material string.
 * Instances are built with defaults, deep-copied down to each item, or read from JSON in which
 * parts and their mats are nested arrays. getParam reads public fields by reflection instead of a
 * fixed switch. toString flattens the nested lists into seven semicolon-separated fields with
 * comma-joined values.
 */
using System.Collections.Generic;
using LitJson;


    public class MaterialData : UICoreEventParam
    {
        public int version;
        public int mattype;
        public List<PartData> parts;
        /// <summary>
        /// One selectable option within a part; all three strings default to empty.
        /// </summary>
        public class MaterialItem
        {
            public string name;
            public string img;
            public string mat;

            public MaterialItem()
            {
                name = "";
                img = "";
                mat = "";
            }

            public MaterialItem(MaterialItem other)
            {
                if (other == null)
                {
                    return;
                }
                name = other.name;
                img = other.img;
                mat = other.mat;
            }
        }
        public class PartData
        {
            public int type;
            public string name;
            public string title;
            public List<MaterialItem> mats;
            public PartData()
            {
                // 601 matches the MaterialData default mattype.
                type = 601;
                name = "";
                title = "";
                mats = new List<MaterialItem>();
            }

            /// <summary>
            /// A null source leaves mats null. Otherwise each item is cloned, so the copy shares no
            /// MaterialItem with the source.
            /// </summary>
            public PartData(PartData other)
            {
                if (other == null)
                {
                    return;
                }
                type = other.type;
                name = other.name;
                title = other.title;
                mats = new List<MaterialItem>();
                foreach (MaterialItem item in other.mats)
                {
                    mats.Add(new MaterialItem(item));
                }
            }
        }



        public MaterialData()
        {
            version = 1;
            mattype = 601;
            parts = new List<PartData>();
        }

        public MaterialData(MaterialData other)
        {
            if (other == null)
            {
                return;
            }
            version = other.version;
            mattype = other.mattype;
            parts = new List<PartData>();
            // Parts are cloned one by one through PartData's copy constructor, which in turn
            // clones every item.
            foreach (PartData part in other.parts)
            {
                parts.Add(new PartData(part));
            }
        }

        public MaterialData(JsonData data)
        {
            version = (int)data["version"];
            mattype = (int)data["mattype"];
            parts = new List<PartData>();
            // Each part object needs "type", "name", "title" and a "mats" array. Each mats entry
            // needs "name", "img" and "mat".
            JsonData partData = data["parts"];
            if (partData.Count > 0)
            {
                for (int i = 0; i < partData.Count; i++)
                {
                    PartData part = new PartData();
                    JsonData item_data = partData[i];
                    part.type = (int)item_data["type"];
                    part.name = (string)item_data["name"];
                    part.title = (string)item_data["title"];
                    part.mats = new List<MaterialItem>();
                    JsonData matsData = item_data["mats"];
                    // An empty mats array just skips this loop and leaves the part with no items.
                    for (int j = 0; j < matsData.Count; j++)
                    {
                        JsonData mat = matsData[j];
                        MaterialItem item = new MaterialItem();
                        item.name = (string)mat["name"];
                        item.img = (string)mat["img"];
                        item.mat = (string)mat["mat"];
                        part.mats.Add(item);
                    }
                    parts.Add(part);
                }
            }
        }

        public override object getParam(int idx)
        {
            // Indices map onto the public instance fields declared directly on this class:
            // version, mattype and parts. Adding or reordering such fields changes what each index
            // returns.
            var fieldInfos = GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance); if (idx >= 0 && idx < fieldInfos.Length)
            {
                return fieldInfos[idx].GetValue(this);
            }
            // An index out of range gives an empty string, not null as in the other data classes.
            return "";
        }

        /// <summary>
        /// The output is version, part types, item names, item images, item materials, part titles,
        /// and item counts per part. The item values of all parts go into one flat list, and the
        /// counts show how to split it. For example, two parts with 2 and 1 items give counts
        /// "2,1", so the first two item names belong to the first part.
        /// </summary>
        public string toString()
        {
            string parttypes = "";
            string imags = null;
            string imgs = null;
            string mats = null;
            string names = null;
            string counts = "";
            if (parts != null && parts.Count > 0)
            {
                foreach (PartData item in parts)
                {
                    // Joining checks whether the accumulator is still unset, so an empty value keeps
                    // its slot: values "" and then "a" give ",a".
                    if (string.IsNullOrEmpty(parttypes))
                    {
                        parttypes = item.type + "";
                    }
                    else
                    {
                        parttypes = parttypes + "," + item.type;
                    }

                    if (names == null)
                    {
                        names = item.title;
                    }
                    else
                    {
                        names = names + "," + item.title;
                    }
                    if (string.IsNullOrEmpty(counts))
                    {
                        counts = item.mats.Count + "";
                    }
                    else
                    {
                        counts = counts + "," + item.mats.Count;
                    }
                    // Item values are appended across all parts in part order, which the per-part
                    // counts depend on.
                    foreach (MaterialItem part in item.mats)
                    {
                        if (imags == null)
                        {
                            imags = part.name;
                        }
                        else
                        {
                            imags = imags + "," + part.name;
                        }
                        if (imgs == null)
                        {
                            imgs = part.img;
                        }
                        else
                        {
                            imgs = imgs + "," + part.img;
                        }
                        if (mats == null)
                        {
                            mats = part.mat;
                        }
                        else
                        {
                            mats = mats + "," + part.mat;
                        }
                    }
                }
            }
            // counts is empty only when there are no parts, because every part adds its item
            // count. The fallback keeps the same seven fields, ending in 0, so version 1 gives
            // "1;;;;;;0".
            if (string.IsNullOrEmpty(counts))
            {
                return version + ";" + parttypes + ";;;;;0";
            }
            return version + ";" + parttypes + ";" + imags + ";" + imgs + ";" + mats + ";" + names + ";" + counts;
        }




    }
