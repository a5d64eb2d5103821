/*
 * When status is 0 after the base parse, the "lists" array is rebuilt into a new list with one
 * StyleItem per element; an empty array gives an empty list.
 */
using System.Collections.Generic;
using LitJson;

public class StyleData : ModelBase
{
    public List<StyleItem> lists = new List<StyleItem>();
    public StyleData() : base() { }
    public StyleData(JsonData data) : base(data) { }

    public override void paraseData(JsonData data)
    {
        base.paraseData(data);
        if (status == 0)
        {
            lists = new List<StyleItem>();
            rawdata = data["lists"];
            for (int i = 0; i < rawdata.Count; i++)
            {
                lists.Add(new StyleItem(rawdata[i]));
            }
        }
    }
}
