/*
 * Animates a UI element's local scale between From and To as the base class reports progress,
 * through a RectTransform fetched on first use and then cached.
 */
using UnityEngine;

[AddComponentMenu("BetweenUI/Scale")]
public class BetweenScale : BetweenBase
{
    public Vector3 From = Vector3.one;

    public Vector3 To = Vector3.one;
    private RectTransform trans;
    private RectTransform CachedTransform
    {
        get
        {
            if (trans == null)
            {
                trans = GetComponent<RectTransform>();
            }
            return trans;
        }
    }

    public Vector3 Value
    {
        get { return CachedTransform.localScale; }
        set { CachedTransform.localScale = value; }
    }

    protected override void OnUpdate(float timeFactor, bool isFinished)
    {
        // Linear blend: timeFactor 0 gives From and 1 gives To. With From (1,1,1), To (2,2,2) and
        // timeFactor 0.25, the scale is (1.25,1.25,1.25).
        Value = From * (1 - timeFactor) + To * timeFactor;
    }
}
