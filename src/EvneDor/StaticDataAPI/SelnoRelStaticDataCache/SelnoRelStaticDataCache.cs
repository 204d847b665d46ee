/*
 * Keeps a static data document available on the client by combining a server fetch, a copy saved
 * in PlayerPrefs, and a pre-cache text asset shipped under Resources. GetLatestStaticData loads
 * the local copy first, then asks the server only for the document's timestamp. It downloads the
 * whole document only when that timestamp is newer, and writes a fresh download back through
 * UpdateCache. Network-access failures fall back to the local copy with a null error, while other
 * errors reach the caller with null data. The nested EditorTools fetches a document with a
 * blocking HTTP GET and reshapes it into the same response form.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using MiniJSON; // necessary for casting response dictionary to Dictionary<string,object> for deserialising.

using EvneDor.StaticDataAPI.Core;

namespace EvneDor.StaticDataAPI.SelnoRelStaticDataCache
{
    /// <summary>
    /// Maintains a cache of any/all static data & pre-cached data, so that the cache
    /// is always available regardless of whether SelnoRel is being contacted.
    /// </summary>
    public class SelnoRelStaticDataCache
    {
        /// <summary>
        /// On success the error is null; whenever an error is passed, staticData is null.
        /// </summary>
        public delegate void IncomingStaticDataDelegate(FuzzNetError error, GetStaticDataResponse staticData);
        
        /// <summary>
        /// The timestamp is 0 whenever an error is passed.
        /// </summary>
        private delegate void IncomingTimeStampDelegate(FuzzNetError error, long timeStamp);

        private BasicFuzzNetter m_FuzzNetter;
        private string m_StaticDataDocumentName;        // effectively a SelnoRel 'sector'
        /// <summary>
        /// For example, document "Items" gives the key "StaticDataCache_Items".
        /// </summary>
        private string m_PlayerPrefsCacheKey;
        /// <summary>
        /// Compared with the variation reported by the server, where a mismatch only logs a
        /// warning. Also part of the pre-cache file name.
        /// </summary>
        private string m_KnownVariationName;

        public SelnoRelStaticDataCache(BasicFuzzNetter fuzzNetter, string staticDataDocumentName, string knownVariationName = "Default")
        {
            m_FuzzNetter = fuzzNetter;
            m_StaticDataDocumentName = staticDataDocumentName;
            m_PlayerPrefsCacheKey = "StaticDataCache_"+m_StaticDataDocumentName;
            m_KnownVariationName = knownVariationName;
        }
        
        /// <summary>
        /// Example: ("Items", "Default") gives "PreCache/StaticDataPreCache_Items_Default". It is a
        /// path under a Resources folder without an extension, as Resources.Load expects.
        /// </summary>
        public static string GetPreCacheFileName(string staticDataDocumentName, string variationName)
        {
            return "PreCache/"+"StaticDataPreCache_"+staticDataDocumentName+"_"+variationName;
        }

        /// <summary>
        /// Asks the server for the document's current timestamp without fetching its content, so
        /// the caller can decide whether a full download is needed.
        /// </summary>
        private void RequestLatestTimeStamp(IncomingTimeStampDelegate callback)
        {
            GetStaticDataTimeStampRequest req = new GetStaticDataTimeStampRequest { DocumentName = m_StaticDataDocumentName };

            m_FuzzNetter.Send(req, new BasicFuzzNetter.Options() {networkErrorAsFuzzNetError = true});

            req.fuzznetRequestCompleteCallback = (FuzzNetRequest req2) =>
            {
                if (req2.fuzznetError != null)
                {
                    callback(req2.fuzznetError, 0);
                    return;
                }

                GetStaticDataTimeStampResponse response = req2.fuzznetResponse as GetStaticDataTimeStampResponse;

                // A mismatch does not reject the response; the timestamp is still passed on.
                if (response.VariationName != m_KnownVariationName)
                {
                    Debug.LogWarning("[StaticDataCache] WARNING Incoming timestamp variation '" + response.VariationName+ "' differs from client's shipped variation '"+m_KnownVariationName+"'.");
                }
                
                callback(null, response.TimeStamp);
            };
        }
        
        /// <summary>
        /// Fetches the full document; the whole response object goes to the callback, including its
        /// timestamp and variation.
        /// </summary>
        private void RequestLatestStaticData(IncomingStaticDataDelegate callback)
        {
            GetStaticDataRequest req = new GetStaticDataRequest { DocumentName = m_StaticDataDocumentName };

            m_FuzzNetter.Send(req, new BasicFuzzNetter.Options() { networkErrorAsFuzzNetError = true });

            req.fuzznetRequestCompleteCallback = (FuzzNetRequest req2) =>
            {
                if (req2.fuzznetError != null)
                {
                    callback(req2.fuzznetError, null);
                    return;
                }

                GetStaticDataResponse response = req2.fuzznetResponse as GetStaticDataResponse;

                if (response.VariationName != m_KnownVariationName)
                {
                    Debug.LogWarning("[StaticDataCache] WARNING Incoming staticdata variation '" + response.VariationName + "' differs from client's shipped variation '" + m_KnownVariationName + "'.");
                }
                
                callback(null, response);
            };
        }

        /// <summary>
        /// callback may be null, and every call to it is guarded. cachedData is read before any
        /// request so it can serve as the offline fallback on every branch.
        /// </summary>
        public void GetLatestStaticData(IncomingStaticDataDelegate callback)
        {
            // retrieves static data from local cache
            GetStaticDataResponse cachedData = GetCachedStaticData();

            RequestLatestTimeStamp((lTimeStampError, lTimeStamp) => 
            {
                if (lTimeStampError != null)
                {
                    // A network-access error is treated as being offline: the caller gets the
                    // local copy and a null error, not the failure.
                    if (lTimeStampError is FuzzNetNetworkAccessError)
                    {
                        Debug.Log("[StaticDataCache] Could not contact Selnorel, using locally cached " + m_StaticDataDocumentName);

                        if (callback != null)
                            callback(null, cachedData);
                    }
                    else
                    {
                        if (callback != null)
                            callback(lTimeStampError, null);
                    }
                }
                else
                {
                    // Download happens only when the server is strictly newer. For example, server
                    // 1500 and cache 1200 downloads, while 1200 against 1200, or an older server
                    // value, keeps the local copy.
                    if( lTimeStamp > cachedData.TimeStamp )
                    {
                        // either never got data, or server has newer data, so get it
                        RequestLatestStaticData((lStaticDataError, lStaticData) => 
                        {                                
                            if (lStaticDataError != null)
                            {
                                if (lStaticDataError is FuzzNetNetworkAccessError)
                                {
                                    Debug.Log("[StaticDataCache] Could not contact Selnorel, using locally cached " + m_StaticDataDocumentName);

                                    if (callback != null)
                                        callback(null, cachedData);
                                }
                                else
                                {
                                    if (callback != null)
                                        callback(lStaticDataError, null);
                                }
                            }
                            else
                            {
                                // The cache is written before the callback runs, so PlayerPrefs
                                // already holds the new data when the caller sees it.
                                UpdateCache(lStaticData);

                                if (callback != null)
                                    callback(null, lStaticData);
                            }
                        });
                    }
                    else
                    {
                        // we have up to date information cached locally
                        if (callback != null)
                            callback(null, cachedData);
                    }
                }
            });
        }

        /// <summary>
        /// Lookup order is the PlayerPrefs copy, then the shipped pre-cache, then an empty string.
        /// A new response object is returned in every case, left in whatever state parsing reached.
        /// </summary>
        public GetStaticDataResponse GetCachedStaticData()
        {
            GetStaticDataResponse res = new GetStaticDataResponse();

            // do we have data from a previous connection?
            string cacheContent = PlayerPrefs.GetString(m_PlayerPrefsCacheKey, "");

            // Zero length covers both a missing key, because of the "" default, and an empty
            // stored value.
            if (cacheContent.Length == 0)
            {
                // We have never cached data, get local precache instead. This may also be otherwise null if there is a problem.
                TextAsset localPrecache = (TextAsset)Resources.Load(GetPreCacheFileName(m_StaticDataDocumentName, m_KnownVariationName));

                if (localPrecache != null)
                {
                    cacheContent = localPrecache.text;
                }
                else
                {
                    Debug.LogError("No precache text file exists for static data: " + GetPreCacheFileName(m_StaticDataDocumentName, m_KnownVariationName));
                }
            }

            // parse Json into cache
            try
            {
                // If the JSON is not an object, the cast yields null. Any exception from parsing
                // or Deserialise is caught below, so this method does not throw for bad content.
                Dictionary<string, object> dict = Json.Deserialize(cacheContent) as Dictionary<string, object>;
                res.Deserialise(dict);
            }
            catch (Exception)
            {
                Debug.LogError("[StaticDataCache] No valid cached data / no valid precached data.");
            }

            return res;
        }
      
        /// <summary>
        /// Serialises the response and saves it under the document's key. PlayerPrefs.Save writes
        /// to disk right away, so the copy survives a crash.
        /// </summary>
        private void UpdateCache(GetStaticDataResponse staticData)
        {    
            string jsonCache = staticData.Serialise();
            
            PlayerPrefs.SetString(m_PlayerPrefsCacheKey, jsonCache);

            PlayerPrefs.Save();
        }

        /// <summary>
        /// Provides more convenient/powerful methods for handling the editor-code interactions.
        /// </summary>
        /// <remarks>Uses a synchronous HTTP request. Its well worth using this with the code in the intended order, so you don't wait hundreds of 
        /// milliseconds to get back to the editor after each query.</remarks>
        public class EditorTools
        {
    
            /// <summary>
            /// Sector and variation are joined into the query string as given. GetResponse blocks
            /// the calling thread until the server replies.
            /// </summary>
            public static GetStaticDataResponse DownloadEditorGetStaticDataResponse(string targetServer, string sectorName, string variationName)
            {     
                // uses a synchronous HTTP request
                
                System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://" + targetServer + "/web/StaticDataAPI?action=retrieveData&sector=" + sectorName + "&variation=" + variationName);
                System.Net.HttpWebResponse webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse();
                
                System.IO.Stream responseStream = webResponse.GetResponseStream();
                System.IO.StreamReader readStream = new System.IO.StreamReader(responseStream, System.Text.Encoding.UTF8);
                string lResponse = readStream.ReadToEnd();
                webResponse.Close();
                readStream.Close();
                
                // get StaticData dictionary - this is what we will use for the Editor copy of data
                Dictionary<string, object> sockDict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(lResponse);

                // build a GetStaticDataResponse Json clone from the raw StaticData
                Dictionary<string, object> retDict = new Dictionary<string, object>();
                // The dictionary is built with the keys GetStaticDataResponse.Deserialise reads:
                // StaticData, VariationName, $classname and TimeStamp.
                Dictionary<string, object> staticData = new Dictionary<string, object>();
                retDict["StaticData"] = staticData;
                retDict["VariationName"] = variationName;
                retDict["$classname"] = "EvneDor.StaticDataAPI.Core.GetStaticDataResponse";
                
                foreach (string key in sockDict.Keys)
                {
                    // Example: {"$timestamp":1200,"Items":{...}} becomes TimeStamp 1200 and
                    // StaticData {"Items":{...}}. Every other top-level key is copied into
                    // StaticData.
                    if (key == "$timestamp")
                        retDict["TimeStamp"] = sockDict[key];
                    else
                    {
                        staticData[key] = sockDict[key];
                    }
                }

                // construct our GetStaticDataResponse Json clone
                GetStaticDataResponse response = new GetStaticDataResponse();
                response.Deserialise(retDict);

                return response;
            }
        }
    }
}
