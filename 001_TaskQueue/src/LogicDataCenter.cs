/*
 * Turns JSON responses, read through LitJson, into serializable result objects that the UI event
 * system can carry as UICoreEventParam values. Most classes derive from ModelBase, whose JSON
 * constructor calls the virtual paraseData. A response class first lets the base read status,
 * errcode and errmsg and keep the "lists" or "data" node in rawdata, then fills its own fields
 * only when status is 0. Element classes such as ItemInfo, BrandItem or DIYItem override
 * paraseData without calling the base; each reads one JSON object directly, and the response
 * classes' loops build them one by one. XmlData stands apart and holds a scene object's identity
 * and transform as strings.
 */
using System;
/// <summary>
/// Holds one object of a named scene, with position, rotation and scale kept as comma-separated
/// strings rather than numbers. getParam exposes the six fields by a fixed index.
/// </summary>
[Serializable]
public class XmlData : UICoreEventParam
{
    public int version;
    public string scenename;
    public string objectname;
    public string position;
    public string rotation;
    public string scale;
    /// <summary>
    /// Fills every field with a usable default so a fresh instance can be shown or serialized
    /// without nulls; position and rotation start as zero vectors and scale as 1,1,1.
    /// </summary>
    public XmlData()
    {
        version = 1;
        scenename = "";
        objectname = "unknow";
        position = "0,0,0";
        rotation = "0,0,0";
        scale = "1,1,1";
    }

    /// <summary>
    /// Copies all six fields. A null source returns early and leaves the language defaults, version
    /// 0 and null strings, not the values the parameterless constructor sets, because this
    /// constructor does not chain to it.
    /// </summary>
    public XmlData(XmlData other)
    {
        if (other == null)
        {
            return;
        }
        version = other.version;
        scenename = other.scenename;
        objectname = other.objectname;
        position = other.position;
        rotation = other.rotation;
        scale = other.scale;
    }

    /// <summary>
    /// Reads the six fields straight from one JSON object. Each key is expected to be present with
    /// the matching JSON type: an integer for version and strings for the rest, as the explicit
    /// casts require.
    /// </summary>
    public XmlData(LitJson.JsonData data)
    {
        version = (int)data["version"];
        scenename = (string)data["scenename"];
        objectname = (string)data["objectname"];
        position = (string)data["position"];
        rotation = (string)data["rotation"];
        scale = (string)data["scale"];
    }

    /// <summary>
    /// Index order is fixed: 0 version, 1 scenename, 2 objectname, 3 position, 4 rotation, 5 scale.
    /// Any other index, negative included, gives null, while ModelBase.getParam gives an empty
    /// string for the same case.
    /// </summary>
    public override object getParam(int idx)
    {
        switch (idx)
        {
            case 0:
                {
                    return version;
                }
            case 1:
                {
                    return scenename;
                }
            case 2:
                {
                    return objectname;
                }
            case 3:
                {
                    return position;
                }
            case 4:
                {
                    return rotation;
                }
            case 5:
                {
                    return scale;
                }
        }
        return null;
    }

    /// <summary>
    /// Joins every field except version with semicolons. For example, scenename A with the other
    /// defaults gives A;unknow;0,0,0;0,0,0;1,1,1. Splitting on semicolons gets the five parts back
    /// only as long as no field itself contains a semicolon.
    /// </summary>
    public string toString()
    {
        return scenename + ";" + objectname + ";" + position + ";" + rotation + ";" + scale;
    }
}
/// <summary>
/// Result of switching the logged-in user. On status 0 it records from and to and rebuilds the
/// user's LoginData from the nested data object.
/// </summary>
[Serializable]
public class SwitchLoginData : ModelBase
{
    public string from;
    public string to;
    public LoginData data;
    public SwitchLoginData()
    {
    }

    public SwitchLoginData(LitJson.JsonData data) : base(data)
    {
    }

    /// <summary>
    /// Base parsing runs first so status is known before the switch; any non-zero status leaves
    /// from, to and data null.
    /// </summary>
    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    from = (string)data["from"];
                    to = (string)data["to"];
                    // The nested LoginData is made with its parameterless constructor and filled
                    // field by field, not through LoginData's JSON constructor. Its own status,
                    // errcode and errmsg therefore stay at -1, -1 and empty instead of being read
                    // from the user object.
                    this.data = new LoginData();
                    LitJson.JsonData user = data["data"];
                    this.data.id = (string)user["id"];
                    this.data.photo = (string)user["photo"];
                    this.data.name = (string)user["name"];
                    this.data.invite = (string)user["invite"];
                    this.data.email = (string)user["email"];
                    this.data.belong = (string)user["belong"];
                    this.data.token = (string)user["token"];
                    // type arrives as a JSON string and is parsed to int, so "2" becomes 2; a
                    // string that is not a number makes int.Parse throw a FormatException.
                    this.data.type = int.Parse((string)user["type"]);
                    break;
                }
        }
    }
}
/// <summary>
/// Launch advertisement details. On status 0 it copies the scalar fields and the images and urls
/// string arrays; on any other status both lists stay null because they have no initializer.
/// </summary>
[Serializable]
public class StartAdvData : ModelBase
{
    public int id;
    public int duration;
    public int play;
    public string title;
    public string provide;
    public System.Collections.Generic.List<string> images;
    public System.Collections.Generic.List<string> urls;
    public StartAdvData()
    {
    }

