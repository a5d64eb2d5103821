/*
 * Routes Vuforia tracking changes for one target either to ground-scan listeners or to a
 * DownloadDevice loader, chosen by isScanGroundStage. OnEnable looks up the needed objects and
 * registers with the TrackableBehaviour, and OnDisable unregisters, so events only arrive while
 * enabled. In ground mode it raises OnLocateEvent with the ARContent object and swaps the scale;
 * otherwise it passes found and lost, with this GameObject and the target name, to the loader.
 */
using System;
using Loader;
using UnityEngine;
using Vuforia;

/// <summary>
/// A custom handler that implements the ITrackableEventHandler interface.
/// </summary>
public class DefaultTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
	#region PRIVATE_MEMBER_VARIABLES

	/// <summary>
	/// Set on found in ground mode, so LOST is raised only after a FOUND and never for a loss with
	/// no detection before it.
	/// </summary>
	private bool isGroundFound;
	private GameObject mGroundPlane;
	private GameObject mGroundContent;
	private DownloadDevice mAssertLoader;
	private DownloadGlobal mDatabaseGlobal;
	private TrackableBehaviour mTrackableBehaviour;
	#endregion // PRIVATE_MEMBER_VARIABLES

	#region PUBLIC_MEMBER_VARIABLES
	public bool isScanGroundStage;
	//ground locate event, need to change ground position
	public Action<UnityARPlaneEventType, GameObject> OnLocateEvent;
	/// <summary>
	/// Captured in OnEnable in ground mode and restored on loss; found forces (1,1,1).
	/// </summary>
	Vector3 mInitedScale = new Vector3 (1,1,1);
	#endregion // PUBLIC_MEMBER_VARIABLES

	#region MONOBEHAVIOUR_METHODS
	void Start()
	{
	}

	void Update()
	{
	}

	#endregion // MONOBEHAVIOUR_METHODS

	#region PUBLIC_METHODS

	/// <summary>
	/// Implementation of the ITrackableEventHandler function called when the
	/// tracking state changes.
	/// </summary>
	public void OnTrackableStateChanged(
		TrackableBehaviour.Status previousStatus,
		TrackableBehaviour.Status newStatus)
	{
		// Detected, tracked and extended-tracked all count as found; every other status takes the
		// lost branch.
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
		{
			MixDebug.Log("Trackable found:"+mTrackableBehaviour.TrackableName);
			// The template may be enabled before it is put under DownloadGlobal, and the scan loader may
			// come later (the database object stays active in Scan_Mode 2): look them up again.
			if (!isScanGroundStage && mAssertLoader == null && (mDatabaseGlobal = GetComponentInParent<DownloadGlobal> ()) != null)
				mAssertLoader = mDatabaseGlobal.transform.parent.GetComponentInChildren<DownloadDevice> ();
			if (isScanGroundStage) {
				isGroundFound = true;
				if(OnLocateEvent != null)
					OnLocateEvent(UnityARPlaneEventType.FOUND,mGroundContent);

				this.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);

			} else if(mAssertLoader != null) {
			
				// A pending wait swallows exactly one found event: it is cleared and OnTargetFound
				// is skipped.
				if(mAssertLoader.isWait())
				{
					mAssertLoader.clearWait();
					return;	
				}

				mAssertLoader.OnTargetFound(this.gameObject,mTrackableBehaviour.TrackableName);
			}
				
		}
		else
		{
			MixDebug.Log("Trackable lost:"+mTrackableBehaviour.TrackableName);
			if (isScanGroundStage) {
				if(OnLocateEvent != null && isGroundFound)
					OnLocateEvent(UnityARPlaneEventType.LOST,mGroundContent);
				isGroundFound = false;

				this.transform.localScale = mInitedScale;
			}else if(mAssertLoader != null) {
				mAssertLoader.OnTargetLost(this.gameObject,mTrackableBehaviour.TrackableName);
			}
		}
	}

	/// <summary>
	/// Without a ground plane looked up in OnEnable, which only ground mode does, this does
	/// nothing.
	/// </summary>
	public void Reset(bool isDone)
	{
		if (isDone && mGroundPlane != null) {
			mGroundPlane.SetActive (false);

		} else if(!isDone && mGroundPlane != null){
			mGroundPlane.SetActive (true);
		}
	}
	#endregion // PUBLIC_METHODS


	void OnEnable()
	{
		// isScanGroundStage must be set before enabling; a missing ARContent/GroundPlane path
		// throws when .gameObject is read.
		if (isScanGroundStage) {
			mInitedScale = transform.localScale;
			mGroundPlane = this.transform.Find("ARContent/GroundPlane").gameObject;
			mGroundContent = this.transform.Find("ARContent").gameObject;

			if(OnLocateEvent != null)
				OnLocateEvent(UnityARPlaneEventType.NONE,mGroundContent);

		} else {
			mDatabaseGlobal = GetComponentInParent<DownloadGlobal> ();
			if (mDatabaseGlobal != null) {
				// The loader is searched from the DownloadGlobal's parent, so it may be a sibling
				// rather than a child.
				mAssertLoader = mDatabaseGlobal.transform.parent.GetComponentInChildren<DownloadDevice> ();
			}

		}
		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		if (mTrackableBehaviour) {
			mTrackableBehaviour.RegisterTrackableEventHandler(this);
		} else {
			MixDebug.LogError ("Init Defautl TrackableEvent Fail!");
		}
	}

	void OnDisable()
	{
		MixDebug.Log("DefaultTrackableEventHandler OnDisable()");

		if (isScanGroundStage) {

		} else {
			// Dropped so the next OnEnable looks them up again.
			mAssertLoader = null;
			mDatabaseGlobal = null;
		}

		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		if (mTrackableBehaviour) {
			mTrackableBehaviour.UnregisterTrackableEventHandler(this);
		} else {
			MixDebug.LogError ("UnInit Defautl TrackableEvent Fail!");
		}
	}
}
