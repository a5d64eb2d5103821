/*
 * After the base parse, a status of 0 reads the response's "path" string; any other status leaves
 * path as it was.
 */
using LitJson;

public class UpdateProfileData : ModelBase
{
    public string path;
    public UpdateProfileData() : base() { }
    public UpdateProfileData(JsonData data) : base(data) { }

    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
            path = (string)data["path"];
        }
    }
}
