using System;
using System.Collections.Generic;

namespace BrivaRo
{
    namespace Metrics
    {
        /// <summary>
        /// One analytics back end the MetricsManager hands events to. With a category filter set, only events of those
        /// categories reach it; without one, all do.
        /// </summary>
        public abstract class MetricsModule : IDisposable
        {
            private List<string> m_CategoryFilter;

            public abstract void Init(Dictionary<string, object> lInitParams = null);

            public abstract void LogEvent(string lCategory, string lName, Dictionary<string, object> lParams);

            public abstract void LogTransaction(string lCategory, string lProductId, decimal lPrice, string lCurrency, string lReceipt, string lSignature);

            public abstract void ApplicationPaused(bool lPausedState);

            public abstract void Dispose();

            /// <summary>
            /// Limits the module to these categories; null removes the limit. The list is copied.
            /// </summary>
            public void SetCategoryFilter(List<string> lCategories)
            {
                m_CategoryFilter = lCategories != null ? new List<string>(lCategories) : null;
            }

            public bool AcceptsCategory(string lCategory)
            {
                return m_CategoryFilter == null || m_CategoryFilter.Contains(lCategory);
            }
        }
    }
}
