// Stand-in for Vuforia: DataSet, Trackable and TrackableSource. A data set keeps the trackables created in it; a
// trackable made from a user-defined source gets the behaviour on the given GameObject (added if it has none), which
// reports the target TRACKED while the data set is active.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class DataSet
    {
        /// <summary>How many user-defined targets one data set holds.</summary>
        private const int MaxTrackables = 5;

        private static int s_NextId = 1;
        private readonly List<Trackable> m_Trackables = new List<Trackable>();

        internal bool IsActive { get; set; }

        internal bool Contains(Trackable trackable)
        {
            return m_Trackables.Contains(trackable);
        }

        public bool HasReachedTrackableLimit()
        {
            return m_Trackables.Count >= MaxTrackables;
        }

        public IEnumerable<Trackable> GetTrackables()
        {
            return m_Trackables.ToArray();
        }

        public TrackableBehaviour CreateTrackable(TrackableSource trackableSource, GameObject gameObject)
        {
            if (trackableSource == null || gameObject == null)
            {
                Debug.LogError("Vuforia: DataSet.CreateTrackable needs a trackable source and a GameObject");
                return null;
            }
            ImageTargetBehaviour behaviour = gameObject.GetComponent<ImageTargetBehaviour>();
            if (behaviour == null)
            {
                behaviour = gameObject.AddComponent<ImageTargetBehaviour>();
            }
            Trackable trackable = new Trackable(s_NextId++, trackableSource.Name, behaviour);
            m_Trackables.Add(trackable);
            behaviour.Attach(trackable, this, trackableSource.Width);
            Debug.Log("Vuforia: created trackable " + trackable.ID + " '" + trackable.Name + "' on " + gameObject.name);
            return behaviour;
        }

        public bool Destroy(Trackable trackable, bool destroyGameObject)
        {
            if (trackable == null || !m_Trackables.Remove(trackable))
            {
                return false;
            }
            Debug.Log("Vuforia: destroyed trackable " + trackable.ID + " '" + trackable.Name + "'");
            TrackableBehaviour behaviour = trackable.Behaviour;
            if (behaviour != null && destroyGameObject)
            {
                Object.Destroy(behaviour.gameObject);
            }
            return true;
        }
    }

    public class Trackable
    {
        internal Trackable(int id, string name, TrackableBehaviour behaviour)
        {
            ID = id;
            Name = name;
            Behaviour = behaviour;
        }

        public int ID { get; private set; }
        public string Name { get; private set; }
        internal TrackableBehaviour Behaviour { get; private set; }
    }

    /// <summary>A camera frame scanned by the user-defined target builder, ready to become a trackable.</summary>
    public class TrackableSource
    {
        internal TrackableSource(string name, float width)
        {
            Name = name;
            Width = width;
        }

        internal string Name { get; private set; }
        internal float Width { get; private set; }
    }
}
