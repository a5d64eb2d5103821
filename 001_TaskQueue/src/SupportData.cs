/*
 * Runs only the base parse; a status of 0 adds no fields of its own.
 */
using LitJson;

public class SupportData : ModelBase
{
    public SupportData() : base() { }
    public SupportData(JsonData data) : base(data) { }

    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
        }
    }
}
