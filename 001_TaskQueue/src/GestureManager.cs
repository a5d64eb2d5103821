/*
 * Wraps one gesture component, chosen by platform in initGesture, and passes settings and callback
 * registrations on to it. Every setter and every Add, Remove and Clear method checks for that
 * component first, so any call made before initGesture returns false or -1, or does nothing. The
 * eight callback groups are public lists on the component, and this class only inserts into,
 * removes from and clears them. The indices it returns are plain list positions that shift when
 * earlier entries are added or removed. Calling initGesture again switches to another component
 * but leaves the callbacks already registered on the old one where they are.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZentaTo.Mutual;

public class GestureManager
{
    /// <summary>
    /// Null until initGesture runs; every other method in this class acts on this component.
    /// </summary>
    private IGesture mGlobalGesture = null;

    /// <summary>
    /// Returns null before initGesture; after it, returns the same component that initGesture
    /// returned.
    /// </summary>
    public IGesture getGesture()
    {
        return mGlobalGesture;
    }

    /// <summary>
    /// Only actionType 2 turns interaction on; any other value, such as 0 or 1, turns it off.
    /// Returns false, changing nothing, when no component is set.
    /// </summary>
    public bool setInteraction(int actionType)
    {
        if (mGlobalGesture != null)
        {
            bool state = false;
            if (actionType == 2) state = true;
            mGlobalGesture.IsInteraction = state;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies the flag onto the component's RealScale field; false means nothing was set because
    /// initGesture has not run.
    /// </summary>
    public bool setReasScale(bool isReasScale)
    {
        if (mGlobalGesture != null)
        {
            mGlobalGesture.RealScale = isReasScale;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The value is stored as given, with no range check here; returns false before initGesture.
    /// </summary>
    public bool setOperateType(int optype)
    {
        if (mGlobalGesture != null)
        {
            mGlobalGesture.OperationType = optype;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A non-null camera set before the component's Start is kept, because Start only fills
    /// MainCamera when it is null; a null passed here is stored as is.
    /// </summary>
    public bool setMainCamera(Camera camera)
    {
        if (mGlobalGesture != null)
        {
            mGlobalGesture.MainCamera = camera;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fails when either the component or the target is null; otherwise it hands the target's
    /// transform to setOperateObject, replacing any previous operate object.
    /// </summary>
    public bool setTarget(GameObject target)
    {
        if (mGlobalGesture != null && target != null)
        {
            mGlobalGesture.setOperateObject(target.transform);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 初始化手势管理
    /// </summary>
    public IGesture initGesture(GameObject obj)
    {
        // Desktop players, the three desktop editors and WebGL get MouseGesture; every other
        // platform, such as Android or iOS, falls to the TouchGesture branch.
        if (Application.platform == RuntimePlatform.WebGLPlayer || Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.LinuxEditor || Application.platform == RuntimePlatform.LinuxPlayer)
        {
            // An existing component of the chosen type on obj is reused, so repeated calls do not
            // stack duplicates; AddComponent runs only when none is found. obj must be non-null,
            // since GetComponent is called on it directly.
            mGlobalGesture = obj.GetComponent<MouseGesture>();
            if (mGlobalGesture == null) mGlobalGesture = obj.gameObject.AddComponent<MouseGesture>();
        }
        else
        {
            mGlobalGesture = obj.GetComponent<TouchGesture>();
            if (mGlobalGesture == null) mGlobalGesture = obj.gameObject.AddComponent<TouchGesture>();
        }
        // Any earlier component is dropped from this manager but stays on its object with its
        // registered callbacks.
        return mGlobalGesture;
    }



    #region 选中回调事件
    /// <summary>
    /// 添加选中回调
    /// </summary>
    public int AddSelectEvent(Action<Transform, ClickType> onSelect)
    {
        // Appends the callback and returns -1 before initGesture or for a null callback. The
        // result comes from IndexOf, the first position holding an equal delegate, so adding the
        // same delegate twice returns the earlier position both times.
        if (mGlobalGesture == null || onSelect == null) return -1;
        mGlobalGesture.OnSelectObject.Add(onSelect);
        return mGlobalGesture.OnSelectObject.IndexOf(onSelect);
    }
    public int AddSelectEvent(Action<Transform, ClickType> onSelect, int idx)
    {
        if (mGlobalGesture == null || onSelect == null) return -1;
        // Clamps idx into 0..Count so Insert never throws. With 3 callbacks, idx -5 becomes 0
        // (front) and idx 10 becomes 3 (append).
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnSelectObject.Count) idx = mGlobalGesture.OnSelectObject.Count;
        mGlobalGesture.OnSelectObject.Insert(idx, onSelect);
        return mGlobalGesture.OnSelectObject.IndexOf(onSelect);
    }

    /// <summary>
    /// 删除选中回调
    /// </summary>
    public void RemoveSelectEvent(Action<Transform, ClickType> onSelect)
    {
        // List.Remove drops only the first equal delegate, so a callback added twice must be
        // removed twice.
        if (mGlobalGesture == null || onSelect == null) return;
        mGlobalGesture.OnSelectObject.Remove(onSelect);
    }
    public void RemoveSelectEvent(int idx)
    {
        if (mGlobalGesture == null) return;
        // Out-of-range indices are clamped rather than rejected. With 3 callbacks, idx -2 removes
        // index 0 and idx 7 removes index 2, the last one.
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnSelectObject.Count) idx = mGlobalGesture.OnSelectObject.Count - 1;
        // idx is -1 here only when the list is empty (Count - 1), so an empty list is left
        // unchanged instead of throwing.
        if (idx < 0) return;
        mGlobalGesture.OnSelectObject.RemoveAt(idx);
    }
    public void ClearSelectEvent()
    {
        if (mGlobalGesture == null) return;
        mGlobalGesture.OnSelectObject.Clear();
    }

    /// <summary>
    /// 添加取消选中回调
    /// </summary>
    public int AddUnSelectEvent(Action<Transform, Transform, ClickType> onUnSelect)
    {
        // Works like AddSelectEvent, but on OnUnSelectObject, whose callbacks receive two
        // transforms and a ClickType; it gives -1 for null or before initGesture.
        if (mGlobalGesture == null || onUnSelect == null) return -1;
        mGlobalGesture.OnUnSelectObject.Add(onUnSelect);
        return mGlobalGesture.OnUnSelectObject.IndexOf(onUnSelect);
    }
    public int AddUnSelectEvent(Action<Transform, Transform, ClickType> onUnSelect, int idx)
    {
        if (mGlobalGesture == null || onUnSelect == null) return -1;
        if (idx < 0) idx = 0;
        // Uses the same 0..Count clamp as the select callbacks.
        if (idx >= mGlobalGesture.OnUnSelectObject.Count) idx = mGlobalGesture.OnUnSelectObject.Count;
        mGlobalGesture.OnUnSelectObject.Insert(idx, onUnSelect);
        return mGlobalGesture.OnUnSelectObject.IndexOf(onUnSelect);
    }

    /// <summary>
    /// 删除取消选中回调
    /// </summary>
    public void RemoveUnSelectEvent(Action<Transform, Transform, ClickType> onUnSelect)
    {
        if (mGlobalGesture == null || onUnSelect == null) return;
        mGlobalGesture.OnUnSelectObject.Remove(onUnSelect);
    }
    public void RemoveUnSelectEvent(int idx)
    {
        if (mGlobalGesture == null) return;
        if (idx < 0) idx = 0;
        // The index is clamped into 0..Count-1, and an empty list is caught by the check that
        // follows.
        if (idx >= mGlobalGesture.OnUnSelectObject.Count) idx = mGlobalGesture.OnUnSelectObject.Count - 1;
        if (idx < 0) return;
        mGlobalGesture.OnUnSelectObject.RemoveAt(idx);
    }
    public void ClearUnSelectEvent()
    {
        if (mGlobalGesture == null) return;
        mGlobalGesture.OnUnSelectObject.Clear();
    }
    #endregion

    #region 操作开始回调事件
    /// <summary>
    /// 添加开始回调
    /// </summary>
    public int AddBeginEvent(Func<Transform, Vector3, AttachType, bool> onBegin)
    {
        // Begin callbacks are Func delegates that return bool, unlike the other groups; this class
        // only stores them and never calls them.
        if (mGlobalGesture == null || onBegin == null) return -1;
        mGlobalGesture.OnBeginObject.Add(onBegin);
        return mGlobalGesture.OnBeginObject.IndexOf(onBegin);
    }
    public int AddBeginEvent(Func<Transform, Vector3, AttachType, bool> onBegin, int idx)
    {
        if (mGlobalGesture == null || onBegin == null) return -1;
        if (idx < 0) idx = 0;
        // The insert position is clamped into 0..Count. The returned index is the entry's position
        // at this moment and shifts if earlier entries are added or removed later.
        if (idx >= mGlobalGesture.OnBeginObject.Count) idx = mGlobalGesture.OnBeginObject.Count;
        mGlobalGesture.OnBeginObject.Insert(idx, onBegin);
        return mGlobalGesture.OnBeginObject.IndexOf(onBegin);
    }

    /// <summary>
    /// 删除开始回调
    /// </summary>
    public void RemoveBeginEvent(Func<Transform, Vector3, AttachType, bool> onBegin)
    {
        if (mGlobalGesture == null || onBegin == null) return;
        mGlobalGesture.OnBeginObject.Remove(onBegin);
    }
    public void RemoveBeginEvent(int idx)
    {
        if (mGlobalGesture == null) return;
        if (idx < 0) idx = 0;
        // With an empty OnBeginObject the clamp yields -1, and the next line returns without
        // removing anything.
        if (idx >= mGlobalGesture.OnBeginObject.Count) idx = mGlobalGesture.OnBeginObject.Count - 1;
        if (idx < 0) return;
        mGlobalGesture.OnBeginObject.RemoveAt(idx);
    }
    public void ClearBeginEvent()
    {
        if (mGlobalGesture == null) return;
        mGlobalGesture.OnBeginObject.Clear();
    }
    #endregion

    #region 操作结束回调事件
    /// <summary>
    /// 添加结束回调
    /// </summary>
    public int AddEndEvent(Action<Transform, Vector3, AttachType> onEnd)
    {
        // End callbacks take a transform, a Vector3 and an AttachType, the same inputs as begin
        // callbacks but with no bool result.
        if (mGlobalGesture == null || onEnd == null) return -1;
        mGlobalGesture.OnEndObject.Add(onEnd);
        return mGlobalGesture.OnEndObject.IndexOf(onEnd);
    }
    public int AddEndEvent(Action<Transform, Vector3, AttachType> onEnd, int idx)
    {
        if (mGlobalGesture == null || onEnd == null) return -1;
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnEndObject.Count) idx = mGlobalGesture.OnEndObject.Count;
        mGlobalGesture.OnEndObject.Insert(idx, onEnd);
        return mGlobalGesture.OnEndObject.IndexOf(onEnd);
    }

    /// <summary>
    /// 删除结束回调
    /// </summary>
    public void RemoveEndEvent(Action<Transform, Vector3, AttachType> onEnd)
    {
        if (mGlobalGesture == null || onEnd == null) return;
        mGlobalGesture.OnEndObject.Remove(onEnd);
    }
    public void RemoveEndEvent(int idx)
    {
        if (mGlobalGesture == null) return;
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnEndObject.Count) idx = mGlobalGesture.OnEndObject.Count - 1;
        if (idx < 0) return;
        mGlobalGesture.OnEndObject.RemoveAt(idx);
    }
    public void ClearEndEvent()
    {
        if (mGlobalGesture == null) return;
        mGlobalGesture.OnEndObject.Clear();
    }
    #endregion

    #region 移动事件
    /// <summary>
    /// 添加移动回调
    /// </summary>
    public int AddMoveEvent(Action<Transform, AttachType> onMove)
    {
        // Move, rotate and scale callbacks share the signature Action<Transform, AttachType>, so
        // one delegate can be registered in all three lists and must be removed from each
        // separately.
        if (mGlobalGesture == null || onMove == null) return -1;
        mGlobalGesture.OnMoveObject.Add(onMove);
        return mGlobalGesture.OnMoveObject.IndexOf(onMove);
    }
    public int AddMoveEvent(Action<Transform, AttachType> onMove, int idx)
    {
        if (mGlobalGesture == null || onMove == null) return -1;
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnMoveObject.Count) idx = mGlobalGesture.OnMoveObject.Count;
        mGlobalGesture.OnMoveObject.Insert(idx, onMove);
        return mGlobalGesture.OnMoveObject.IndexOf(onMove);
    }

    /// <summary>
    /// 删除移动回调
    /// </summary>
    public void RemoveMoveEvent(Action<Transform, AttachType> onMove)
    {
        if (mGlobalGesture == null || onMove == null) return;
        mGlobalGesture.OnMoveObject.Remove(onMove);
    }
    public void RemoveMoveEvent(int idx)
    {
        if (mGlobalGesture == null) return;
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnMoveObject.Count) idx = mGlobalGesture.OnMoveObject.Count - 1;
        if (idx < 0) return;
        mGlobalGesture.OnMoveObject.RemoveAt(idx);
    }
    public void ClearMoveEvent()
    {
        if (mGlobalGesture == null) return;
        mGlobalGesture.OnMoveObject.Clear();
    }
    #endregion

    #region 旋转事件
    /// <summary>
    /// 添加旋转回调
    /// </summary>
    public int AddRotateEvent(Action<Transform, AttachType> onRotate)
    {
        if (mGlobalGesture == null || onRotate == null) return -1;
        mGlobalGesture.OnRotateObject.Add(onRotate);
        return mGlobalGesture.OnRotateObject.IndexOf(onRotate);
    }
    public int AddRotateEvent(Action<Transform, AttachType> onRotate, int idx)
    {
        if (mGlobalGesture == null || onRotate == null) return -1;
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnRotateObject.Count) idx = mGlobalGesture.OnRotateObject.Count;
        mGlobalGesture.OnRotateObject.Insert(idx, onRotate);
        return mGlobalGesture.OnRotateObject.IndexOf(onRotate);
    }

    /// <summary>
    /// 删除旋转回调
    /// </summary>
    public void RemoveRotateEvent(Action<Transform, AttachType> onRotate)
    {
        if (mGlobalGesture == null || onRotate == null) return;
        mGlobalGesture.OnRotateObject.Remove(onRotate);
    }
    public void RemoveRotateEvent(int idx)
    {
        if (mGlobalGesture == null) return;
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnRotateObject.Count) idx = mGlobalGesture.OnRotateObject.Count - 1;
        if (idx < 0) return;
        mGlobalGesture.OnRotateObject.RemoveAt(idx);
    }
    public void ClearRotateEvent()
    {
        if (mGlobalGesture == null) return;
        mGlobalGesture.OnRotateObject.Clear();
    }
    #endregion

    #region 缩放事件
    /// <summary>
    /// 添加缩放回调
    /// </summary>
    public int AddScaleEvent(Action<Transform, AttachType> onScale)
    {
        if (mGlobalGesture == null || onScale == null) return -1;
        mGlobalGesture.OnScaleObject.Add(onScale);
        return mGlobalGesture.OnScaleObject.IndexOf(onScale);
    }
    public int AddScaleEvent(Action<Transform, AttachType> onScale, int idx)
    {
        if (mGlobalGesture == null || onScale == null) return -1;
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnScaleObject.Count) idx = mGlobalGesture.OnScaleObject.Count;
        mGlobalGesture.OnScaleObject.Insert(idx, onScale);
        return mGlobalGesture.OnScaleObject.IndexOf(onScale);
    }

    /// <summary>
    /// 删除缩放回调
    /// </summary>
    public void RemoveScaleEvent(Action<Transform, AttachType> onScale)
    {
        if (mGlobalGesture == null || onScale == null) return;
        mGlobalGesture.OnScaleObject.Remove(onScale);
    }
    public void RemoveScaleEvent(int idx)
    {
        if (mGlobalGesture == null) return;
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnScaleObject.Count) idx = mGlobalGesture.OnScaleObject.Count - 1;
        if (idx < 0) return;
        mGlobalGesture.OnScaleObject.RemoveAt(idx);
    }
    public void ClearScaleEvent()
    {
        if (mGlobalGesture == null) return;
        mGlobalGesture.OnScaleObject.Clear();
    }
    #endregion

    #region 触发事件
    /// <summary>
    /// 添加触发事件回调
    /// </summary>
    public int AddTriggerEvent(Action<Transform, ActionType> onTrigger)
    {
        // Trigger callbacks take an ActionType instead of the AttachType used by move, rotate and
        // scale.
        if (mGlobalGesture == null || onTrigger == null) return -1;
        mGlobalGesture.OnTriggerObject.Add(onTrigger);
        return mGlobalGesture.OnTriggerObject.IndexOf(onTrigger);
    }
    public int AddTriggerEvent(Action<Transform, ActionType> onTrigger, int idx)
    {
        if (mGlobalGesture == null || onTrigger == null) return -1;
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnTriggerObject.Count) idx = mGlobalGesture.OnTriggerObject.Count;
        mGlobalGesture.OnTriggerObject.Insert(idx, onTrigger);
        return mGlobalGesture.OnTriggerObject.IndexOf(onTrigger);
    }

    /// <summary>
    /// 删除触发事件回调
    /// </summary>
    public void RemoveTriggerEvent(Action<Transform, ActionType> onTrigger)
    {
        if (mGlobalGesture == null || onTrigger == null) return;
        mGlobalGesture.OnTriggerObject.Remove(onTrigger);
    }
    public void RemoveTriggerEvent(int idx)
    {
        if (mGlobalGesture == null) return;
        if (idx < 0) idx = 0;
        if (idx >= mGlobalGesture.OnTriggerObject.Count) idx = mGlobalGesture.OnTriggerObject.Count - 1;
        if (idx < 0) return;
        mGlobalGesture.OnTriggerObject.RemoveAt(idx);
    }
    public void ClearTriggerEvent()
    {
        if (mGlobalGesture == null) return;
        mGlobalGesture.OnTriggerObject.Clear();
    }
    #endregion

    #region 清除所有删除
    /// <summary>
    /// 清除所有事件
    /// </summary>
    public void ClearAllEvents()
    {
        // Each Clear method checks for the component itself, so before initGesture this whole call
        // does nothing; settings such as OperationType and MainCamera are not reset.
        ClearSelectEvent();
        ClearUnSelectEvent();
        ClearBeginEvent();
        ClearEndEvent();
        ClearMoveEvent();
        ClearRotateEvent();
        ClearScaleEvent();
        ClearTriggerEvent();
    }
    #endregion
}