    public StartAdvData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    // id, duration and play need integer JSON values for the int casts, while
                    // title and provide need strings.
                    id = (int)data["id"];
                    duration = (int)data["duration"];
                    play = (int)data["play"];
                    title = (string)data["title"];
                    provide = (string)data["provide"];
                    // Both array nodes are fetched before either list is built. Each loop copies
                    // elements in server order, and an empty array leaves an empty, non-null list.
                    LitJson.JsonData imagesrawdata = data["images"];
                    LitJson.JsonData urlsrawdata = data["urls"];
                    images = new System.Collections.Generic.List<string>();
                    urls = new System.Collections.Generic.List<string>();
                    for (int i = 0; i < imagesrawdata.Count; i++)
                    {
                        images.Add((string)imagesrawdata[i]);
                    }
                    for (int i = 0; i < urlsrawdata.Count; i++)
                    {
                        urls.Add((string)urlsrawdata[i]);
                    }

                    break;
                }
        }
    }
}
/// <summary>
/// Carries only the base fields. The status 0 case reads nothing more, so any payload is reachable
/// only through rawdata.
/// </summary>
[Serializable]
public class BannerData : ModelBase
{
    public BannerData()
    {
    }

    public BannerData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:

                break;
        }
    }
}
/// <summary>
/// List of albums. On status 0 each element of the lists array becomes one AlbumItem.
/// </summary>
[Serializable]
public class AlbumListData : ModelBase
{
    /// <summary>
    /// Starts as an empty list, so a response with a non-zero status still gives callers an empty
    /// list rather than null.
    /// </summary>
    public System.Collections.Generic.List<AlbumItem> lists = new System.Collections.Generic.List<AlbumItem>();
    public AlbumListData()
    {
    }

