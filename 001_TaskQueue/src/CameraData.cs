/*
 * Holds camera settings as strings plus an int version. An instance is filled from defaults,
 * copied from another instance or read from a JSON object. getParam exposes the fields by index,
 * and toString flattens them into one semicolon-separated line.
 */
using LitJson;

public class CameraData : UICoreEventParam
{
    public int version;
    public string ar_posz = "2";
    public string m3d_field;
    public string m3d_position;
    public string m3d_rotation;
    public string m3d_scale;

    public CameraData()
    {
        version = 1;
        ar_posz = "2";
        m3d_field = "42";
        m3d_position = "0,0,0";
        m3d_rotation = "0,0,0";
        m3d_scale = "1,1,1";
    }

    /// <summary>
    /// A null source returns early, leaving version at 0, ar_posz at "2" from its field
    /// initializer, and the other strings null.
    /// </summary>
    public CameraData(CameraData other)
    {
        if (other == null)
        {
            return;
        }
        version = other.version;
        ar_posz = other.ar_posz;
        m3d_field = other.m3d_field;
        m3d_position = other.m3d_position;
        m3d_rotation = other.m3d_rotation;
        m3d_scale = other.m3d_scale;
    }

    /// <summary>
    /// Each key must be present and hold the JSON type it is cast to, since no key is checked
    /// before it is read.
    /// </summary>
    public CameraData(JsonData data)
    {
        version = (int)data["version"];
        ar_posz = (string)data["ar_posz"];
        m3d_field = (string)data["m3d_field"];
        m3d_position = (string)data["m3d_position"];
        m3d_rotation = (string)data["m3d_rotation"];
        m3d_scale = (string)data["m3d_scale"];
    }

    public override object getParam(int idx)
    {
        switch (idx)
        {
            case 0: return version;
            case 1: return ar_posz;
            case 2: return m3d_field;
            case 3: return m3d_position;
            case 4: return m3d_rotation;
            case 5: return m3d_scale;
        }
        return null;
    }
    /// <summary>
    /// version is left out. The position, rotation and scale values contain commas themselves, so
    /// ';' separates the fields. The defaults give "2;42;0,0,0;0,0,0;1,1,1".
    /// </summary>
    public string toString()
    {
        return ar_posz + ";" + m3d_field + ";" + m3d_position + ";" + m3d_rotation + ";" + m3d_scale;
    }

}
