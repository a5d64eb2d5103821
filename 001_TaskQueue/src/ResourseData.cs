/*
 * Groups the resource sections: videos, images, texts, voices, websites and materials. The JSON
 * constructor reads a section only when its bit is set in subtype and otherwise builds that
 * section with its defaults, so every section field is non-null after parsing. Copies go through
 * each section's own copy constructor, and toString writes only subtype.
 */
using LitJson;



    public class ResourseData : UICoreEventParam
    {
        //当前的配置文件的版本
        public int version;
        //当前配置文件所支持的子类型
        public int subtype;
        public VideoData videos;
        public ImageData images;
        public TextData texts;
        public VoiceData voices;
        /// <summary>
        /// The JSON member read into this field is "websites".
        /// </summary>
        public WebsiteData webistes;
        public MaterialData materials;

        public ResourseData()
        {
            version = 1;
            subtype = 1;
            videos = new VideoData();
            images = new ImageData();
            texts = new TextData();
            voices = new VoiceData();
            webistes = new WebsiteData();
            materials = new MaterialData();
        }

        /// <summary>
        /// Every section is cloned through its own copy constructor. A null source leaves all
        /// sections null.
        /// </summary>
        public ResourseData(ResourseData other)
        {
            if (other == null)
            {
                return;
            }
            version = other.version;
            subtype = other.subtype;
            videos = new VideoData(other.videos);
            images = new ImageData(other.images);
            texts = new TextData(other.texts);
            voices = new VoiceData(other.voices);
            webistes = new WebsiteData(other.webistes);
            materials = new MaterialData(other.materials);
            meta_type = other.meta_type;
            meta = other.meta;
        }

        public ResourseData(JsonData data)
        {
            version = (int)data["version"];
            subtype = (int)data["subtype"];
            // The bits are 2 videos, 4 images, 8 websites, 16 texts, 32 voices and 64 materials.
            // subtype 6 reads videos and images and gives the other four their defaults. A flagged
            // member must exist in the JSON.
            if ((subtype & 2) != 0)
            {
                videos = new VideoData(data["videos"]);
            }
            else
            {
                videos = new VideoData();
            }
            if ((subtype & 4) != 0)
            {
                images = new ImageData(data["images"]);
            }
            else
            {
                images = new ImageData();
            }
            if ((subtype & 8) != 0)
            {
                webistes = new WebsiteData(data["websites"]);
            }
            else
            {
                webistes = new WebsiteData();
            }
            if ((subtype & 16) != 0)
            {
                texts = new TextData(data["texts"]);
            }
            else
            {
                texts = new TextData();
            }
            if ((subtype & 32) != 0)
            {
                voices = new VoiceData(data["voices"]);
            }
            else
            {
                voices = new VoiceData();
            }
            if ((subtype & 64) != 0)
            {
                materials = new MaterialData(data["materials"]);
            }
            else
            {
                materials = new MaterialData();
            }
        }
        /// <summary>
        /// Indices 0 to 7 follow the field order; other indices return null.
        /// </summary>
        public override object getParam(int idx)
        {
            switch (idx)
            {
                case 0: return version;
                case 1: return subtype;
                case 2: return videos;
                case 3: return images;
                case 4: return texts;
                case 5: return voices;
                case 6: return webistes;
                case 7: return materials;
            }
            return null;
        }

        /// <summary>
        /// Only subtype is written; the sections' own strings are not included.
        /// </summary>
        public string toString()
        {
            return subtype + "";
        }


    }
