/*
 * Sets the From position of a BetweenPosition on the same object to (Screen.width, 0, 0),
 * recomputed whenever UIElement calls setValue. getValue reports that same width.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
// UIAutoPosition
public class UIAutoPosition : UIElement
{
    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
    }

    public override void setValue()
    {
        
        BetweenPosition betweenPosition = this.GetComponent<BetweenPosition>();
        if (betweenPosition != null)
        {
            betweenPosition.From = new Vector3(Screen.width, 0, 0);
        }
    }

    public override float getValue()
    {
        return Screen.width;
    }
}
