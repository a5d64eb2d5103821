/*
 * After the base parse, and only when status is 0, each element of "lists" becomes one ItemInfo in
 * a freshly created list, so reparsing replaces the old entries.
 */
using System.Collections.Generic;
using LitJson;

public class VendorData : ModelBase
{
    public List<ItemInfo> lists = new List<ItemInfo>();
    public VendorData() : base() { }
    public VendorData(JsonData data) : base(data) { }

    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
            lists = new List<ItemInfo>();
            rawdata = data["lists"];
            for (int i = 0; i < rawdata.Count; i++)
            {
                lists.Add(new ItemInfo(rawdata[i]));
            }
        }
    }
}
