using System;
using System.Collections.Generic;

using UnityEngine;

using EvneDor.Store.Core;

namespace EvneDor.StaticDataAPI.StaticDataCache
{
    /// <summary>
    /// Static data cache of the "Store" sector: the store fronts, as a document {"StoreFronts": [StoreFront...]}.
    /// </summary>
    public class StoreDataCacheManager : StaticDataCache
    {
        private static StoreDataCacheManager m_Instance;

        public static StoreDataCacheManager Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new StoreDataCacheManager();
                }

                return m_Instance;
            }
        }

        public override string SectorName
        {
            get { return "Store"; }
        }

        /// <summary>
        /// Reads the store fronts out of a Store document; null for a null document.
        /// </summary>
        public static GetStoreFrontsResponse ConvertToStoreFrontsResponse(Dictionary<string, object> lStaticDataDocument)
        {
            if (lStaticDataDocument == null)
            {
                return null;
            }

            GetStoreFrontsResponse lResponse = new GetStoreFrontsResponse();
            lResponse.Deserialise(lStaticDataDocument);

            return lResponse;
        }

        /// <summary>
        /// Valid when it reads as store fronts (every nested object of a known "$classname") that form a collection:
        /// no duplicate fronts, items or item ids.
        /// </summary>
        protected override bool RuntimeValidate(Dictionary<string, object> content)
        {
            try
            {
                GetStoreFrontsResponse lResponse = ConvertToStoreFrontsResponse(content);

                if (lResponse == null || lResponse.StoreFronts == null)
                {
                    return false;
                }

                // Not encrypted: this collection is only a check and is thrown away.
                new StoreFrontCollection(lResponse.StoreFronts, false);

                return true;
            }
            catch (Exception lException)
            {
                Debug.LogError("[StoreDataCacheManager] Store document is not valid: " + lException.Message);
                return false;
            }
        }

        /// <summary>
        /// As at run time; a shipped document must also hold the "MainStore" front the store menu shows.
        /// </summary>
        protected override bool BuildtimeValidate(Dictionary<string, object> content)
        {
            if (!RuntimeValidate(content))
            {
                return false;
            }

            GetStoreFrontsResponse lResponse = ConvertToStoreFrontsResponse(content);

            return new StoreFrontCollection(lResponse.StoreFronts, false).GetStoreFront("MainStore") != null;
        }
    }
}
