using System.Collections.Generic;

using UnityEngine;

using MiniJSON;

namespace EvneDor.StaticDataAPI.StaticDataCache
{
    /// <summary>
    /// new static data cache.. uses a local JSON cache for anything its not got from a request - i.e. 
    /// ShippingStaticData API - valid format, but is BuildType sensitive, cached from valid requests, and versioned against a new release) ->
    /// Precache API - for offline connections, packaged initially with the client.
    /// Client has requested all StaticData sectors with 2.2+
    /// </summary>
    public abstract class StaticDataCache
    {
        public delegate void DocumentHasChangesDelegate(Dictionary<string, object> lContent);
        public delegate void GetDocumentDelegate(FuzzNetError lError, Dictionary<string, object> lContent, bool lChangesOccurred);

        private DocumentHasChangesDelegate m_DocumentHasChangesDelegates;

        public abstract string SectorName { get; }

        public event DocumentHasChangesDelegate OnDocumentHasChanges
        {
            add { m_DocumentHasChangesDelegates += value; }
            remove { m_DocumentHasChangesDelegates -= value; }
        }

        /// <summary>
        /// Gets the document asynchronously, passing back potentially valid content (callback lContent).  Use lChangesOccurred to determine if OnDocumentHasChanges would have been fired first. 
        /// </summary>
        public void GetDocument(GetDocumentDelegate callback)
        {        
            // Get Caches
            CacheState lCache = _GetCache();
            CacheState lPreCache = _GetPreCache();

            if(lPreCache==null)
            {
                Debug.LogError("[StaticDataCache] There is a problem with the PreCache. Please resolve by using MenuItem(Fuzzy Tools/SelnoRel/Generate StaticData PreCache).");
                return;
            }

            if( lCache == null || lCache.ClientVersion != lPreCache.ClientVersion)
            {
                lCache = lPreCache; // new version rule, after we know our PreCache is valid
            }
         
            // Request Latest
            BasicFuzzNetter lNetter = FuzzNetterManager.Instance.GetFuzzNetter();

            var lRequest = new Core.GetStaticDataRequestIfNewer();

            lRequest.DocumentName = SectorName;

            lRequest.VariationName = lCache.StaticDataResponse.VariationName;
            lRequest.TimeStamp = lCache.StaticDataResponse.TimeStamp;

            lNetter.Send(lRequest);

            lRequest.fuzznetRequestCompleteCallback = (req) =>
            {
                var lStaticDataResponse = req.fuzznetResponse as Core.GetStaticDataResponse;

                // Determine if we have more up to date data..
                CacheState lMoreUpToDateCache = lCache;
                bool lChangesOccurred = false;

                if (lStaticDataResponse != null)
                {
                    // validate
                    if( this.RuntimeValidate(lStaticDataResponse.StaticData) )
                    {
                        lMoreUpToDateCache = new CacheState();
                        lMoreUpToDateCache.StaticDataResponse = lStaticDataResponse;
                        lMoreUpToDateCache.ClientVersion = lPreCache.ClientVersion; // effective 'checkin' of client version for cache
                        lMoreUpToDateCache.ClientBuildType = lPreCache.ClientBuildType;

                        PlayerPrefs.SetString(_GetCachePlayerPrefsKey(), lMoreUpToDateCache.Serialise());
                        PlayerPrefs.Save();

                        lChangesOccurred = true;
                    }
                    else
                    {
                        Debug.LogError("[StaticDataCache] StaticData from server for " + SectorName + "->" + lRequest.VariationName + " does not pass validation.  Falling back on local cache.");
                    }
                }

                // Verify our cache is valid
                if( lMoreUpToDateCache == lCache && lCache != lPreCache && !this.RuntimeValidate(lMoreUpToDateCache.StaticDataResponse.StaticData))
                {
                    Debug.LogError("[StaticDataCache] StaticData from local cache for " + SectorName + "->" + lRequest.VariationName + " does not pass validation.  Falling back on pre cache.");

                    lMoreUpToDateCache = lPreCache;
                }
        
                callback(req.fuzznetError, lMoreUpToDateCache.StaticDataResponse.StaticData, lChangesOccurred);

                // If Changes occurred, inform - will happen BEFORE the static data has been parsed - if you want access to the data afterwards, use the callback supplied with this asynchronous call.
                if (lChangesOccurred && m_DocumentHasChangesDelegates != null)
                {
                    m_DocumentHasChangesDelegates(lMoreUpToDateCache.StaticDataResponse.StaticData);
                }
            };
        }

        /// <summary>
        /// Takes the current cache, or if its missing, uses the precache.
        /// </summary>
        public Dictionary<string,object> GetDocumentSync()
        {
            // Get Caches
            CacheState lCache = _GetCache();
            CacheState lPreCache = _GetPreCache();

            if (lPreCache == null)
            {
                Debug.LogError("[StaticDataCache] There is a problem with the PreCache. Please resolve by using MenuItem(Fuzzy Tools/SelnoRel/Generate StaticData PreCache).");
                return null;
            }

            if (lCache != null && lCache.ClientVersion == lPreCache.ClientVersion)
            {
                if (this.RuntimeValidate(lCache.StaticDataResponse.StaticData))
                {
                    return lCache.StaticDataResponse.StaticData;
                }

                Debug.LogError("[StaticDataCache] StaticData from local cache for " + SectorName + "->" + lCache.StaticDataResponse.VariationName + " does not pass validation.  Falling back on pre cache.");
            }

            return lPreCache.StaticDataResponse.StaticData;
        }

        #region Internal

        private CacheState _GetPreCache()
        {
            TextAsset lContent = (TextAsset)Resources.Load(this._GetPreCacheFileName());

            if (lContent != null)
            {
                CacheState lCache = new CacheState();

                var lDict = Json.Deserialize(lContent.text) as Dictionary<string, object>;
                lCache.Deserialise(lDict);
                
                return lCache;
            }

            Debug.LogError("[StaticDataCache] No pre-cache text file exists for static data: " + this._GetPreCacheFileName());

            return null;
        }
        
        private CacheState _GetCache()
        {
            var lReturn = new CacheState();

            string lCacheContent = PlayerPrefs.GetString(_GetCachePlayerPrefsKey());

            if (!string.IsNullOrEmpty(lCacheContent))
            {
                var lDict = Json.Deserialize(lCacheContent) as Dictionary<string, object>;
                lReturn.Deserialise(lDict);
                return lReturn;
            }

            return null;
        }

        private string _GetPreCacheFileName()
        {
            return "PreCache/" + SectorName;
        }

        private string _GetCachePlayerPrefsKey()
        {
            return "StaticData_" + SectorName;
        }

        #endregion

        protected abstract bool RuntimeValidate(Dictionary<string, object> content);
        protected abstract bool BuildtimeValidate(Dictionary<string, object> content);
    }
}
