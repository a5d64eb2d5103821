/*
 * After the base parse, and only when status is 0, each element of the "lists" array becomes one
 * SpaceItem in a fresh list, so parsing again never adds to old entries.
 */
using System.Collections.Generic;
using LitJson;

public class SpaceData : ModelBase
{
    public List<SpaceItem> lists = new List<SpaceItem>();
    public SpaceData() : base() { }
    public SpaceData(JsonData data) : base(data) { }

    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
            lists = new List<SpaceItem>();
            rawdata = data["lists"];
            for (int i = 0; i < rawdata.Count; i++)
            {
                lists.Add(new SpaceItem(rawdata[i]));
            }
        }
    }
}
