/*
 * Declares the touch action values as static instances, each named for a gesture and tagged with
 * the category "TOUCH", including two-finger drag, zoom and rotate.
 */
using UnityEngine;
using ZentaTo.Mutual;

public class TouchActionType : ActionType{
	
	/// <summary>
	/// Protected, so only this class or a subclass adds values.
	/// </summary>
	protected TouchActionType(string name, string type): base(name, type){}

	public static TouchActionType TOUCH_CLICK = new TouchActionType ("CLICK", "TOUCH");
	public static TouchActionType TOUCH_DOUBLE_CLICK = new TouchActionType ("DOUBLE_CLICK", "TOUCH");
	public static TouchActionType TOUCH_PRESS = new TouchActionType ("PRESS", "TOUCH");
	public static TouchActionType TOUCH_DRAG = new TouchActionType ("DRAG", "TOUCH");
	public static TouchActionType TOUCH_TWO_DRAG = new TouchActionType ("TWO_DRAG", "TOUCH");
	public static TouchActionType TOUCH_TWO_ZOOM = new TouchActionType ("TWO_ZOOM", "TOUCH");
	public static TouchActionType TOUCH_TWO_ROTATE = new TouchActionType ("TWO_ROTATE", "TOUCH");

}
