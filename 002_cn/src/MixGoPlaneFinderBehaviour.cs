/*
 * Before each hit test, raises FAIL on the sibling MixGoContentPositioningBehaviour while no plane
 * has been found yet, then runs the base hit test. The handler is looked up on first use and
 * cached.
 */
using UnityEngine;
using Vuforia;

public class MixGoPlaneFinderBehaviour : PlaneFinderBehaviour
{
	private MixGoContentPositioningBehaviour mHandler;

	public void OnDestroy()
	{
		mHandler = null;
	}

	public void PerformHitTest(Vector2 screenPosition)
	{
		Debug.LogError ("Get Plane:" + screenPosition);

		if(mHandler == null)
		{
			mHandler = GetComponent<MixGoContentPositioningBehaviour>();
		}

		if (mHandler != null) {
			if (mHandler.OnLocateEvent != null && !mHandler.IsFindPlane ())
				mHandler.OnLocateEvent (UnityARPlaneEventType.FAIL,null);
			
		}
		base.PerformHitTest (screenPosition);
	}

}
