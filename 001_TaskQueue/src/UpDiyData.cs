/*
 * Reads the string "path" from the response after the base parse, only when status is 0; otherwise
 * path keeps its previous value.
 */
using LitJson;

public class UpDiyData : ModelBase
{
    public string path;
    public UpDiyData() : base() { }
    public UpDiyData(JsonData data) : base(data) { }

    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
            path = (string)data["path"];
        }
    }
}
