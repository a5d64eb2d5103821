/*
 * Besides the JSON constructor, a three-value constructor passes its arguments straight to the
 * base. Parsing reads version, force, android_url and ios_url as strings, and only when status is
 * 0 after the base parse.
 */
using LitJson;

public class VersionData : ModelBase
{
    public VersionData() : base() { }
    public VersionData(int s, int e, string msg) : base(s, e, msg) { }

    public VersionData(JsonData data) : base(data) { }

    public string version;
    public string force;
    public string android_url;
    public string ios_url;

    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
            version = (string)data["version"];
            force = (string)data["force"];
            android_url = (string)data["android_url"];
            ios_url = (string)data["ios_url"];
        }
    }
}
