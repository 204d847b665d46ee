// Stand-in for Vuforia: TrackerManager and ObjectTracker. One tracker of each kind, made when first asked for; the
// object tracker keeps which data sets are active (a data set's targets are found only while it is active).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    public class TrackerManager
    {
        private static TrackerManager s_Instance;
        private readonly Dictionary<Type, object> m_Trackers = new Dictionary<Type, object>();

        public static TrackerManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new TrackerManager();
                }
                return s_Instance;
            }
        }

        public T GetTracker<T>() where T : class, new()
        {
            object tracker;
            if (!m_Trackers.TryGetValue(typeof(T), out tracker))
            {
                tracker = new T();
                m_Trackers[typeof(T)] = tracker;
            }
            return (T)tracker;
        }
    }

    public class ObjectTracker
    {
        public DataSet CreateDataSet()
        {
            Debug.Log("Vuforia: ObjectTracker.CreateDataSet");
            return new DataSet();
        }

        public bool ActivateDataSet(DataSet dataSet)
        {
            if (dataSet == null)
            {
                return false;
            }
            dataSet.IsActive = true;
            return true;
        }

        public bool DeactivateDataSet(DataSet dataSet)
        {
            if (dataSet == null)
            {
                return false;
            }
            dataSet.IsActive = false;
            return true;
        }
    }
}
