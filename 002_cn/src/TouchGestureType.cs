/*
 * Holds one public integer, TouchScriptType, which can be set in the Inspector.
 */
using UnityEngine;

public class TouchGestureType : MonoBehaviour {

	public int TouchScriptType;

}
