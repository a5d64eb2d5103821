/*
 * Gives the RectTransform a height of 1136 scaled by the screen's width-to-height ratio and
 * adjusts its width by the difference. getValue returns that difference.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIAutoRotate : UIElement {

    private float mStandHeight = 1136;
    private float mStandWidth = 640;
    // Use this for initialization
    public override void Start () {
		base.Start();
	}

	public override void OnEnable(){
		base.OnEnable();
	}
	// Update is called once per frame
	public override void Update () {
		base.Update();
	}

    //Logic 同步到UI上
    public override void setValue()
    {

        RectTransform rt = this.GetComponent<RectTransform>();

        // On a 640x1136 screen the height is 1136 * 640 / 1136 = 640 and PaddingH is -496.
        // sizeDelta then becomes (496, 640).
        float __height = mStandHeight * (Screen.width * 1.0f / Screen.height);
        float PaddingH = __height - mStandHeight;

        rt.sizeDelta = new Vector2(-PaddingH, __height);
    }

    public override float getValue()
    {
        float __height = mStandHeight * (Screen.width * 1.0f / Screen.height);
        float PaddingH = __height - mStandHeight;

        return PaddingH;
    }
}
