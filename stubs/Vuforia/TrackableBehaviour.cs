// Stand-in for Vuforia: TrackableBehaviour (+Status), ImageTargetBehaviour and ITrackableEventHandler. Each frame
// the behaviour works out its status (TRACKED while its trackable is in an active data set, NOT_FOUND once it has
// left it; a target of the app's own database, which the scene names, is in view from the start) and tells every
// registered handler that has not yet heard of that status, as Vuforia does in its update.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public abstract class TrackableBehaviour : MonoBehaviour
    {
        public enum Status
        {
            NOT_FOUND = -1,
            UNKNOWN = 0,
            DETECTED = 2,
            TRACKED = 3
        }

        [SerializeField]
        private string mTrackableName;

        private Trackable m_Trackable;
        private DataSet m_DataSet;
        private readonly List<ITrackableEventHandler> m_Handlers = new List<ITrackableEventHandler>();
        private readonly Dictionary<ITrackableEventHandler, Status> m_Told = new Dictionary<ITrackableEventHandler, Status>();

        /// <summary>The name set for the target, or the object's name when none was set.</summary>
        public string TrackableName
        {
            get { return string.IsNullOrEmpty(mTrackableName) ? name : mTrackableName; }
        }

        public void RegisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
        {
            if (trackableEventHandler == null || m_Handlers.Contains(trackableEventHandler))
            {
                return;
            }
            m_Handlers.Add(trackableEventHandler);
            m_Told[trackableEventHandler] = Status.UNKNOWN;
        }

        internal virtual void Attach(Trackable trackable, DataSet dataSet, float width)
        {
            m_Trackable = trackable;
            m_DataSet = dataSet;
            mTrackableName = trackable.Name;
        }

        private Status CurrentStatus()
        {
            if (m_Trackable == null)
            {
                return string.IsNullOrEmpty(mTrackableName) ? Status.UNKNOWN : Status.TRACKED;
            }
            return m_DataSet.IsActive && m_DataSet.Contains(m_Trackable) ? Status.TRACKED : Status.NOT_FOUND;
        }

        private void Update()
        {
            Status now = CurrentStatus();
            foreach (ITrackableEventHandler handler in m_Handlers.ToArray())
            {
                Status previous = m_Told[handler];
                if (previous == now)
                {
                    continue;
                }
                m_Told[handler] = now;
                Debug.Log("Vuforia: target '" + TrackableName + "' " + now);
                handler.OnTrackableStateChanged(previous, now);
            }
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        [SerializeField]
        private Vector2 mSize;

        public Vector2 GetSize()
        {
            return mSize;
        }

        internal override void Attach(Trackable trackable, DataSet dataSet, float width)
        {
            base.Attach(trackable, dataSet, width);
            float aspect = mSize.x > 0f ? mSize.y / mSize.x : 1f;
            mSize = new Vector2(width, width * aspect);
        }
    }
}
