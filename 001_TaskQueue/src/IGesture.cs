/*
 * Abstract MonoBehaviour base that holds the gesture settings, the picked and operate objects, and
 * the eight public callback lists filled by the manager class. Its protected helpers pick objects
 * with one or two rays and project screen points onto a plane through the operate object. A public
 * check tells whether a screen point lies over a raycast-enabled UI graphic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using ZentaTo.Mutual;

public abstract class IGesture : MonoBehaviour
{
    protected bool IsAllowGesture = true; // 是否允许手势操作
    // 操作类型
    public int OperationType = 0;
    public bool RealScale = false;          // 实际尺度
    public bool IsInteraction = false;

    public Camera MainCamera = null;
    protected Transform mPickedObject = null;
    protected Transform mOperateObject = null; // 当前操作物体

    public List<Action<Transform, ClickType>> OnSelectObject = new List<Action<Transform, ClickType>>();
    public List<Action<Transform, Transform, ClickType>> OnUnSelectObject = new List<Action<Transform, Transform, ClickType>>();
    public List<Func<Transform, Vector3, AttachType, bool>> OnBeginObject = new List<Func<Transform, Vector3, AttachType, bool>>();
    public List<Action<Transform, Vector3, AttachType>> OnEndObject = new List<Action<Transform, Vector3, AttachType>>();
    public List<Action<Transform, AttachType>> OnMoveObject = new List<Action<Transform, AttachType>>();
    public List<Action<Transform, AttachType>> OnRotateObject = new List<Action<Transform, AttachType>>();
    public List<Action<Transform, AttachType>> OnScaleObject = new List<Action<Transform, AttachType>>();
    public List<Action<Transform, ActionType>> OnTriggerObject = new List<Action<Transform, ActionType>>();

    private void Start()
    {
        mOperateObject = null;
        // Camera.main is tried first, and Camera.current only when no main camera is found;
        // MainCamera can still be null after both.
        if (MainCamera == null) MainCamera = Camera.main;
        if (MainCamera == null) MainCamera = Camera.current;
    }

    private void Update()
    {
    }

    /// <summary>
    /// 清空选中物体
    /// </summary>
    public void clearSelectObject()
    {
        mPickedObject = null;
        mOperateObject = null;
    }

    /// <summary>
    /// 设置操作物体
    /// </summary>
    public void setOperateObject(Transform obj)
    {
        mOperateObject = obj;
    }

    /// <summary>
    /// 射线检测获得识别物体
    /// </summary>
    protected Transform getRaycastPick(Ray ray)
    {
        // Every collider hit within 1000 units is collected and the loop keeps the nearest.
        // Starting dis at 1001 makes sure the first hit is taken, and on equal distances the
        // earlier hit wins.
        RaycastHit[] hits = Physics.RaycastAll(ray, 1000);
        RaycastHit hit = new RaycastHit();
        float dis = 1001.0f;
        foreach (RaycastHit h in hits)
        {
            if (h.distance < dis)
            {
                dis = h.distance;
                hit = h;
            }
        }
        if (hits.Length > 0)
        {
            Transform ret = hit.transform;
            // Walks up the parents from the nearest hit until a name passes one of two tests; if
            // no ancestor passes, ret ends as null and null is returned even though something was
            // hit.
            while (ret != null)
            {
                // A name without '_' must be exactly 32 characters long, and a name with '_' must
                // have 32 characters before its first '_'. For example, a 32-character name
                // followed by "_2" matches, while "a_b" does not.
                if (ret.gameObject.name.IndexOf('_') < 0 && ret.gameObject.name.Length == 32)
                {
                    break;
                }
                else if (ret.gameObject.name.IndexOf('_') >= 0 && ret.gameObject.name.Split('_')[0].Length == 32)
                {
                    break;
                }
                ret = ret.parent;
            }
            // 返回物品标记
            return ret;
        }
        return null;
    }
    protected Transform getRaycastPick(Ray ray1, Ray ray2) //双指缩放时判断两个射线是不是射到同一个物体
    {
        RaycastHit hit1 = new RaycastHit();
        RaycastHit hit2 = new RaycastHit();
        // The second ray is cast only when the first one hits, and both must hit the same
        // transform; unlike the single-ray overload, no parent walk is done.
        if (Physics.Raycast(ray1, out hit1, 1000) && Physics.Raycast(ray2, out hit2, 1000) && (hit1.transform == hit2.transform))
        {
            return hit1.transform;
        }
        return null;
    }

    /// <summary>
    /// 通过射线计算出平面的交点
    /// </summary>
    protected Vector3 getCastPostion(Vector3 normal, Vector2 pos)
    {
        // The plane passes through the operate object, so mOperateObject and MainCamera must be
        // set. The distance is used whether or not Plane.Raycast reports a hit, so a ray parallel
        // to the plane yields the ray origin.
        Plane plane = new Plane(normal, mOperateObject.position);
        Ray ray = MainCamera.ScreenPointToRay(pos);
        float distance = 0f;
        plane.Raycast(ray, out distance);
        return (ray.GetPoint(distance));
    }
    protected Vector3 getCastPostion(Vector3 normal, Ray ray)
    {
        Plane plane = new Plane(normal, mOperateObject.position);
        float distance = 0f;
        plane.Raycast(ray, out distance);
        return (ray.GetPoint(distance));
    }

    public bool IsUIRaycastTargetHit(Vector2 position)
    {
        Canvas canvas = PagesManager.GetOne().MainCanvas;
        IList<Graphic> graphics = GraphicRegistry.GetGraphicsForCanvas(canvas);
        foreach (Graphic graphic in canvas.GetComponentsInChildren<Graphic>())
        {
            // An active graphic under the main canvas counts only if it has a depth other than -1,
            // is a raycast target, its rect contains the point, and its own Raycast accepts the
            // point with no camera passed.
            if (graphic.depth != -1 &&
                graphic.raycastTarget &&
                RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, position) &&
                graphic.Raycast(position,null))
            {
                return true;
            }
        }
        return false;
    }
}
