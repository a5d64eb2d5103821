/*
 * Places AnchorStage on a detected ground plane and reports stages through OnLocateEvent: INITED
 * on the first Update once a device tracker exists, and FOUND on the first plane hit. Each
 * placement creates a plane anchor only to copy its position onto GroundGrid. It then parents
 * AnchorStage at the grid's origin and destroys the anchor. Reset hides the grid and either marks
 * init and locating as done or re-arms both.
 */
using UnityEngine;
using Vuforia;
using DG.Tweening;

public class MixGoContentPositioningBehaviour : ContentPositioningBehaviour
{
	public GameObject GroundGrid;
	/// <summary>
	/// Latches after the first plane hit, so OnGroundPlandFound acts once until Reset(false) clears
	/// it.
	/// </summary>
	bool isLocateDone;
	bool isArInitDone;
	PositionalDeviceTracker _deviceTracker;
	public System.Action<UnityARPlaneEventType, GameObject> OnLocateEvent;

	public void Start()
	{
		isArInitDone = false;
	}

	public void OnEnable()
	{
		isArInitDone = false;
		if (_deviceTracker == null) {
			_deviceTracker = MixGoSDKMain.GetOne ().getPosDeviceTracker ();
		}
	}

	public void Update()
	{
		// INITED fires once per enable, or again after Reset(false), because both clear the flag.
		if (_deviceTracker != null && !isArInitDone) {
			isArInitDone = true;
			if (OnLocateEvent != null)
				OnLocateEvent (UnityARPlaneEventType.INITED, AnchorStage);
		}
			
	}

	public void OnDestroy()
	{
		DestoryPlane ();
		_deviceTracker = null;
	}

	public bool IsFindPlane(){return isLocateDone;}
	public void OnGroundPlandFound(HitTestResult result)
	{
		if (isLocateDone)
			return;
		
		isLocateDone = true;
		CreatePlane (result);

		if (OnLocateEvent != null)
			OnLocateEvent (UnityARPlaneEventType.FOUND, AnchorStage);
		Debug.LogError ("Plane Find:" + result.Position);

	}
	public void PositionContentAtPlaneAnchor(HitTestResult result)
	{
		if (result != null)
			Debug.LogError ("Place Object:" + result.Position);
		if (result == null || AnchorStage == null)
		{
			Debug.LogWarning("Hit test is invalid or AnchorStage not set");
			return;
		}
		CreatePlane(result);

	}

	void CreatePlane(HitTestResult result)
	{
		// Fallback when OnEnable got no tracker: initialise one and fetch it from the
		// TrackerManager.
		if (_deviceTracker == null) {
			TrackerManager.Instance.InitTracker<PositionalDeviceTracker> ();
			_deviceTracker = TrackerManager.Instance.GetTracker<PositionalDeviceTracker> ();
		}
		if (_deviceTracker == null) {
			Debug.LogError ("Empty Device Tracker!");
			return;
		}

		GameObject plane = _deviceTracker.CreatePlaneAnchor(System.Guid.NewGuid().ToString(), result);
		if (GroundGrid != null && plane != null) {
			GroundGrid.transform.position = plane.transform.position;
			GroundGrid.transform.rotation = Quaternion.identity;
			// AnchorStage, as a child, inherits this 0.1 scale.
			GroundGrid.transform.localScale = new Vector3 (0.1f, 0.1f, 0.1f);
			GroundGrid.SetActive (true);

			AnchorStage.transform.parent = GroundGrid.transform;
			AnchorStage.transform.localPosition = Vector3.zero;
			AnchorStage.transform.localRotation = Quaternion.identity;

			AnchorStage.SetActive (true);
		}
		// The anchor is always destroyed, so none persist; only the grid keeps the copied
		// position.
		if (plane != null)
			Destroy(plane);
	}
	void DestoryPlane()
	{
		
	}

	public void Reset(bool isDone)
	{
		if (GroundGrid != null) {
			GroundGrid.SetActive (false);
		}

		if (isDone) {
			isArInitDone = true;
			isLocateDone = true;
		} else {
			isArInitDone = false;
			isLocateDone = false;
		}
	}

}
