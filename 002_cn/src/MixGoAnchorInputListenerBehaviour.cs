/*
 * Adds nothing to AnchorInputListenerBehaviour and behaves as its base class.
 */
using UnityEngine;
using Vuforia;

public class MixGoAnchorInputListenerBehaviour : AnchorInputListenerBehaviour {
	

}
