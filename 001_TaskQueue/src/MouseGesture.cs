/*
 * Turns mouse input into moves, rotations and scaling of the operated object, chosen by the view
 * mode in OperationType. Update polls the left button, right button and wheel each frame and calls
 * a down, held or up helper unless the press began over UI or IsInteraction is set. State such as
 * screenPoint, offset, axisX and lastPlanePoint is saved by the down helper and read by the held
 * one, so that order matters. In VR720 the last drag axes keep turning the object after release,
 * damped by Rigid.
 */
using UnityEngine;
using System;
using ZentaTo.Mutual;

public class MouseGesture : IGesture{

	public float MaxRagidSpeed = 20.0f;
	public float MaxRagidSensity = 2;
	public float MaxRotateSensity = 3000.0F;
	public float speed = 1.0f;
	float lastOffset;
	private int screenHeight;
	private int screenWidth;
	private int screenBevel;
	private bool onDrag, onAction;
	/// <summary>
	/// Set on each button-down and kept through hold and release, so a press that starts over UI is
	/// ignored until the next press.
	/// </summary>
	private bool isClickUI = false;
	private float tempSpeed = 0.0f;
	/// <summary>
	/// Last VR720 drag axes and their length; they persist after release so the end of Update keeps
	/// rotating while Rigid decays.
	/// </summary>
	private float axisX = 0, axisY = 0, cXY = 0;

	private int MaxAutoRotate = 300;

	private Vector3 screenPoint;
	private Vector3 offset;

	private int autoCount;

	private float lastMoveTime;
	private Vector3 lastPlanePoint;
	private Vector3 deltaPlanePoint;