    public AlbumListData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    // A new list replaces the old one, so parsing again into the same instance
                    // does not append duplicates.
                    lists = new System.Collections.Generic.List<AlbumItem>();
                    // Sets rawdata again from the lists key, the same node the base already chose
                    // whenever that key exists.
                    rawdata = data["lists"];
                    // The Count guard only short-cuts; the loop alone already does nothing for
                    // zero elements.
                    if (rawdata.Count > 0)
                    {
                        for (int i = 0; i < rawdata.Count; i++)
                        {
                            // Each AlbumItem parses its element without calling the base, so its
                            // own status stays -1 even on success.
                            lists.Add(new AlbumItem(rawdata[i]));
                        }
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// Items of one album. Same flow as AlbumListData, but each element becomes an ItemInfo.
/// </summary>
[Serializable]
public class AlbumData : ModelBase
{
    public System.Collections.Generic.List<ItemInfo> lists = new System.Collections.Generic.List<ItemInfo>();
    public AlbumData()
    {
    }

    public AlbumData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<ItemInfo>();
                    rawdata = data["lists"];
                    if (rawdata.Count > 0)
                    {
                        for (int i = 0; i < rawdata.Count; i++)
                        {
                            lists.Add(new ItemInfo(rawdata[i]));
                        }
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// On status 0 only an empty list is created. The nested Adv type is not filled here, so list is
/// empty after success and null after any other status.
/// </summary>
[Serializable]
public class AdvData : ModelBase
{
    public System.Collections.Generic.List<Adv> list;
    public AdvData()
    {
    }

    public AdvData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                list = new System.Collections.Generic.List<Adv>();

                break;
        }
    }

    /// <summary>
    /// Plain holder, not a ModelBase, with no parsing of its own.
    /// </summary>
    public class Adv
    {
        public string id;
        public string title;
        public string provide;
        public System.Collections.Generic.List<string> images;
        public System.Collections.Generic.List<string> urls;
    }
}
/// <summary>
/// Status-only result for a hit request. The extra three-argument constructor sets status, errcode
/// and message directly, so a result can be made without any JSON and with rawdata null.
/// </summary>
[Serializable]
public class AddHitData : ModelBase
{
    public AddHitData()
    {
    }

    public AddHitData(int status, int errcode, string msg) : base(status, errcode, msg)
    {
    }

    public AddHitData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// Status-only result for adding a favourite; callers only need status and errcode.
/// </summary>
[Serializable]
public class AddFavData : ModelBase
{
    public AddFavData()
    {
    }

    public AddFavData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// List of brands. On status 0 each lists element becomes one BrandItem; on any other status the
/// initial empty list remains.
/// </summary>
[Serializable]
public class BrandListData : ModelBase
{
    public System.Collections.Generic.List<BrandItem> lists = new System.Collections.Generic.List<BrandItem>();
    public BrandListData()
    {
    }

    public BrandListData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<BrandItem>();
                    rawdata = data["lists"];
                    if (rawdata.Count > 0)
                    {
                        for (int i = 0; i < rawdata.Count; i++)
                        {
                            lists.Add(new BrandItem(rawdata[i]));
                        }
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// Items of one brand, built as ItemInfo objects from the lists array with the same
/// replace-then-fill flow as AlbumData.
/// </summary>
[Serializable]
public class BrandData : ModelBase
{
    public System.Collections.Generic.List<ItemInfo> lists = new System.Collections.Generic.List<ItemInfo>();
    public BrandData()
    {
    }

    public BrandData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<ItemInfo>();
                    rawdata = data["lists"];
                    if (rawdata.Count > 0)
                    {
                        for (int i = 0; i < rawdata.Count; i++)
                        {
                            lists.Add(new ItemInfo(rawdata[i]));
                        }
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// Details of a single brand, taken from the nested data object on status 0.
/// </summary>
[Serializable]
public class BrandInfoData : ModelBase
{
    /// <summary>
    /// Starts as an empty BrandItem so the field is never null after a failed response.
    /// </summary>
    public BrandItem data = new BrandItem();
    public BrandInfoData()
    {
    }

    public BrandInfoData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    // this.data is the field and the bare data is the parameter, so the qualifier
                    // must stay. The nested data object becomes one BrandItem.
                    this.data = new BrandItem(data["data"]);
                    break;
                }
        }
    }
}
/// <summary>
/// Status-only result for deleting a DIY entry.
/// </summary>
[Serializable]
public class DelDiyData : ModelBase
{
    public DelDiyData()
    {
    }

    public DelDiyData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// Status-only result; success is read from status and errcode alone.
/// </summary>
[Serializable]
public class CheckData : ModelBase
{
    public CheckData()
    {
    }

    public CheckData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// List of categories. On status 0 each lists element becomes a CategoryItem, in server order.
/// </summary>
[Serializable]
public class CategoryData : ModelBase
{
    public System.Collections.Generic.List<CategoryItem> lists = new System.Collections.Generic.List<CategoryItem>();
    public CategoryData()
    {
    }

    public CategoryData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<CategoryItem>();
                    rawdata = data["lists"];
                    if (rawdata.Count > 0)
                    {
                        for (int i = 0; i < rawdata.Count; i++)
                        {
                            lists.Add(new CategoryItem(rawdata[i]));
                        }
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// Single item. On status 0 the lists key holds one object, not an array, and it becomes one
/// ItemInfo.
/// </summary>
[Serializable]
public class ItemData : ModelBase
{
    /// <summary>
    /// Starts as an empty ItemInfo so callers get a non-null item when status is not 0.
    /// </summary>
    public ItemInfo lists = new ItemInfo();
    public ItemData()
    {
    }

    public ItemData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                rawdata = data["lists"];
                lists = new ItemInfo(rawdata);
                break;
        }

    }
}
/// <summary>
/// Status-only result. Any payload stays in rawdata, taken from lists or data by the base.
/// </summary>
[Serializable]
public class InteriorShowData : ModelBase
{
    public InteriorShowData()
    {
    }

    public InteriorShowData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// Status-only result with the same empty status 0 branch as InteriorShowData.
/// </summary>
[Serializable]
public class InteriorListData : ModelBase
{
    public InteriorListData()
    {
    }

    public InteriorListData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// Status-only result; rawdata is the only route to its payload.
/// </summary>
[Serializable]
public class InteriorData : ModelBase
{
    public InteriorData()
    {
    }

    public InteriorData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// Hot items as ItemInfo objects. Here rawdata is read before the list is made, which does not
/// matter because neither step depends on the other.
/// </summary>
[Serializable]
public class HotlistData : ModelBase
{
    public System.Collections.Generic.List<ItemInfo> lists = new System.Collections.Generic.List<ItemInfo>();
    public HotlistData()
    {
    }

    public HotlistData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    rawdata = data["lists"];
                    lists = new System.Collections.Generic.List<ItemInfo>();
                    if (rawdata.Count > 0)
                    {
                        for (int i = 0; i < rawdata.Count; i++)
                        {
                            lists.Add(new ItemInfo(rawdata[i]));
                        }
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// Status-only result for reading hit counts; its payload is reachable only through rawdata.
/// </summary>
[Serializable]
public class GetHitsData : ModelBase
{
    public GetHitsData()
    {
    }

    public GetHitsData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// Favourite items. On status 0 the lists array is rebuilt as ItemInfo objects, replacing any
/// earlier list.
/// </summary>
[Serializable]
public class GetFavData : ModelBase
{
    public System.Collections.Generic.List<ItemInfo> lists = new System.Collections.Generic.List<ItemInfo>();
    public GetFavData()
    {
    }

    public GetFavData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    rawdata = data["lists"];
                    lists = new System.Collections.Generic.List<ItemInfo>();
                    if (rawdata.Count > 0)
                    {
                        for (int i = 0; i < rawdata.Count; i++)
                        {
                            lists.Add(new ItemInfo(rawdata[i]));
                        }
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// Status-only result that can also be made locally through the three-argument constructor, without
/// JSON.
/// </summary>
[Serializable]
public class FuncDotData : ModelBase
{
    public FuncDotData()
    {
    }

    public FuncDotData(int status, int errcode, string msg) : base(status, errcode, msg)
    {
    }

    public FuncDotData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// Status-only result for a forgotten-password request.
/// </summary>
[Serializable]
public class ForgetData : ModelBase
{
    public ForgetData()
    {
    }

    public ForgetData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// DIY entries. On status 0 each lists element becomes a DIYItem.
/// </summary>
[Serializable]
public class DIYInfo : ModelBase
{
    public System.Collections.Generic.List<DIYItem> lists = new System.Collections.Generic.List<DIYItem>();
    public DIYInfo()
    {
    }

    public DIYInfo(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<DIYItem>();
                    rawdata = data["lists"];
                    if (rawdata.Count > 0)
                    {
                        for (int i = 0; i < rawdata.Count; i++)
                        {
                            lists.Add(new DIYItem(rawdata[i]));
                        }
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// Item list without the Count guard; an empty array simply skips the loop and leaves an empty
/// list.
/// </summary>
[Serializable]
public class ListsData : ModelBase
{
    public System.Collections.Generic.List<ItemInfo> lists = new System.Collections.Generic.List<ItemInfo>();
    public ListsData()
    {
    }

    public ListsData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<ItemInfo>();
                    rawdata = data["lists"];
                    for (int i = 0; i < rawdata.Count; i++)
                    {
                        lists.Add(new ItemInfo(rawdata[i]));
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// Library items, rebuilt as ItemInfo objects on status 0.
/// </summary>
[Serializable]
public class LibraryData : ModelBase
{
    public System.Collections.Generic.List<ItemInfo> lists = new System.Collections.Generic.List<ItemInfo>();
    public LibraryData()
    {
    }

    public LibraryData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    rawdata = data["lists"];
                    lists = new System.Collections.Generic.List<ItemInfo>();
                    if (rawdata.Count > 0)
                    {
                        for (int i = 0; i < rawdata.Count; i++)
                        {
                            lists.Add(new ItemInfo(rawdata[i]));
                        }
                    }

                    break;
                }
        }
    }
}
/// <summary>
/// On status 0 reads an integer version and a path string; otherwise version stays 0 and path null.
/// </summary>
[Serializable]
public class LanguageData : ModelBase
{
    public string path;
    public int version;
    public LanguageData()
    {
    }

    public LanguageData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                version = (int)data["version"];
                path = (string)data["path"];
                break;
        }
    }
}
/// <summary>
/// New items, rebuilt from the lists array on status 0 in server order.
/// </summary>
[Serializable]
public class NewlistData : ModelBase
{
    public System.Collections.Generic.List<ItemInfo> lists = new System.Collections.Generic.List<ItemInfo>();
    public NewlistData()
    {
    }

    public NewlistData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<ItemInfo>();
                    rawdata = data["lists"];
                    for (int i = 0; i < rawdata.Count; i++)
                    {
                        lists.Add(new ItemInfo(rawdata[i]));
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// The user's own items as ItemInfo objects, replaced on each successful parse.
/// </summary>
[Serializable]
public class MyListData : ModelBase
{
    public System.Collections.Generic.List<ItemInfo> lists = new System.Collections.Generic.List<ItemInfo>();
    public MyListData()
    {
    }

    public MyListData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<ItemInfo>();
                    rawdata = data["lists"];
                    for (int i = 0; i < rawdata.Count; i++)
                    {
                        lists.Add(new ItemInfo(rawdata[i]));
                    }

                    break;
                }
        }
    }
}
/// <summary>
/// The user's own DIY entries as DIYItem objects, built from the lists array on status 0.
/// </summary>
[Serializable]
public class MyDiyData : ModelBase
{
    public System.Collections.Generic.List<DIYItem> lists = new System.Collections.Generic.List<DIYItem>();
    public MyDiyData()
    {
    }

    public MyDiyData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<DIYItem>();
                    rawdata = data["lists"];
                    for (int i = 0; i < rawdata.Count; i++)
                    {
                        lists.Add(new DIYItem(rawdata[i]));
                    }

                    break;
                }
        }
    }
}
/// <summary>
/// Status-only result for logging out, with the same three-argument constructor for results made
/// without JSON.
/// </summary>
[Serializable]
public class LoginoutData : ModelBase
{
    public LoginoutData()
    {
    }

    public LoginoutData(int status, int errcode, string msg) : base(status, errcode, msg)
    {
    }

    public LoginoutData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// Logged-in user. Used both as a response read at the top level and as a plain holder filled by
/// SwitchLoginData.
/// </summary>
[Serializable]
public class LoginData : ModelBase
{
    public int type;
    public string id;
    public string photo;
    public string name;
    public string invite;
    public string email;
    public string belong;
    public string token;
    /// <summary>
    /// Gives a logged-out default: empty id and token with type 1; the other strings stay null.
    /// </summary>
    public LoginData()
    {
        id = "";
        type = 1;//管理员1游客2
        token = "";
    }

    public LoginData(LitJson.JsonData data) : base(data)
    {
    }

    /// <summary>
    /// Unlike SwitchLoginData, this reads the user fields from the top level of the response,
    /// beside status.
    /// </summary>
    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    id = (string)data["id"];
                    photo = (string)data["photo"];
                    name = (string)data["name"];
                    invite = (string)data["invite"];
                    email = (string)data["email"];
                    belong = (string)data["belong"];
                    this.token = (string)data["token"];
                    // The JSON string is parsed to int here, so a value such as "1" becomes 1; a
                    // non-numeric string throws a FormatException.
                    type = int.Parse((string)data["type"]);//管理员1游客2
                    break;
                }
        }
    }
}
/// <summary>
/// Common base for response and element classes. It holds the server status, error code and message
/// plus the raw payload node, parses them in paraseData, and exposes declared public fields by
/// index through reflection.
/// </summary>
[Serializable]
public class ModelBase : UICoreEventParam
{
    /// <summary>
    /// Payload node kept for callers: the lists node when present, else the data node. It is null
    /// for element classes and for results made without JSON.
    /// </summary>
    public LitJson.JsonData rawdata;
    /**当前状态 */
    public int status = -1;
    /**错误码 */
    public int errcode = -1;
    /**状态信息 */
    public string errmsg = "";

    /// <summary>
    /// Repeats the field initializers. -1 marks a result never filled from a response, since a
    /// successful parse sets status 0.
    /// </summary>
    public ModelBase()
    {
        status = -1;
        errcode = -1;
        errmsg = "";
    }

    /// <summary>
    /// Builds a result directly from values, with rawdata left null.
    /// </summary>
    public ModelBase(int status, int errcode, string msg)
    {
        this.status = status;
        this.errcode = errcode;
        errmsg = msg;
    }

    /// <summary>
    /// Calls the virtual paraseData, so the most derived override runs here, before the derived
    /// constructor body. C# runs derived field initializers before this base constructor, so a list
    /// set in the override is not reset afterwards. Derived JSON constructors therefore keep empty
    /// bodies.
    /// </summary>
    public ModelBase(LitJson.JsonData data)
    {
        paraseData(data);
    }

    /// <summary>
    /// Reads status, errcode and errmsg; the casts expect an integer, an integer and a string in
    /// the JSON.
    /// </summary>
    public virtual void paraseData(LitJson.JsonData data)
    {
        status = (int)data["status"];
        errcode = (int)data["errcode"];
        errmsg = (string)data["errmsg"];
        // The IDictionary cast lets Contains test for a key without indexing it. lists wins when
        // both keys exist, and with neither key rawdata keeps its previous value.
        if (((System.Collections.IDictionary)data).Contains("lists"))
        {
            rawdata = data["lists"];
        }
        else if (((System.Collections.IDictionary)data).Contains("data"))
        {
            rawdata = data["data"];
        }
    }

    /// <summary>
    /// Turns an error code into localized text through MultiLang keys. Codes 0 to 12 each have
    /// their own key, so 7 gives the errcode/err-password text; any other value, negative included,
    /// falls back to errcode/err-others.
    /// </summary>
    public static string ErrCodeToString(int errcode)
    {
        string result = "";
        switch (errcode)
        {
            case 0:
                result = MultiLang.text("errcode/success");
                break;
            case 1:
                result = MultiLang.text("errcode/err-parameters");
                break;
            case 2:
                result = MultiLang.text("errcode/err-token");
                break;
            case 3:
                result = MultiLang.text("errcode/err-format");
                break;
            case 4:
                result = MultiLang.text("errcode/err-email-not-exist");
                break;
            case 5:
                result = MultiLang.text("errcode/err-user-not-exist");
                break;
            case 6:
                result = MultiLang.text("errcode/err-account");
                break;
            case 7:
                result = MultiLang.text("errcode/err-password");
                break;
            case 8:
                result = MultiLang.text("errcode/err-timeout");
                break;
            case 9:
                result = MultiLang.text("errcode/err-network");
                break;
            case 10:
                result = MultiLang.text("errcode/err-server-forbidden");
                break;
            case 11:
                result = MultiLang.text("errcode/err-already-exist");
                break;
            case 12:
                result = MultiLang.text("errcode/err-already-delete");
                break;
            default:
                result = MultiLang.text("errcode/err-others");
                break;
        }
        return result;
    }

    /// <summary>
    /// Returns a public instance field by index from the fields declared on the runtime class
    /// itself. DeclaredOnly leaves out the inherited rawdata, status, errcode and errmsg. An index
    /// outside the array, such as 2 on LanguageData with its two fields path and version, returns
    /// an empty string.
    /// </summary>
    public override object getParam(int idx)
    {
        Type type = this.GetType();
        System.Reflection.BindingFlags bindingFlags = System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public;
        System.Reflection.FieldInfo[] fields = type.GetFields(bindingFlags);
        if (idx < 0 || idx >= fields.Length)
        {
            return "";
        }
        return fields[idx].GetValue(this);
    }
}
[Serializable]
public partial class ItemInfo : ModelBase
{
    //商品id    
    public string id;
    public string image_name;
    public string image_id;
    //crc
    public string crc;
    public string linktype;
    public string category;
    public string category_full;
    public string brand_id;
    public string vendor_id;
    public string brand_name;
    public string fav_count;
    public string view_count;
    public bool has_anim;
    public bool has_mat;
    public bool is_Top;
    public bool is_3D;
    public bool is_New;
    public string title;
    public string weburl;
    public string desc;
    public System.Collections.Generic.List<string> image_urls;
    public System.Collections.Generic.List<string> bigimage_urls;
    public ItemInfo()
    {
    }

    public ItemInfo(LitJson.JsonData data) : base(data)
    {
    }

    /// <summary>
    /// Fills one item from its own JSON object without calling the base, so status stays -1 and
    /// rawdata null. Counters such as fav_count arrive as strings, while the has_ and is_ flags
    /// must be JSON booleans. meta_type comes as a string and is parsed to int, so "3" becomes 3.
    /// </summary>
    public override void paraseData(LitJson.JsonData data)
    {
        this.id = (string)data["id"];
        this.image_name = (string)data["image_name"];
        this.image_id = (string)data["image_id"];
        this.linktype = (string)data["linktype"];
        this.category = (string)data["category"];
        this.category_full = (string)data["category_full"];

        this.fav_count = (string)data["fav_count"];
        this.view_count = (string)data["view_count"];
        this.has_anim = (bool)data["has_anim"];
        this.has_mat = (bool)data["has_mat"];
        this.is_Top = (bool)data["is_Top"];
        this.is_3D = (bool)data["is_3D"];
        this.is_New = (bool)data["is_New"];
        this.title = (string)data["title"];
        this.weburl = (string)data["weburl"];
        this.desc = (string)data["desc"];
        this.brand_id = (string)data["brand_id"];
        this.vendor_id = (string)data["vendor_id"];
        this.brand_name = (string)data["brand_name"];
        this.meta_type = int.Parse((string)data["meta_type"]);
        this.meta = (string)data["meta"];

        // Both URL lists are always replaced with new lists before filling, so an item with empty
        // arrays still has empty, non-null lists.
        this.image_urls = new System.Collections.Generic.List<string>();
        this.bigimage_urls = new System.Collections.Generic.List<string>();
        LitJson.JsonData imageUrlsData = data["image_urls"];
        if (imageUrlsData.Count > 0)
        {
            for (int i = 0; i < imageUrlsData.Count; i++)
            {
                this.image_urls.Add((string)imageUrlsData[i]);
            }

        }
        LitJson.JsonData bigImageUrlsData = data["bigimage_urls"];
        if (bigImageUrlsData.Count > 0)
        {
            for (int i = 0; i < bigImageUrlsData.Count; i++)
            {
                this.bigimage_urls.Add((string)bigImageUrlsData[i]);
            }
        }
    }
}
/**
 * 专辑
 */
[Serializable]
public class AlbumItem : ModelBase
{
    /**专辑ID */
    public string id;
    /**品牌ID */
    public string brand;
    /**分类ID */
    public string category;
    /**专辑级别1,2,3,4 */
    public string album;
    /**专辑标题 */
    public string title;
    /**专辑副标题 */
    public string subtitle;
    /**专辑图片URL */
    public string image;
    /**专辑描述 */
    public string desc;
    /**IsStar 推 */
    public string star;
    /// <summary>
    /// Made for each element of AlbumListData's lists array.
    /// </summary>
    public AlbumItem()
    {
    }

    public AlbumItem(LitJson.JsonData data) : base(data)
    {
    }

    /// <summary>
    /// Reads the nine album fields as strings, as sent, with no conversion; the base fields are not
    /// read.
    /// </summary>
    public override void paraseData(LitJson.JsonData data)
    {
        this.id = (string)data["id"];
        this.brand = (string)data["brand"];
        this.category = (string)data["category"];
        this.album = (string)data["album"];
        this.title = (string)data["title"];
        this.subtitle = (string)data["subtitle"];
        this.image = (string)data["image"];
        this.desc = (string)data["desc"];
        this.star = (string)data["star"];

    }
}
/**
 * 供应商
 */
[Serializable]
public class VendorItem : ModelBase
{
    /**供应商 ID */
    public string id;
    /**供应商名称 */
    public string name;
    /**供应商特色描述 */
    public string desc;
    /**供应商LOGO */
    public string image;
    /**供应商链接 */
    public string url;
    /**拥有品牌数 */
    public int brand_count;

    /// <summary>
    /// Vendor entry parsed from a single JSON object.
    /// </summary>
    public VendorItem()
    {
    }

    public VendorItem(LitJson.JsonData data) : base(data)
    {
    }

    /// <summary>
    /// brand_count is the only integer field and needs an integer JSON value; the other five are
    /// strings.
    /// </summary>
    public override void paraseData(LitJson.JsonData data)
    {
        this.id = (string)data["id"];
        this.name = (string)data["name"];
        this.desc = (string)data["desc"];
        this.image = (string)data["image"];
        this.url = (string)data["url"];
        this.brand_count = (int)data["brand_count"];
    }
}
/**
 * 品牌
 */
[Serializable]
public class BrandItem : ModelBase
{/**品牌id */
    public string id;
    /**品牌名称 */
    public string name;
    /**品牌描述 */
    public string desc;
    /**品牌头像 */
    public string image;
    /**个人中心页：标题 */
    public string title;
    /**拥有专辑数 */
    public string albums;

    /// <summary>
    /// Made for each element by BrandListData and once by BrandInfoData.
    /// </summary>
    public BrandItem()
    {
    }

    public BrandItem(LitJson.JsonData data) : base(data)
    {
    }

    /// <summary>
    /// Reads six string fields. The album count stays a string here, unlike VendorItem.brand_count.
    /// </summary>
    public override void paraseData(LitJson.JsonData data)
    {
        this.id = (string)data["id"];
        this.name = (string)data["name"];
        this.desc = (string)data["desc"];
        this.image = (string)data["image"];
        this.title = (string)data["title"];
        this.albums = (string)data["albums"];
    }
}
/**
 * 分类
 */
[Serializable]
public class CategoryItem : ModelBase
{
    /**分类id */
    public string id;
    /** 上级分类ID */
    public string pid;
    /** 分类缩写 */
    public string cate;
    /** 分类名称 */
    public string name;
    /** 分类路径 */
    public string path;
    /** 默认分类图片 */
    public string pic;
    /**分类半透图标 */
    public string pic1;

    /// <summary>
    /// Made for each element of CategoryData's lists array.
    /// </summary>
    public CategoryItem()
    {
    }

    public CategoryItem(LitJson.JsonData data) : base(data)
    {
    }

    /// <summary>
    /// All seven fields are read as strings without checks; the base fields stay at their defaults.
    /// </summary>
    public override void paraseData(LitJson.JsonData data)
    {
        this.id = (string)data["id"];
        this.pid = (string)data["pid"];
        this.cate = (string)data["cate"];
        this.name = (string)data["name"];
        this.path = (string)data["path"];
        this.pic = (string)data["pic"];
        this.pic1 = (string)data["pic1"];
    }
}
[Serializable]
public class DIYItem : ModelBase
{
    public string id;
    // string 创建用户
    public string user;
    // string title 标题
    public string title;

    // string level "N/A 或者 A,B,C",
    public string level;

    public string version;
    // string ispublic true/false"  
    public string ispublic;
    // string ser  项目序列串"
    public string ser;
    // string image DIY效果图",
    public string image;
    // string time 制作的时间戳（MYSQL timestamp)
    public string time;

    public DIYItem()
    {
    }

    public DIYItem(LitJson.JsonData data) : base(data)
    {
    }

    /// <summary>
    /// title is read from the name key, not from a title key, so renaming either side needs this
    /// line changed.
    /// </summary>
    public override void paraseData(LitJson.JsonData data)
    {
        this.id = (string)data["id"];
        this.user = (string)data["user"];
        this.title = (string)data["name"];
        this.level = (string)data["level"];
        this.version = (string)data["version"];
        this.ispublic = (string)data["ispublic"];
        this.ser = (string)data["ser"];
        this.image = (string)data["image"];
        this.time = (string)data["time"];
    }
}
[Serializable]
public class NotifyItem : ModelBase
{
    public string id;
    //string time 时间戳（MYSQL timestamp)
    public string time;
    //string title 标题
    public string title;
    //string author 来自
    public string author;
    //content text 消息内容
    public string content;
    //linkurl string 链接url,如果不为空，则点击跳转
    public string linkurl;
    //string image url 图像url，为空时为缺省图。
    public System.Collections.Generic.List<string> image_urls;
    public NotifyItem()
    {
    }

    public NotifyItem(LitJson.JsonData data) : base(data)
    {
    }

    /// <summary>
    /// image_urls is always created, so an empty array gives an empty list; the loop needs no Count
    /// guard.
    /// </summary>
    public override void paraseData(LitJson.JsonData data)
    {
        this.id = (string)data["id"];
        this.title = (string)data["title"];
        this.time = (string)data["time"];
        this.author = (string)data["author"];
        this.content = (string)data["content"];
        this.linkurl = (string)data["linkurl"];
        this.image_urls = new System.Collections.Generic.List<string>();
        LitJson.JsonData imageUrlsData = data["image_urls"];
        for (int i = 0; i < imageUrlsData.Count; i++)
        {
            this.image_urls.Add((string)imageUrlsData[i]);
        }
    }
}
[Serializable]
public class SellerItem : ModelBase
{
    //经销商id
    public string id;
    //经销商名
    public string name;
    //经销商图片
    public string thumb;
    //描述
    public string desc;
    //电话
    public string phone;
    //地理位置
    public string location;
    //地图http链接
    public string mapurl;
    //经销商网站
    public string weburl;
    public SellerItem()
    {
    }

    public SellerItem(LitJson.JsonData data) : base(data)
    {
    }

    /// <summary>
    /// Reads eight string fields for one seller, in the order the fields are declared.
    /// </summary>
    public override void paraseData(LitJson.JsonData data)
    {
        this.id = (string)data["id"];
        this.name = (string)data["name"];
        this.thumb = (string)data["thumb"];
        this.desc = (string)data["desc"];
        this.phone = (string)data["phone"];
        this.location = (string)data["location"];
        this.mapurl = (string)data["mapurl"];
        this.weburl = (string)data["weburl"];
    }
}
/// <summary>
/// Id, picture and names in two languages for one entry, parsed from a single JSON object.
/// </summary>
[Serializable]
public class SpaceItem : ModelBase
{
    public string id;
    public string name;
    public string cn_name;
    public string en_name;
    public string pic;
    public SpaceItem()
    {
    }

    public SpaceItem(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        this.id = (string)data["id"];
        this.pic = (string)data["pic"];
        this.name = (string)data["name"];
        this.cn_name = (string)data["cn_name"];
        this.en_name = (string)data["en_name"];
    }
}
/// <summary>
/// Same fields and parsing as SpaceItem.
/// </summary>
[Serializable]
public class StyleItem : ModelBase
{
    public string id;
    public string name;
    public string cn_name;
    public string en_name;
    public string pic;
    public StyleItem()
    {
    }

    public StyleItem(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        this.id = (string)data["id"];
        this.pic = (string)data["pic"];
        this.name = (string)data["name"];
        this.cn_name = (string)data["cn_name"];
        this.en_name = (string)data["en_name"];
    }
}
/// <summary>
/// Sellers. On status 0 each lists element becomes a SellerItem; otherwise the initial empty list
/// remains.
/// </summary>
[Serializable]
public class SellerData : ModelBase
{
    public System.Collections.Generic.List<SellerItem> lists = new System.Collections.Generic.List<SellerItem>();
    public SellerData()
    {
    }

    public SellerData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<SellerItem>();
                    rawdata = data["lists"];
                    for (int i = 0; i < rawdata.Count; i++)
                    {
                        lists.Add(new SellerItem(rawdata[i]));
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// Status-only result for a reset request.
/// </summary>
[Serializable]
public class ResetData : ModelBase
{
    public ResetData()
    {
    }

    public ResetData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// Status-only result for removing a favourite.
/// </summary>
[Serializable]
public class RemoveFavData : ModelBase
{
    public RemoveFavData()
    {
    }

    public RemoveFavData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// Registered user returned by the server. type is kept as a string here, while LoginData parses it
/// to int.
/// </summary>
[Serializable]
public class RegisterData : ModelBase
{
    public string id;
    public string type;
    public string photo;
    public string name;
    public string invite;
    public string email;
    public string belong;
    public string token;
    public string phone;
    public RegisterData()
    {
    }

    public RegisterData(LitJson.JsonData data) : base(data)
    {
    }

    /// <summary>
    /// All nine fields are read from the top level on status 0 and stay null on any other status.
    /// </summary>
    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    photo = (string)data["photo"];
                    name = (string)data["name"];
                    invite = (string)data["invite"];
                    id = (string)data["id"];
                    type = (string)data["type"];
                    email = (string)data["email"];
                    belong = (string)data["belong"];
                    token = (string)data["token"];
                    phone = (string)data["phone"];
                    break;
                }
        }
    }
}
/// <summary>
/// Same fields and parsing as RegisterData, without phone.
/// </summary>
[Serializable]
public class ReginviteData : ModelBase
{
    public string id;
    public string type;
    public string photo;
    public string name;
    public string invite;
    public string email;
    public string belong;
    public string token;
    public ReginviteData()
    {
    }

    public ReginviteData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    photo = (string)data["photo"];
                    name = (string)data["name"];
                    invite = (string)data["invite"];
                    id = (string)data["id"];
                    type = (string)data["type"];
                    email = (string)data["email"];
                    belong = (string)data["belong"];
                    token = (string)data["token"];
                    break;
                }
        }
    }
}
/// <summary>
/// Status-only result; its payload, if any, sits in rawdata.
/// </summary>
[Serializable]
public class QuitotionData : ModelBase
{
    public QuitotionData()
    {
    }

    public QuitotionData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// Status-only result with an empty status 0 branch.
/// </summary>
[Serializable]
public class PromotionData : ModelBase
{
    public PromotionData()
    {
    }

    public PromotionData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                break;
        }
    }
}
/// <summary>
/// User profile. On status 0 eleven string fields are read from the top level of the response.
/// </summary>
[Serializable]
public class ProfileData : ModelBase
{
    public string photo;
    public string name;
    public string invite;
    public string company;
    public string position;
    public string mobile;
    public string telephone;
    public string email;
    public string address;
    public string belong;
    public string description;
    public ProfileData()
    {
    }

    public ProfileData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    photo = (string)data["photo"];
                    name = (string)data["name"];
                    invite = (string)data["invite"];
                    company = (string)data["company"];
                    position = (string)data["position"];
                    mobile = (string)data["mobile"];
                    telephone = (string)data["telephone"];
                    email = (string)data["email"];
                    belong = (string)data["belong"];
                    address = (string)data["address"];
                    description = (string)data["description"];
                    break;
                }
        }
    }
}
/// <summary>
/// Items to show, rebuilt as ItemInfo objects from the lists array on status 0.
/// </summary>
[Serializable]
public class ProdShowData : ModelBase
{
    public System.Collections.Generic.List<ItemInfo> lists = new System.Collections.Generic.List<ItemInfo>();
    public ProdShowData()
    {
    }

    public ProdShowData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<ItemInfo>();
                    rawdata = data["lists"];
                    for (int i = 0; i < rawdata.Count; i++)
                    {
                        lists.Add(new ItemInfo(rawdata[i]));
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// Items on sale, with the same replace-then-fill flow as ProdShowData.
/// </summary>
[Serializable]
public class OnSaleData : ModelBase
{
    public System.Collections.Generic.List<ItemInfo> lists = new System.Collections.Generic.List<ItemInfo>();
    public OnSaleData()
    {
    }

    public OnSaleData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<ItemInfo>();
                    rawdata = data["lists"];
                    for (int i = 0; i < rawdata.Count; i++)
                    {
                        lists.Add(new ItemInfo(rawdata[i]));
                    }
                    break;
                }
        }
    }
}
/// <summary>
/// Notifications. On status 0 each lists element becomes a NotifyItem, which builds its own image
/// list.
/// </summary>
[Serializable]
public class NotifyData : ModelBase
{
    public System.Collections.Generic.List<NotifyItem> lists = new System.Collections.Generic.List<NotifyItem>();
    public NotifyData()
    {
    }

    public NotifyData(LitJson.JsonData data) : base(data)
    {
    }

    public override void paraseData(LitJson.JsonData data)
    {
        base.paraseData(data);
        switch (status)
        {
            case 0:
                {
                    lists = new System.Collections.Generic.List<NotifyItem>();
                    rawdata = data["lists"];
                    for (int i = 0; i < rawdata.Count; i++)
                    {
                        lists.Add(new NotifyItem(rawdata[i]));
                    }
                    break;
                }
        }
    }
}
