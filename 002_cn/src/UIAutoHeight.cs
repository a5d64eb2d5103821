/*
 * Computes a height in the 640x1136 reference layout from the current screen size. setValue
 * applies it as the RectTransform's height at the origin, and getValue returns the same number.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIAutoHeight : UIElement {

	public float divideBy = 2.0f;

	public float aspect = 1.0f;

	public float marginHeight = 100;

	public float marginWidth = 80;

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

	/// <summary>
	/// Logic同步到UI上
	/// </summary>
	public override void setValue(){

		// -Size // 屏幕宽度一半
		float __screen = Screen.width / divideBy;

        // 边距
        float __margin = marginWidth * Screen.width / mStandWidth;

        //Logo 和边距比
        float __height = (__screen - __margin) * aspect + marginHeight * Screen.height / mStandHeight;

        // This converts back to reference units. On 640x1136 with defaults: (320 - 80) * 1 + 100 =
        // 340, then * 1136 / 1136 = 340. On 1280x2272, (640 - 160) + 200 = 680, then * 1136 / 2272
        // = 340.
        __height = __height * mStandHeight / Screen.height;

		RectTransform rt = this.GetComponent<RectTransform>();
		rt.anchoredPosition3D = new Vector3(0,0,0);
		rt.sizeDelta = new Vector2(0,__height);
	}

    public override float getValue()
    {
		float __screen = Screen.width / divideBy;

		// 边距
		float __margin = marginWidth * Screen.width / mStandWidth;

		//Logo 和边距比
		float __height = (__screen - __margin) * aspect + marginHeight * Screen.height / mStandHeight;


		__height = __height * mStandHeight / Screen.height;

		return __height;
    }
}
