/*
 * Turns each frame's touches into changes to the selected Transform, mOperateObject. One finger
 * picks and drags, picks and reports taps, or tilts and spins the object. Two fingers rotate, pan,
 * scale or dolly it. The branch is chosen by IsInteraction and OperationType. Update dispatches on
 * the touch count, then records this frame's touches in mLastTouches, and the next frame uses that
 * record to reject touches it never saw begin. The two-finger handlers call doTouchUpdate to sort
 * motion into pinch or move counts, and they act only once a count passes USE_THRESHOLD. Listener
 * lists are called at begin, at each change and at end, and the begin result sets IsAllowGesture
 * for the rest of the touch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZentaTo.Mutual;

public class TouchGesture: IGesture
{
    /// <summary>
    /// Count that a two-finger pinch or move tally must exceed before it takes effect;
    /// doTouchUpdate also caps each tally at twice this, which is 4.
    /// </summary>
    const int USE_THRESHOLD = 2;
    /// <summary>
    /// Moved frames a one-finger drag or spin must reach before it takes effect; in UpdatePosition
    /// it is also the most moved frames a touch may have and still count as a tap.
    /// </summary>
    const int SWEEP_THRESHOLD = 3;
    Vector2 oldPosition1;
    Vector2 oldPosition2;
    float lastOffset;
    int pinchCnt = 0;
    int moveCnt = 0;
    int sweepCnt = 0; //short move cnt
    int skipCnt = 0;
    int screenHeight;
    int screenWidth;
    /// <summary>
    /// Screen diagonal in pixels, used to scale finger distances. For 1920x1080: sqrt(4852800) ≈
    /// 2202.9, floored to 2202.
    /// </summary>
    int screenBevel;
    float lastMoveTime;
    /// <summary>
    /// Last point hit on the object's plane; Vector3.zero stands for unset and is restored after
    /// two-finger frames and when a drag ends.
    /// </summary>
    Vector3 lastPlanePoint;
    Vector3 deltaPlanePoint;

    /// <summary>
    /// Touches from the previous frame, keyed by fingerId.
    /// </summary>
    Dictionary<int, Touch> mLastTouches = new Dictionary<int, Touch>();

    void Start()
    {
        screenHeight = Screen.height;
        screenWidth = Screen.width;
        int bevelSquare = Screen.width*Screen.width + Screen.height*Screen.height;
        screenBevel = Mathf.FloorToInt(Mathf.Sqrt(bevelSquare));
    }

    void Update()
    {
        if (MainCamera == null)
            return;

        if (Input.touchCount == 1)
        {
            Touch touch1 = Input.GetTouch(0);
            // One-finger input is dropped over UI, when the previous frame had two or more touches
            // (for example when one finger of a pinch lifts), or when the finger was not seen last
            // frame and is not just beginning.
            if (IsUIRaycastTargetHit(touch1.position) || mLastTouches.Count > 1 || touch1.phase != TouchPhase.Began && !mLastTouches.ContainsKey(touch1.fingerId))
            {
                MixDebug.Log("What the fuck1!!!");
                return;
            }

            if (this.IsInteraction)
            {
                this.UpdateInteraction(touch1);
            }
            else if (OperationType == OperateType.PLAYER_ROTATE)
            {
                this.UpdatePosition(touch1);
            }
            else if (OperationType == OperateType.PLAYER_ROTATE_720) {
                this.UpdateRotation720(touch1);
            }
            else
            {
                this.UpdatePosition(touch1);
            }
        }
        else if (Input.touchCount == 2)
        {
            Touch touch1 = Input.GetTouch(0);
            Touch touch2 = Input.GetTouch(1);

            // Same continuity check for both fingers, but a failure here only logs; the frame
            // still resets lastPlanePoint and is recorded below.
            if (touch1.phase != TouchPhase.Began && !mLastTouches.ContainsKey(touch1.fingerId)
                || touch2.phase != TouchPhase.Began && !mLastTouches.ContainsKey(touch2.fingerId))
            {
                MixDebug.Log("What the fuck2!!!");
            }
            else if (this.IsInteraction)
            {
                this.UpdateInteraction(touch1, touch2);
            }
            else if (OperationType == OperateType.PLAYER_ROTATE)
            {
                this.UpdateRotation(touch1, touch2);
            }
            else if (OperationType == OperateType.PLAYER_ROTATE_720)
            {
                this.UpdateScaleAndPosition(touch1, touch2);
            }
            else
            {
                this.UpdateScaleAndRotation(touch1, touch2);
            }

            // Restores the unset point, so a later one-finger drag does not pin its height to a
            // point from before this gesture.
            this.lastPlanePoint = Vector3.zero;
        }

        // The snapshot is rebuilt after handling, so the checks above always compare against the
        // previous frame.
        mLastTouches.Clear();
        for (int i = 0; i < Input.touchCount; i++)
        {
            mLastTouches.Add(Input.GetTouch(i).fingerId, Input.GetTouch(i));
        }
    }

    void UpdateRotation720(Touch touch) {
        if (mOperateObject == null)
        {
            return;
        }

        // On Began, the start position and skipCnt are reset; the return values of the begin
        // listeners are ignored in this mode.
        if (touch.phase == TouchPhase.Began) {
            this.oldPosition1 = touch.position;

            skipCnt = 0;
            foreach (Func<Transform, Vector3, AttachType, bool> action in OnBeginObject)
            {
                action(mOperateObject, touch.position, AttachType.TOUCH_ONE);
            }
        }
        else if (touch.phase == TouchPhase.Moved) {
            ++skipCnt;
            if (skipCnt >= SWEEP_THRESHOLD) {
                Vector3 dpos = touch.position - this.oldPosition1;
                // Vertical drag becomes degrees, where a full screen height is 200. For example,
                // 54 px on a 1080 px screen gives 10 degrees.
                float delta = 200 * dpos.y / screenHeight;
                // Signed tilt of the object's up from world up (the sign comes from up.z) plus the
                // proposed step; the tilt is applied only while the result stays under 45 degrees.
                float angle = Mathf.Abs(Vector3.Angle(mOperateObject.up, Vector3.up) * (mOperateObject.up.z > 0 ? 1 : -1) + delta);
                if (angle < 45) {
                    mOperateObject.Rotate(MainCamera.transform.right * delta, Space.World);
                }

                // Horizontal drag spins the object about its own up, where a full screen width is
                // 200 degrees; dragging right turns it the negative way.
                mOperateObject.Rotate(-Vector3.up * 200 * dpos.x / screenWidth, Space.Self);
                foreach (Action<Transform, AttachType> action in OnRotateObject)
                {
                    action(mOperateObject, AttachType.TOUCH_ONE);
                }
            }
            // Updated on every moved frame, including skipped ones, so the first applied frame
            // uses only one frame's delta.
            this.oldPosition1 = touch.position;
        }
        else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            foreach (Action<Transform, Vector3, AttachType> action in OnEndObject)
            {
                action(mOperateObject, touch.position, AttachType.TOUCH_ONE);
            }
        }
    }

    void UpdateInteraction(Touch touch) {
        // Pan
        if (touch.phase == TouchPhase.Began) {
            this.oldPosition1 = touch.position;
            Ray ray = MainCamera.ScreenPointToRay(touch.position);
            // Interaction mode picks by raycast on Began, then reports drags and taps to
            // OnTriggerObject instead of moving anything.
            this.mPickedObject = this.getRaycastPick(ray);

            foreach (Func<Transform, Vector3, AttachType, bool> action in OnBeginObject)
            {
                IsAllowGesture = action(mOperateObject, touch.position, AttachType.TOUCH_ONE);
            }
        }
        else if (this.IsAllowGesture) {
            if (touch.phase == TouchPhase.Moved) {
                foreach (Action<Transform, ActionType> action in OnTriggerObject) {
                    action(this.mPickedObject, TouchActionType.TOUCH_DRAG);
                }
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                // An end within 0.1 px of the start counts as a tap and re-picks under the finger;
                // any other end is reported as a final drag.
                if (Vector2.Distance(touch.position, this.oldPosition1) <= 0.1f)
                {
                    Ray ray = MainCamera.ScreenPointToRay(touch.position);
                    this.mPickedObject = this.getRaycastPick(ray);
                    foreach (Action<Transform, ActionType> action in OnTriggerObject)
                    {
                        action(this.mPickedObject, TouchActionType.TOUCH_CLICK);
                    }
                }
                else {
                    foreach (Action<Transform, ActionType> action in OnTriggerObject)
                    {
                        action(this.mPickedObject, TouchActionType.TOUCH_DRAG);
                    }
                }

                foreach (Action<Transform, Vector3, AttachType> action in OnEndObject)
                {
                    action(mOperateObject, touch.position, AttachType.TOUCH_ONE);
                }
            }
        }
    }

    void UpdateInteraction(Touch touch1, Touch touch2) {
      
    }

    void UpdateScaleAndRotation(Touch touch1, Touch touch2)
    {
        if (mOperateObject == null)
        {
            return;
        }

        // Either finger beginning restarts classification. Only the last begin listener's result
        // survives in IsAllowGesture.
        if (touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began)
        {
            pinchCnt = 0;
            moveCnt = 0;

            foreach (Func<Transform, Vector3, AttachType, bool> action in OnBeginObject)
            {
                IsAllowGesture = action(mOperateObject, touch1.position, AttachType.TOUCH_ONE);
            }
        }
        else if (IsAllowGesture)
        {
            // doTouchUpdate always leaves at least one tally at zero, so at most one of these
            // branches runs in a frame.
            if (pinchCnt > USE_THRESHOLD)
            {
                this.doScale(touch1, touch2);
            }
            else if (moveCnt > USE_THRESHOLD)
            {
                // Only the first finger's move since last frame is used: a full width is 480
                // degrees and a full height is 620. For example, 100 px across a 1920 px width
                // gives 25 degrees.
                mOperateObject.Rotate(Vector3.up, -(touch1.position - this.oldPosition1).x * 480 / screenWidth, Space.Self);
                mOperateObject.Rotate(mOperateObject.up, -(touch1.position - this.oldPosition1).y * 620 / screenHeight, Space.Self);
                foreach (Action<Transform, AttachType> action in OnRotateObject)
                {
                    action(mOperateObject, AttachType.TOUCH_TWO);
                }
            }

            // Tallies change only when both fingers moved, and this must run before the old
            // positions are overwritten, since doTouchUpdate and doScale read them.
            if (touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved)
            {
                this.doTouchUpdate(touch1, touch2);
            }

            this.oldPosition1 = touch1.position;
            this.oldPosition2 = touch2.position;

            // End listeners are called only when the first finger ends or is cancelled.
            if (touch1.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Canceled)
            {
                foreach (Action<Transform, Vector3, AttachType> action in OnEndObject)
                {
                    action(mOperateObject, touch1.position, AttachType.TOUCH_ONE);
                }
            }
        }
    }

    void UpdateScaleAndPosition(Touch touch1, Touch touch2)
    {
        if (mOperateObject == null)
        {
            return;
        }

        if (touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began)
        {
            pinchCnt = 0;
            moveCnt = 0;

            foreach (Func<Transform, Vector3, AttachType, bool> action in OnBeginObject)
            {
                IsAllowGesture = action(mOperateObject, touch1.position, AttachType.TOUCH_ONE);
            }
        }
        else if (IsAllowGesture)
        {
            if (pinchCnt > USE_THRESHOLD)
            {
                this.doScale(touch1, touch2);
            }
            else if (moveCnt > USE_THRESHOLD)
            {
                Vector3 cameraDir = MainCamera.transform.forward;
                // Casts the current and previous first-finger positions onto a plane facing the
                // camera and adds the difference, so the object follows the finger across that
                // plane.
                Vector3 deltaPos = getCastPostion(cameraDir, touch1.position) - getCastPostion(cameraDir, oldPosition1);
                mOperateObject.position += deltaPos;

                foreach (Action<Transform, AttachType> action in OnMoveObject)
                {
                    action(mOperateObject, AttachType.TOUCH_TWO);
                }
            }

            if (touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved)
            {
                this.doTouchUpdate(touch1, touch2);
            }

            this.oldPosition1 = touch1.position;
            this.oldPosition2 = touch2.position;

            if (touch1.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Canceled)
            {
                foreach (Action<Transform, Vector3, AttachType> action in OnEndObject)
                {
                    action(mOperateObject, touch1.position, AttachType.TOUCH_ONE);
                }
            }
        }
    }

    void UpdateRotation(Touch touch1, Touch touch2)
    {
        if (mOperateObject == null)
        {
            return;
        }

        if (touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began)
        {
            pinchCnt = 0;
            moveCnt = 0;

            foreach (Func<Transform, Vector3, AttachType, bool> action in OnBeginObject)
            {
                IsAllowGesture = action(mOperateObject, touch1.position, AttachType.TOUCH_ONE);
            }
        }
        else if (IsAllowGesture)
        {
            // This mode has no pinch branch; pinch frames still update the tallies but do nothing.
            if (moveCnt > USE_THRESHOLD)
            {
                mOperateObject.Rotate(Vector3.up, -(touch1.position - this.oldPosition1).x * 480 / screenWidth, Space.Self);
                mOperateObject.Rotate(mOperateObject.up, -(touch1.position - this.oldPosition1).y * 620 / screenHeight, Space.Self);
                foreach (Action<Transform, AttachType> action in OnRotateObject)
                {
                    action(mOperateObject, AttachType.TOUCH_TWO);
                }
            }

            if (touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved)
            {
                this.doTouchUpdate(touch1, touch2);
            }

            this.oldPosition1 = touch1.position;
            this.oldPosition2 = touch2.position;

            if (touch1.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Canceled)
            {
                foreach (Action<Transform, Vector3, AttachType> action in OnEndObject)
                {
                    action(mOperateObject, touch1.position, AttachType.TOUCH_ONE);
                }
            }
        }
    }

    void UpdatePosition(Touch touch1, Touch touch2)
    {
        if (mOperateObject == null)
        {
            return;
        }

        // Two-finger pan with the same flow as UpdateScaleAndPosition, without the pinch branch.
        if (touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began)
        {
            pinchCnt = 0;
            moveCnt = 0;

            foreach (Func<Transform, Vector3, AttachType, bool> action in OnBeginObject)
            {
                IsAllowGesture = action(mOperateObject, touch1.position, AttachType.TOUCH_ONE);
            }
        }
        else if (IsAllowGesture)
        {
            if (moveCnt > USE_THRESHOLD)
            {
                Vector3 cameraDir = MainCamera.transform.forward;
                Vector3 deltaPos = getCastPostion(cameraDir, touch1.position) - getCastPostion(cameraDir, oldPosition1);
                mOperateObject.position += deltaPos;

                foreach (Action<Transform, AttachType> action in OnMoveObject)
                {
                    action(mOperateObject, AttachType.TOUCH_TWO);
                }
            }

            if (touch1.phase == TouchPhase.Moved && touch2.phase == TouchPhase.Moved)
            {
                this.doTouchUpdate(touch1, touch2);
            }

            this.oldPosition1 = touch1.position;
            this.oldPosition2 = touch2.position;

            if (touch1.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Canceled)
            {
                foreach (Action<Transform, Vector3, AttachType> action in OnEndObject)
                {
                    action(mOperateObject, touch1.position, AttachType.TOUCH_ONE);
                }
            }
        }
    }

    void UpdatePosition(Touch touch)
    {
        // One ray under the finger serves every phase below.
        Ray ray = MainCamera.ScreenPointToRay(touch.position);

        if (touch.phase == TouchPhase.Began)
        {
            sweepCnt = 0;
            this.skipCnt = 0;
            // On Began, a hit becomes the operated object and anchors lastPlanePoint on its
            // up-facing plane. Begin listeners get the picked object, which may be null, and that
            // point, which is the previous value if nothing was hit.
            this.mPickedObject = this.getRaycastPick(ray);
            if (this.mPickedObject != null)
            {
                this.mOperateObject = this.mPickedObject;
                this.lastPlanePoint = this.getCastPostion(mOperateObject.up, ray);
                this.lastMoveTime = Time.time;
                this.deltaPlanePoint = Vector3.zero;
            }

            foreach (Func<Transform, Vector3, AttachType, bool> action in OnBeginObject)
            {
                IsAllowGesture = action(mPickedObject, lastPlanePoint, AttachType.TOUCH_ONE);
            }
        }
        else if (IsAllowGesture)
        {
            if (touch.phase == TouchPhase.Moved)
            {
                ++this.sweepCnt;
                ++this.skipCnt;
                if (this.mPickedObject != null)
                {
                    this.mOperateObject = this.mPickedObject;
                    Vector3 planePoint = this.getCastPostion(this.mOperateObject.up, ray);
                    // Holds the drag at the height of the previous plane point, unless that point
                    // is the unset zero.
                    if (this.lastPlanePoint != Vector3.zero)
                    {
                        planePoint.y = this.lastPlanePoint.y;
                    }

                    this.deltaPlanePoint = planePoint - lastPlanePoint;
                    // A step is applied only if it is shorter than 2.5 units and the touch has
                    // moved for at least SWEEP_THRESHOLD frames.
                    if (this.deltaPlanePoint.magnitude < 2.5f && (this.skipCnt >= SWEEP_THRESHOLD))
                    {
                        float angle = Vector3.Angle(ray.direction, Vector3.down);
                        // Rays within 15 degrees of horizontal move the object along the plane
                        // delta by a time- and speed-scaled step. For example, 40 ms elapsed
                        // (delta 2) with a 22 px finger move on a 2202 px diagonal gives
                        // 2*10*22/2202 ≈ 0.2 units.
                        if (Mathf.Abs(90 - angle) < 15)
                        {
                            float delta = (Time.time - lastMoveTime) / 0.02f;
                            mOperateObject.position += this.deltaPlanePoint.normalized * delta * 10 * touch.deltaPosition.magnitude / screenBevel;
                        }
                        else
                        {
                            // no acceleration
                            mOperateObject.position += this.deltaPlanePoint;
                        }

                        foreach (Action<Transform, AttachType> action in OnMoveObject)
                        {
                            action(mOperateObject, AttachType.TOUCH_ONE);
                        }
                    }

                    // Refreshed on every moved frame, even when the step was rejected, so a
                    // rejected jump does not build up.
                    this.lastPlanePoint = planePoint;
                    this.lastMoveTime = Time.time;
                }
            }
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                // A touch that moved at most SWEEP_THRESHOLD frames is a tap. A tap on a different
                // object, or on nothing, fires the unselect listeners. A tap that hits something
                // fires the select listeners and makes the hit object the operated one. Tapping
                // empty space keeps mOperateObject.
                this.mPickedObject = this.getRaycastPick(ray);

                if (this.mOperateObject != null && this.mOperateObject != this.mPickedObject && sweepCnt <= SWEEP_THRESHOLD)
                {
                    foreach (Action<Transform, Transform, ClickType> action in OnUnSelectObject)
                    {
                        action(this.mOperateObject, mPickedObject, ClickType.OBJECT);
                    }
                }

                if (this.mOperateObject != null && this.mPickedObject != null && sweepCnt <= SWEEP_THRESHOLD)
                {
                    MixDebug.Log("Select Object:" + this.mPickedObject.name);
                    foreach (Action<Transform, ClickType> action in OnSelectObject)
                {
                        action(mPickedObject, ClickType.OBJECT);
                    }

                    this.mOperateObject = this.mPickedObject;
                }
                this.sweepCnt = 0;

                // Reset before the end listeners run, so they receive Vector3.zero as the point.
                this.lastPlanePoint = Vector3.zero;
                foreach (Action<Transform, Vector3, AttachType> action in OnEndObject)
                {
                    action(mPickedObject, lastPlanePoint, AttachType.TOUCH_ONE);
                }
            }
        }
    }

    private void doScale(Touch touch1, Touch touch2)
    {
        if (mOperateObject == null)
        {
            return;
        }

        // If two touches happened, Calculate the pinch value
        Vector2 currPosition1 = touch1.position;
        Vector2 currPosition2 = touch2.position;

        // Compares the gap between the fingers now with the gap at the previous frame.
        float newOffset = Vector2.Distance(currPosition1, currPosition2);
        float oldOffset = Vector2.Distance(this.oldPosition1, this.oldPosition2);
        float deltaOffset = Mathf.Abs(newOffset - oldOffset);

        MixDebug.Log("delta: " + deltaOffset + "  " + newOffset + "  " + oldOffset + "  " + deltaOffset / oldOffset);
        float delta = newOffset - oldOffset;
        // Applies only when the gap changes in the same direction as at the last call, so one
        // reversed frame is ignored and a zero change never applies; lastOffset is stored either
        // way.
        if (lastOffset * delta > 0)
        {
            if (this.RealScale)
            {
                // Uniform factor 1 + 4*delta/diagonal. For example, spreading 55 px on a 2202 px
                // diagonal gives about +10%. The change is refused if any axis would drop to 0.1
                // or below.
                float scale = delta * 4 / screenBevel;
                Vector3 oldScale = mOperateObject.localScale;
                Vector3 newScale = new Vector3(oldScale.x * (1 + scale), oldScale.y * (1 + scale), oldScale.z * (1 + scale));
                if (newScale.x > 0.1f && newScale.y > 0.1f && newScale.z > 0.1f)
                {
                    mOperateObject.localScale = newScale;
                    foreach (Action<Transform, AttachType> action in OnScaleObject)
                    {
                        action(mOperateObject, AttachType.TOUCH_TWO);
                    }
                }
            }
            else
            {
                // Otherwise the object moves toward the camera when the fingers spread, by a step
                // in proportion to its distance. The move is kept only if it stays over 0.3 from
                // the camera, but scale listeners fire either way.
                Vector3 cameraDir = (MainCamera.transform.position - mOperateObject.position).normalized;
                float distanceFactor = Vector3.Distance(mOperateObject.position, MainCamera.transform.position) * 4;
                Vector3 newPos = mOperateObject.position + distanceFactor * delta * cameraDir / screenBevel;
                float newDistance = Vector3.Distance(newPos, MainCamera.transform.position);
                if (newDistance > 0.3f)
                {
                    mOperateObject.position = newPos;
                }

                foreach (Action<Transform, AttachType> action in OnScaleObject)
                {
                    action(mOperateObject, AttachType.TOUCH_TWO);
                }

                MixDebug.Log("localPosition: " + mOperateObject.localPosition + " distance: " + newDistance);
            }
        }

        lastOffset = delta;
    }

    private void doTouchUpdate(Touch touch1, Touch touch2)
    {
        float delta1X = touch1.position.x - this.oldPosition1.x;
        float delta2X = touch2.position.x - this.oldPosition2.x;
        float delta1Y = touch1.position.y - this.oldPosition1.y;
        float delta2Y = touch2.position.y - this.oldPosition2.y;

        // Opposite or still motion on both axes counts as pinch, and same-direction motion counts
        // as move; a frame with zero products counts as both.
        if (delta1X * delta2X <= 0 && delta1Y * delta2Y <= 0)
        {
            this.pinchCnt++;
        }

        if (delta1X * delta2X >= 0 && delta1Y * delta2Y >= 0)
        {
            this.moveCnt++;
        }

        // The smaller tally is subtracted from the larger, and a tie clears both. For example,
        // pinch 3 and move 1 become pinch 2 and move 0. The cap then limits how long the leading
        // mode lasts once the fingers change.
        if (this.pinchCnt > this.moveCnt)
        {
            this.pinchCnt -= this.moveCnt;
            this.moveCnt = 0;
        }
        else if (this.pinchCnt < this.moveCnt)
        {
            this.moveCnt -= this.pinchCnt;
            this.pinchCnt = 0;
        }
        else
        {
            this.moveCnt = 0;
            this.pinchCnt = 0;
        }

        this.pinchCnt = Mathf.Min(USE_THRESHOLD * 2, pinchCnt);
        this.moveCnt = Mathf.Min(USE_THRESHOLD * 2, moveCnt);
    }

    private bool isScale(Touch touch1, Touch touch2)
    {
        // Same opposite-direction test as doTouchUpdate, but using each touch's own deltaPosition
        // instead of stored positions.
        float delta1X = touch1.deltaPosition.x;
        float delta2X = touch2.deltaPosition.x;
        float delta1Y = touch1.deltaPosition.y;
        float delta2Y = touch2.deltaPosition.y;

        if (delta1X * delta2X <= 0 && delta1Y * delta2Y <= 0)
        {
            return true;
        }

        return false;
    }

    private Vector3 getRotationAxis(Transform target)
    {
        // Sums the renderer bound centres and divides by the number of Transforms in the subtree,
        // including the target. It then grows a box from that point to enclose every renderer
        // bound and returns the box centre.
        Vector3 center = Vector3.zero;
        Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
        foreach (Renderer rd in renderers)
        {
            center += rd.bounds.center;
        }
        center /= target.GetComponentsInChildren<Transform>().Length;
        Bounds bounds = new Bounds(center, Vector3.zero);

        foreach (Renderer rd in renderers)
        {
            bounds.Encapsulate(rd.bounds);
        }

        return bounds.center;
    }
}
