/*
 * After the base parse, and only when status is 0, a new list is filled with one VendorItem per
 * element of "lists", replacing earlier entries.
 */
using System.Collections.Generic;
using LitJson;

public class VendorShowData : ModelBase
{
    public List<VendorItem> lists = new List<VendorItem>();
    public VendorShowData() : base() { }
    public VendorShowData(JsonData data) : base(data) { }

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
