/*
 * Sets the object's local rotation between the From and To Euler angles, using the factor passed
 * to OnUpdate.
 */
using UnityEngine;

[AddComponentMenu("BetweenUI/Rotation")]
public class BetweenRotation : BetweenBase {

    public Vector3 From;
    public Vector3 To;

    Transform trans;
    private Transform CachedTransform
    {
		get {
			if (trans == null)
			{
				trans = GetComponent<Transform>();
			}
			return trans;
		}
    }

    /// <summary>
    /// 获取或设置旋转
    /// </summary>
    private Quaternion Value
    {
        set 
        {
            CachedTransform.localRotation = value;
        }
    }

    protected override void OnUpdate(float timeFactor, bool isFinished)
    {
        // Each axis is lerped on its own, so 0 to 350 on one axis turns 350 degrees rather than
        // -10, and the factor is clamped to the range 0 to 1.
        Value = Quaternion.Euler(new Vector3(Mathf.Lerp(From.x, To.x, timeFactor), Mathf.Lerp(From.y, To.y, timeFactor), Mathf.Lerp(From.z, To.z, timeFactor)));
	}
}
