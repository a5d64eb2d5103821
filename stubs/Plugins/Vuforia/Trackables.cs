// Stand-in for Vuforia's trackables (TrackableBehaviour, ImageTargetBehaviour, ITrackableEventHandler): status set by the player.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public abstract class VuforiaMonoBehaviour : MonoBehaviour { }

    public abstract class TrackableBehaviour : VuforiaMonoBehaviour
    {
        public enum Status { NO_POSE = -3, LIMITED = -2, NOT_FOUND = -1, UNKNOWN = 0, UNDEFINED = 1, DETECTED = 2, TRACKED = 3, EXTENDED_TRACKED = 4 }

        [SerializeField] protected string mTrackableName = "";
        protected Status mStatus = Status.UNKNOWN;
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public string TrackableName => mTrackableName;

        internal void SetName(string name) => mTrackableName = name;

        void Awake()
        {
            var list = VuforiaState.Get().trackables;
            list.RemoveAll(t => t == null);
            if (!list.Contains(this)) list.Add(this);
        }

        public void RegisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
        {
            handlers.Add(trackableEventHandler);
            trackableEventHandler.OnTrackableStateChanged(Status.UNKNOWN, mStatus);
        }

        public bool UnregisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler) => handlers.Remove(trackableEventHandler);

        /// <summary>
        /// The player's commands drive tracking through this method, in place of the Vuforia
        /// engine. Handlers hear only real changes, and a handler that throws is logged without
        /// stopping the others.
        /// </summary>
        internal void SetStatus(Status status)
        {
            if (status == mStatus) return;
            var previous = mStatus;
            mStatus = status;
            foreach (var h in handlers.ToArray())
                try { h.OnTrackableStateChanged(previous, status); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class DataSetTrackableBehaviour : TrackableBehaviour { }

    public class ImageTargetBehaviour : DataSetTrackableBehaviour { }
}
