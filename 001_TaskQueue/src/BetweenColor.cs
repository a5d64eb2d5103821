/*
 * Drives the colour of the Graphic on the same object, which RequireComponent guarantees, by
 * blending From to To with the factor passed to OnUpdate.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
[AddComponentMenu("BetweenUI/Color")]
public class BetweenColor : BetweenBase {

	public Color From = Color.white;
	public Color To = Color.white;

	private Graphic graphic;

	//获取或设置颜色
	public Color Value
	{
		get {
			if (graphic == null)
			{
				graphic = GetComponent<Graphic>();
			}
			return graphic.color;
		}

		set {
			if (graphic == null)
			{
				graphic = GetComponent<Graphic>();
			}
			graphic.color = value;
		}
	}

    protected override void OnUpdate(float factor, bool isFinished) {
		// Color.Lerp clamps factor to the range 0 to 1.
		Value = Color.Lerp(From, To, factor);
    }
}
