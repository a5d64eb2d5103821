// Stand-in for Vuforia's ground plane (PlaneFinderBehaviour, ContentPositioningBehaviour, AnchorInputListenerBehaviour, VuforiaBehaviour).
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Vuforia
{
    [Serializable] public class HitTestEvent : UnityEvent<HitTestResult> { }

    public class PlaneFinderBehaviour : VuforiaMonoBehaviour
    {
        public HitTestEvent OnInteractiveHitTest = new HitTestEvent();
        public HitTestEvent OnAutomaticHitTest = new HitTestEvent();

        void Awake()
        {
            var list = VuforiaState.Get().planeFinders;
            list.RemoveAll(p => p == null);
            if (!list.Contains(this)) list.Add(this);
        }

        // An interactive hit test: a hit on the floor once the device has found it, null before.
        public void PerformHitTest(Vector2 screenPosition)
        {
            var st = VuforiaState.Get();
            HitTestResult hit = st.started && st.groundFound ? VuforiaPlayer.GroundHit(screenPosition) : null;
            OnInteractiveHitTest.Invoke(hit);
        }
    }

    public class ContentPositioningBehaviour : VuforiaMonoBehaviour
    {
        public GameObject AnchorStage;
    }

    public class AnchorInputListenerBehaviour : VuforiaMonoBehaviour
    {
        [Serializable] public class InputReceivedEvent : UnityEvent<Vector2> { }

        public InputReceivedEvent OnInputReceivedEvent = new InputReceivedEvent();

        // A single-finger tap on the camera view (not on the UI over it) asks for a hit test at that point.
        void Update()
        {
            if (Input.touchCount <= 1 && Input.GetMouseButtonUp(0) && UnityEngine.Host.Player.UIAt(Input.mousePosition) == null)
            {
                Vector3 p = Input.mousePosition;
                OnInputReceivedEvent.Invoke(new Vector2(p.x, p.y));
            }
        }
    }

    // The AR camera: tracking only sees targets while it is active.
    public class VuforiaBehaviour : VuforiaMonoBehaviour
    {
        public static VuforiaBehaviour Instance { get; private set; }

        void Awake() => Instance = this;
    }
}
