/*
 * With status 0 after the base parse, every element of the "lists" array becomes one VendorItem in
 * a new list; other statuses keep the previous list.
 */
using System.Collections.Generic;
using LitJson;

public class VendorListData : ModelBase
{
    public List<VendorItem> lists = new List<VendorItem>();
    public VendorListData() : base() { }
    public VendorListData(JsonData data) : base(data) { }

    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
            lists = new List<VendorItem>();
            rawdata = data["lists"];
            for (int i = 0; i < rawdata.Count; i++)
            {
                lists.Add(new VendorItem(rawdata[i]));
            }
        }
    }
}
