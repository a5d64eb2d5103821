/*
 * After the base parse, status 0 copies the "name" and "invite" strings from the response; any
 * other status leaves both fields unchanged.
 */
using LitJson;

public class VerifyCodeData : ModelBase
{
    public string name;
    public string invite;
    public VerifyCodeData() : base() { }
    public VerifyCodeData(JsonData data) : base(data) { }

    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
            name = (string)data["name"];
            invite = (string)data["invite"];
        }
    }
}
