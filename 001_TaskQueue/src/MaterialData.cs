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
            JsonData partsData = data["parts"];
            if (partsData.Count > 0)
            {
                for (int i = 0; i < partsData.Count; i++)
                {
                    PartData part = new PartData();
                    JsonData partJson = partsData[i];
                    part.type = (int)partJson["type"];
                    part.name = (string)partJson["name"];
                    part.title = (string)partJson["title"];
                    part.mats = new List<MaterialItem>();
                    JsonData matsData = partJson["mats"];
                    // An empty mats array just skips this loop and leaves the part with no items.
                    for (int j = 0; j < matsData.Count; j++)
                    {
                        JsonData matJson = matsData[j];
                        MaterialItem item = new MaterialItem();
                        item.name = (string)matJson["name"];
                        item.img = (string)matJson["img"];
                        item.mat = (string)matJson["mat"];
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
            string itemNames = null;
            string imgs = null;
            string mats = null;
            string titles = null;
            string counts = "";
            if (parts != null && parts.Count > 0)
            {
                foreach (PartData part in parts)
                {
                    // Joining checks whether the accumulator is still unset, so an empty value keeps
                    // its slot: values "" and then "a" give ",a".
                    if (string.IsNullOrEmpty(parttypes))
                    {
                        parttypes = part.type + "";
                    }
                    else
                    {
                        parttypes = parttypes + "," + part.type;
                    }

                    if (titles == null)
                    {
                        titles = part.title;
                    }
                    else
                    {
                        titles = titles + "," + part.title;
                    }
                    if (string.IsNullOrEmpty(counts))
                    {
                        counts = part.mats.Count + "";
                    }
                    else
                    {
                        counts = counts + "," + part.mats.Count;
                    }
                    // Item values are appended across all parts in part order, which the per-part
                    // counts depend on.
                    foreach (MaterialItem matItem in part.mats)
                    {
                        if (itemNames == null)
                        {
                            itemNames = matItem.name;
                        }
                        else
                        {
                            itemNames = itemNames + "," + matItem.name;
                        }
                        if (imgs == null)
                        {
                            imgs = matItem.img;
                        }
                        else
                        {
                            imgs = imgs + "," + matItem.img;
                        }
                        if (mats == null)
                        {
                            mats = matItem.mat;
                        }
                        else
                        {
                            mats = mats + "," + matItem.mat;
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
            return version + ";" + parttypes + ";" + itemNames + ";" + imgs + ";" + mats + ";" + titles + ";" + counts;
        }




    }
