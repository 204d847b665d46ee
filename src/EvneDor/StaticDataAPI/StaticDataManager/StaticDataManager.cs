/*
 * A Unity component that builds a SelnoRelStaticDataCache from inspector settings and registers
 * itself by name in a static collection, so other code can reach it through
 * StaticDataManager.Managers[name]. Start registers the component, creates the cache and, if
 * configured, fetches the latest data. Data stays null until Start has run, and OnDestroy removes
 * the name again.
 */
using System.Collections.Generic;

using UnityEngine;

namespace EvneDor.StaticDataAPI.StaticDataManager
{
    public class StaticDataManager : MonoBehaviour
    {
        #region Static ManagerCollection

        public class ManagerCollection
        {
            /// <summary>
            /// An unknown name returns null instead of throwing.
            /// </summary>
            public StaticDataManager this[string lName]
            {
                get
                {
                    if (m_ActiveManagers != null && m_ActiveManagers.ContainsKey(lName))
                        return m_ActiveManagers[lName];

                    return null;
                }
            }

            public bool ContainsValue(StaticDataManager lManager)
            {
                return m_ActiveManagers.ContainsValue(lManager);
            }

            public bool ContainsKey(string lName)
            {
                return m_ActiveManagers.ContainsKey(lName);
            }

            public void Add(string lName, StaticDataManager lManager)
            {
                // Nothing happens if this instance is already registered under any name. A
                // different manager with the same name is overwritten by the indexer assignment.
                if (!m_ActiveManagers.ContainsValue(lManager))
                    m_ActiveManagers[lName] = lManager;
            }

            public void Remove(string lName)
            {
                m_ActiveManagers.Remove(lName);
            }

            private Dictionary<string, StaticDataManager> m_ActiveManagers = new Dictionary<string, StaticDataManager>();
        }



        #endregion

        #region Static Accessors

        public SelnoRelStaticDataCache.SelnoRelStaticDataCache Data
        {
            get { return m_Data; }
        }

        public static ManagerCollection Managers
        {
            get { return m_Managers; }
        }

        /// <summary>
        /// Static, so one collection is shared by every manager instance.
        /// </summary>
        private static ManagerCollection m_Managers = new ManagerCollection();

        #endregion

        #region Inspector
        [SerializeField]
        private string m_ManagerName;

        [SerializeField]
        private string m_DocumentName;

        [SerializeField]
        private string m_FuzzNetterName;

        [SerializeField]
        private string m_VariantName = "Default";   // e.g. editor, debug, release - which styled variation of data the client wants

        [SerializeField]
        private bool m_UpdateRequestOnStart;
        #endregion

        /// <summary>
        /// Null until Start runs, so reading Data earlier gives null.
        /// </summary>
        private SelnoRelStaticDataCache.SelnoRelStaticDataCache m_Data;

        void Start()
        {
            if (!Managers.ContainsValue(this))
                    Managers.Add(m_ManagerName, this);

            else
                Debug.LogError("Duplicate name detected for StaticDataManager > '" + m_ManagerName + "'. Ensure your managers have unique names or you may get the wrong manager back at runtime when requesting it.");

            // The sender is looked up by name in FuzzNetterManager, and the cache uses the
            // document and variant set in the inspector.
            m_Data = new SelnoRelStaticDataCache.SelnoRelStaticDataCache(FuzzNetterManager.Instance[m_FuzzNetterName], m_DocumentName, m_VariantName);
                
            // The result is only logged here; a newer download is kept only through the cache's
            // own PlayerPrefs write.
            if (m_UpdateRequestOnStart)
            {
                m_Data.GetLatestStaticData((lError, lData) =>
                {
                    if (lError == null)
                        Debug.Log("Data recieved.");
                    else
                        Debug.LogError("Error getting data: " + lError.message);
                });
            }
        }

        /// <summary>
        /// Removal is by name, so whatever manager is registered under m_ManagerName at that moment
        /// is removed.
        /// </summary>
        void OnDestroy()
        {
            if (Managers.ContainsValue(this))
                Managers.Remove(m_ManagerName);
        }
    }
}
