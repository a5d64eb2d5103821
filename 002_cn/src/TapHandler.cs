/*
 * Tells single taps from double taps by counting releases of mouse button 0 frame by frame. A
 * first release starts a timer. If a second release arrives within DOUBLE_TAP_MAX_DELAY, the
 * double-tap path runs; otherwise the single-tap path triggers camera autofocus and then the
 * subscriber. While the menu animator reports that it is visible, the count is reset and taps are
 * ignored.
 */
using UnityEngine;

public class TapHandler : MonoBehaviour
{
    public delegate void TapEvent();

    public TapEvent OnDoubleClick;
    public TapEvent OnSingleClick;

    /* Time threshold between two clicks to detect a double-click */
    const float DOUBLE_TAP_MAX_DELAY = 0.5f;

    /* Counter of the number of taps */
    int mTapCount;
    float mTimeSinceLastTap;

    MenuAnimator mMenuAnim;
    private void Start()
    {
        mTapCount = 0;
        mTimeSinceLastTap = 0.0f;
        mMenuAnim = FindObjectOfType<MenuAnimator>();
    }

    private void Update()
    {
        // Resetting here discards a half-finished tap, so a single tap made just before the menu
        // opens never fires.
        if (mMenuAnim && mMenuAnim.IsVisible())
        {
            mTapCount = 0;
            mTimeSinceLastTap = 0.0f;
        }
        else
        {
            HandleTap();
        }
    }


    private void HandleTap()
    {

        // The count is checked before this frame's release is added, so taps take effect a frame
        // later. For example, a second tap 0.3 s after the first makes the count 2, and the double
        // tap fires on the next frame; with no second tap, the single tap fires once the
        // accumulated time passes 0.5 s.
        if (mTapCount == 1)
        {
            mTimeSinceLastTap += Time.deltaTime;
            if (mTimeSinceLastTap > DOUBLE_TAP_MAX_DELAY)
            {
                // If much time is spent since the first click, it is a single click
                OnSingleTapConfirmed();
                mTapCount = 0;
                mTimeSinceLastTap = 0.0f;
            }
        }
        else if (mTapCount == 2)
        {
            // If the user clicked fast two times, it is a double click
            OnDoubleTap();
            mTimeSinceLastTap = 0.0f;
            mTapCount = 0;
        }

        if (Input.GetMouseButtonUp(0))
        {
            mTapCount++;
        }
    }

    protected virtual void OnSingleTapConfirmed()
    {
        var camSettings = GetComponentInChildren<CameraSettings>();
        if (camSettings)
        {
            camSettings.TriggerAutofocusEvent();
        }
        if (OnSingleClick != null)
        {
            OnSingleClick();
        }
    }

    protected virtual void OnDoubleTap()
    {
        if (OnDoubleClick != null)
        {
            OnDoubleClick();
        }
    }

}
