/*
 * Declares the mouse action values as static instances, each built from an action name and the
 * shared category "MOUSE"; the button and gesture kind are carried only in the name string, such
 * as "LEFT_DRAG" or "SCROLL_FORWARD".
 */
using UnityEngine;
using ZentaTo.Mutual;

public class MouseActionType : ActionType{
	
	/// <summary>
	/// Protected, so new values come only from this class or a subclass; both strings pass
	/// unchanged to the ActionType constructor.
	/// </summary>
	protected MouseActionType(string name, string type): base(name, type){}

	public static MouseActionType MOUSE_LEFT_CLICK = new MouseActionType ("LEFT_CLICK", "MOUSE");
	public static MouseActionType MOUSE_RIGHT_CLICK = new MouseActionType ("RIGHT_CLICK", "MOUSE");
	public static MouseActionType MOUSE_MIDDLE_CLICK = new MouseActionType ("MIDDLE_CLICK", "MOUSE");
	public static MouseActionType MOUSE_LEFT_DOUBLE_CLICK = new MouseActionType ("LEFT_DOUBLE_CLICK", "MOUSE");
	public static MouseActionType MOUSE_RIGHT_DOUBLE_CLICK = new MouseActionType ("RIGHT_DOUBLE_CLICK", "MOUSE");
	public static MouseActionType MOUSE_MIDDLE_DOUBLE_CLICK = new MouseActionType ("MIDDLE_DOUBLE_CLICK", "MOUSE");
	public static MouseActionType MOUSE_SCROLL_FORWARD = new MouseActionType ("SCROLL_FORWARD", "MOUSE");
	public static MouseActionType MOUSE_SCROLL_BACKWARD = new MouseActionType ("SCROLL_BACKWARD", "MOUSE");
	public static MouseActionType MOUSE_LEFT_DRAG = new MouseActionType ("LEFT_DRAG", "MOUSE");
	public static MouseActionType MOUSE_RIGHT_DRAG = new MouseActionType ("RIGHT_DRAG", "MOUSE");
	public static MouseActionType MOUSE_MIDDLE_DRAG = new MouseActionType ("MIDDLE_DRAG", "MOUSE");

}
