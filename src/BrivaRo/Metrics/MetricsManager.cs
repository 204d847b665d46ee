using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo
{
    namespace Metrics
    {
        /// <summary>
        /// Hands each logged event to every added module whose category filter lets it through.
        /// </summary>
        public static class MetricsManager
        {
            private static readonly List<MetricsModule> m_Modules = new List<MetricsModule>();

            /// <summary>
            /// Starts with no modules; modules added before are disposed.
            /// </summary>
            public static void Init()
            {
                foreach (MetricsModule lModule in m_Modules)
                    lModule.Dispose();

                m_Modules.Clear();
            }

            /// <summary>
            /// Adds an initialised module; adding the same module twice has no effect.
            /// </summary>
            public static void AddModule(MetricsModule lModule)
            {
                if (lModule != null && !m_Modules.Contains(lModule))
                    m_Modules.Add(lModule);
            }

            public static void LogEvent(string lCategory, string lName, Dictionary<string, object> lParams)
            {
                foreach (MetricsModule lModule in m_Modules)
                {
                    if (lModule.AcceptsCategory(lCategory))
                        lModule.LogEvent(lCategory, lName, lParams);
                }
            }

            /// <summary>
            /// The metrics' own diagnostic messages.
            /// </summary>
            public static void Log(string lMessage)
            {
                Debug.Log("[Metrics] " + lMessage);
            }
        }
    }
}
