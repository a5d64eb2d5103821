/*
 * When status is 0 after the base parse, builds one VendorItem from the "data" object; this.data
 * names the field, not the parameter of the same name.
 */
using LitJson;

public class VendorInfoData : ModelBase
{
    public VendorItem data;
    public VendorInfoData() : base() { }
    public VendorInfoData(JsonData data) : base(data) { }

    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
            this.data = new VendorItem(data["data"]);
        }
    }
}