	/// <summary>
	/// Caches screen size and its floored diagonal, used to normalise AR drag steps; 1920x1080
	/// gives sqrt(4852800) ≈ 2202.9, stored as 2202.
	/// </summary>
	void Start () {

		this.screenHeight = Screen.height;
		this.screenWidth = Screen.width;
		float diagonalSquared = Screen.width * Screen.width + Screen.height * Screen.height;
		this.screenBevel = Mathf.FloorToInt(Mathf.Sqrt (diagonalSquared));

		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			this.MaxRagidSensity = 15.0F;
			this.MaxRotateSensity = 1000.0F;
		}
			
	}


	// Update is called once per frame
	void Update () {

		if (this.MainCamera == null) {
			return;
		}

		// If no branch below sets this, the frame is idle and onDrag is cleared, which starts the
		// VR720 coasting decay.
		onAction = false;

		if (Input.GetMouseButtonDown (0)) {
			// Returning here skips the rest of Update, including the VR720 rotation at the end,
			// for this frame.
			if (IsUIRaycastTargetHit (Input.mousePosition)) {
				isClickUI = true;
			} else {
				isClickUI = false;
			}
			if (isClickUI) {
				return;
			}
			this.autoCount = 0;
			this.onAction = true;
			if (!this.IsInteraction) {
				if (this.OperationType == (int)ViewType.AR3D) {
					this.UpdateARPositionDown ();
				} else if (this.OperationType == (int)ViewType.VR720) {
					this.UpdateRotation720Begin();
				} else if (this.OperationType == (int)ViewType.RUBIK3D) {

				}
			}

		} else if (Input.GetMouseButton (0)) {
			if (isClickUI) {
				return;
			}
			this.autoCount = 0;
			this.onAction = true;
			if (!this.IsInteraction) {
				if (this.OperationType == (int)ViewType.AR3D) {
					this.UpdateARPosition ();
				} else if (this.OperationType == (int)ViewType.VR720) {
					this.UpdateRotation720 ();
				} else if (this.OperationType == (int)ViewType.RUBIK3D) {

				}
			}
		} else if (Input.GetMouseButtonUp (0)) {
			if (isClickUI) {
				return;
			}
			this.autoCount = 0;
			this.onAction = true;
			if (!this.IsInteraction) {
				if (this.OperationType == (int)ViewType.AR3D) {
					this.UpdateARPositionUp ();
				} else if (this.OperationType == (int)ViewType.VR720) {
					this.UpdateRotation720End();
				} else if (this.OperationType == (int)ViewType.RUBIK3D) {
				}
			}
		}

		if (Input.GetMouseButtonDown (1)) {
			if (IsUIRaycastTargetHit (Input.mousePosition)) {
				isClickUI = true;
			} else {
				isClickUI = false;
			}
			if (isClickUI) {
				return;
			}
			this.autoCount = 0;
			this.onAction = true;
			if (!this.IsInteraction) {
				if (this.OperationType == (int)ViewType.AR3D) {
					this.Update3DPositionBegin();
				} else if (this.OperationType == (int)ViewType.VR720) {
					this.Update3DPositionBegin();
				} else if (this.OperationType == (int)ViewType.RUBIK3D) {
					this.Update3DPositionBegin();
				}
			}

		} else if (Input.GetMouseButton (1)) {
			if (isClickUI) {
				return;
			}
			this.autoCount = 0;
			this.onAction = true;
			if (!this.IsInteraction) {
				if (this.OperationType == (int)ViewType.AR3D) {
					this.Update3DPosition();
				} else if (this.OperationType == (int)ViewType.VR720) {
					this.Update3DPosition();
				} else if (this.OperationType == (int)ViewType.RUBIK3D) {
					this.Update3DPosition();
				}
			}
		} else if (Input.GetMouseButtonUp (1)) {
			if (isClickUI) {
				return;
			}
			this.autoCount = 0;
			this.onAction = true;
			if (!this.IsInteraction) {
				if (this.OperationType == (int)ViewType.AR3D) {
					this.Update3DPositionEnd();
				} else if (this.OperationType == (int)ViewType.VR720) {
					this.Update3DPositionEnd();
				} else if (this.OperationType == (int)ViewType.RUBIK3D) {
					this.Update3DPositionEnd();
				}
			}
		}

		if (Input.GetAxis ("Mouse ScrollWheel") != 0) {
			this.autoCount = 0;
			this.onAction = true;
			if (!this.IsInteraction) {
				if (this.OperationType == (int)ViewType.VR720) {
					this.UpdateScale ();
				} else if (this.OperationType == (int)ViewType.RUBIK3D) {

				}
			}

		}

		if (!onAction) {
			if (this.OperationType == (int)ViewType.VR720) {
				autoCount++;
				if (autoCount > MaxAutoRotate) {
				}

			} else if (this.OperationType == (int)ViewType.AR3D) {

			} else if (this.OperationType == (int)ViewType.RUBIK3D) {

			}
			this.onDrag = false;
		}

		// Runs every frame, not only during drags, so leftover axes keep turning the object until
		// Rigid reaches zero.
		if (this.OperationType == (int)ViewType.VR720 && this.mOperateObject != null) {

			// Signed tilt of the object's up from world up. Pitch is skipped if it would pass 45
			// degrees, e.g. tilt 40 plus pitch 6; yaw still applies. Rigid is called twice per
			// frame, so coasting decays twice.
			float angle = Vector3.Angle (mOperateObject.up, Vector3.up) * (mOperateObject.up.z > 0 ? 1 : -1);
			float pitch = MaxRotateSensity * axisY /(this.screenHeight) * Rigid ();
			if (Mathf.Abs (angle + pitch) < 45) {
				mOperateObject.Rotate (MainCamera.transform.right * pitch, Space.World);
			}
			mOperateObject.Rotate (Vector3.up * MaxRotateSensity * axisX / this.screenWidth * Rigid (),Space.Self);
		}

	}


	private void UpdateRotation720Begin() {
		this.axisX = this.axisY = 0;
	}

	private void UpdateRotation720() {
		this.onDrag = true;

		this.axisX = -Input.GetAxis ("Mouse X");
		this.axisY = Input.GetAxis ("Mouse Y");
		this.cXY = Mathf.Sqrt (axisX * axisX + axisY * axisY);
		// A still mouse leaves cXY at 1, not 0, since Rigid divides by it; fast moves are capped,
		// e.g. axes (30, 40) give 50, stored as 20.
		if (this.cXY == 0) {
			this.cXY = 1;
			return;
		}
		if (this.cXY > MaxRagidSpeed) {
			this.cXY = MaxRagidSpeed;
		}
	}

	private void UpdateRotation720End() {
		foreach (Action<Transform, AttachType> func in this.OnRotateObject) {
			func (mOperateObject, AttachType.MOUSE_LEFT);
		}
	}

	private void UpdateScale() {
		if (this.mOperateObject == null) {
			return;
		}
		onDrag = false;

		float delta = Input.GetAxis ("Mouse ScrollWheel");
		// Scales only when this and the previous reading share a sign, so the first tick after a
		// pause or reversal is just recorded. Scale 1 with delta 0.1 becomes 1.1; a result with
		// any axis at 0.2 or below is refused.
		if (lastOffset * delta > 0) {
			Vector3 scale = this.mOperateObject.localScale;
			Vector3 target = new Vector3(scale.x * (1.0f + delta), scale.y * (1.0f + delta), scale.z * (1.0f + delta));
			if (target.x > 0.2f && target.y > 0.2f && target.z > 0.2f) {
				this.mOperateObject.localScale = target;
				foreach (Action<Transform, AttachType> func in this.OnScaleObject) {
					func (mOperateObject, AttachType.MOUSE_SCROLL);
				}
			}
		} 
		lastOffset = delta;


	}

	private void Update3DPositionBegin() {
		if (this.mOperateObject == null) {
			return;
		}
		// Keeps the object's camera depth and its gap from the cursor's world point, so
		// Update3DPosition slides it parallel to the screen without jumping to the cursor.
		this.screenPoint = MainCamera.WorldToScreenPoint(mOperateObject.position);
		offset = mOperateObject.position - MainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));
	}

	private void Update3DPosition() {

		if (this.mOperateObject == null) {
			return;
		}
		onDrag = false;

		Vector3 currentScreenPoint = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
		Vector3 currentPosition = MainCamera.ScreenToWorldPoint(currentScreenPoint) + offset;
		this.mOperateObject.position = currentPosition;

		foreach (Action<Transform, AttachType> func in this.OnMoveObject) {
			func (mOperateObject, AttachType.MOUSE_RIGHT);
		}
	}

	private void Update3DPositionEnd() {

	}



	/// <summary>
	/// A hit becomes the operated object and restarts plane tracking; a miss keeps the old one.
	/// Each OnBeginObject callback still runs, and IsAllowGesture keeps the last callback's result.
	/// </summary>
	private void UpdateARPositionDown() {
		Ray ray = MainCamera.ScreenPointToRay (Input.mousePosition);
		this.screenPoint = Input.mousePosition;

		this.mPickedObject = getRaycastPick(ray);

		if (this.mPickedObject != null) {
			this.mOperateObject = this.mPickedObject;
			lastPlanePoint = getCastPostion(mOperateObject.up, ray);
			lastMoveTime = Time.time;
			deltaPlanePoint = Vector3.zero;
		}

		foreach(Func<Transform, Vector3, AttachType, bool> func in this.OnBeginObject){
			this.IsAllowGesture = func (mPickedObject, screenPoint, AttachType.MOUSE_LEFT);
		}
	}

	private void UpdateARPosition() {
		if (this.mOperateObject == null) {
			return;
		}

		Ray ray = MainCamera.ScreenPointToRay (Input.mousePosition);
		Vector3 currentPoint = getCastPostion(mOperateObject.up, ray);
		deltaPlanePoint = currentPoint - lastPlanePoint;

		float angle = Vector3.Angle(ray.direction, Vector3.down);

		// Within 15 degrees of horizontal the plane delta is replaced by a step along its
		// direction, sized by mouse axis length over the diagonal: on desktop at 0.02 s frames,
		// delta 5 and diagonal 2202 give 20 × 5 / 2202 ≈ 0.045.
		if (Mathf.Abs (90 - angle) < 15) {

			float delta = Mathf.Sqrt (Mathf.Pow (Input.GetAxis ("Mouse X"), 2) + Mathf.Pow (Input.GetAxis ("Mouse Y"), 2));

			if (Application.platform == RuntimePlatform.Android) {
				float lerptime = (Time.time - lastMoveTime) / 0.02f;
				mOperateObject.position += deltaPlanePoint.normalized * lerptime * 10 * delta / screenBevel;
			}
			else if(Application.platform == RuntimePlatform.IPhonePlayer){
				mOperateObject.position += deltaPlanePoint.normalized * 4 * delta / screenBevel;
				MixDebug.Log ("position" + mOperateObject.position);
			}
			else
			{
				float lerptime = (Time.time - lastMoveTime) / 0.02f;
				mOperateObject.position += deltaPlanePoint.normalized * lerptime * 20 * delta / screenBevel;
			}
		} else {
			mOperateObject.position += deltaPlanePoint;
		}

		foreach (Action<Transform, AttachType> func in this.OnMoveObject) {
			func (mOperateObject, AttachType.MOUSE_LEFT);
		}

		lastPlanePoint = currentPoint;
		lastMoveTime = Time.time;
	}

	/// <summary>
	/// Re-picks at release. If an operated object exists, a differing pick, even a miss, unselects
	/// it; only a non-null pick is then selected and adopted. OnEndObject always gets the raw mouse
	/// position.
	/// </summary>
	private void UpdateARPositionUp() {
		Ray ray = MainCamera.ScreenPointToRay (Input.mousePosition);
		Vector3 currentPoint = Input.mousePosition;

		this.mPickedObject = getRaycastPick(ray);

		if (this.mOperateObject != null) {
			if (this.mOperateObject != this.mPickedObject) {
				//取消选择之前的Object对象
				foreach(Action<Transform,Transform, ClickType> func in this.OnUnSelectObject){
					func (mOperateObject, mPickedObject, ClickType.OBJECT);
				}
			}
		}

		if (this.mOperateObject != null) {
			if (this.mPickedObject != null) {
				//选择对象，有可能是取消后的对象
				foreach (Action<Transform,ClickType> func in this.OnSelectObject) {
					func(mPickedObject,ClickType.OBJECT);
				}
				//重新改变操作对象
				this.mOperateObject = this.mPickedObject;
			}
		}

		foreach (Action<Transform, Vector3, AttachType> func in this.OnEndObject) {
			func (mPickedObject, currentPoint, AttachType.MOUSE_LEFT);
		}
	}

	/// <summary>
	/// Returns speed while dragging; afterwards falls by speed * MaxRagidSensity * deltaTime / cXY
	/// per call, then clamps at 0. Speed 1, sensity 2, deltaTime 0.02, cXY 10 gives 0.004 per call.
	/// </summary>
	float Rigid() {
		if (this.onDrag) {
			this.tempSpeed = this.speed;
		} else if (this.tempSpeed > 0) {
			this.tempSpeed -= this.speed * this.MaxRagidSensity * Time.deltaTime / cXY;
		} else {
			this.tempSpeed = 0;
		}
		return this.tempSpeed;
	}
		
}
