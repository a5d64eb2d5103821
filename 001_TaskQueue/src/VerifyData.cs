/*
 * Only the base parse runs; its status-0 branch reads nothing else.
 */
using LitJson;

public class VerifyData : ModelBase
{
    public VerifyData() : base() { }
    public VerifyData(JsonData data) : base(data) { }
    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
        }
    }
}
