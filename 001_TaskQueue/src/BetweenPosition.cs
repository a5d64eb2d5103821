/*
 * Moves a RectTransform between From and To with DOTween rather than through OnUpdate. PlayForward
 * jumps to From and tweens to To, PlayReverse does the opposite, and either one raises OnFinish
 * when the tween completes. isMoveUI chooses whether the tween targets the anchored position or
 * the local position.
 */
using UnityEngine;
using DG.Tweening;

[AddComponentMenu("BetweenUI/Position")]
public class BetweenPosition : BetweenBase {

    public Vector3 From;
    public Vector3 To;

    RectTransform trans;
    private RectTransform CachedTransform
    {
		get {
			if (trans == null)
			{
				trans = GetComponent<RectTransform>();
			}
			return trans;
		}
	}

    /// <summary>
    /// 获取或设置位移
    /// </summary>
    private Vector3 Value
    {
        set 
        {
            CachedTransform.anchoredPosition = value;
        }
    }

    protected override void OnUpdate(float timeFactor, bool isFinished)
    {

    }

    public override void PlayForward()
    {
        RectTransform _rectTransform = GetComponent<RectTransform>();
        // Setting the start point first, in the space the tween runs in, makes each play begin
        // from the same place, whatever the object's current position.
        if (isMoveUI)
        {
            _rectTransform.anchoredPosition3D = From;
            // The true argument snaps the tween to whole-number values.
            _rectTransform.DOAnchorPos3D(To, Duration, true).OnComplete(PlayCallback);
        }
        else
        {
            _rectTransform.localPosition = From;
            _rectTransform.DOLocalMove(To, Duration, true).OnComplete(PlayCallback);
        }
    }
 
    public override void PlayReverse()
	{
        RectTransform _rectTransform = GetComponent<RectTransform>();
        if (isMoveUI)
        {
            _rectTransform.anchoredPosition3D = To;
            _rectTransform.DOAnchorPos3D(From, Duration).OnComplete(PlayCallback);
        }
        else
        {
            _rectTransform.localPosition = To;
            _rectTransform.DOLocalMove(From, Duration).OnComplete(PlayCallback);
        }
    }
    
    private void PlayCallback()
    {
        OnFinish.Invoke();
    }
}
