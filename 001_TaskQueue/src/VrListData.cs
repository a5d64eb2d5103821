/*
 * Performs the base parse only; status 0 extracts no further fields here.
 */
using LitJson;

public class VrListData : ModelBase
{
    public VrListData() : base() { }
    public VrListData(JsonData data) : base(data) { }
    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
        }
    }
}
