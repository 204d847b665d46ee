using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using BrivaRo;
using FFBase;
using EvneDor;
using EvneDor.CloudDocument.Core;
using EvneDor.CloudDocument.CloudDocumentManager;

namespace SyteNix
{
    /// <summary>
    /// The player's key/value store. Every value is kept locally through the prefs adaptor; values
    /// set with the Cloud setters are also written into a cloud document (named after T) that the
    /// CloudDocumentManager synchronises with the server every CloudSyncPeriod seconds while saving
    /// is enabled, and on CloudSyncForce. Only keys registered for validation (the subclass's
    /// List&lt;CloudPref&gt; fields and AddCloudKeyValidation) go to the cloud, converted to their
    /// registered type. A download, a conflict or a client upgrade sets CloudActionRequired and
    /// reaches the Cloud_* handlers; downloaded data reaches the local values only through
    /// ProcessDownloadedData and ApplyDownloadedData.
    /// </summary>
    public abstract class UserBase<T> : SingletonMonoBehaviour<T> where T : UserBase<T>
    {
        /// <summary>
        /// Local key holding the LocalDataStructureVersion the saved data was written with.
        /// </summary>
        private const string LOCAL_DATA_STRUCTURE_VERSION_KEY = "LocalDataStructureVersion";

        /// <summary>
        /// Local key set while downloaded data waits to be applied, so that a restart before it is
        /// applied offers it again after the next sync.
        /// </summary>
        private const string CLOUD_DATA_PENDING_KEY = "CloudDataPending";

        private ILogHandler m_LogHandler;
        private IPlayerPrefsAdaptor m_PlayerPrefs;
        private CloudDocumentManager.StorageAdaptor m_CloudStorageAdaptor;
        private CloudDocumentManager m_CloudDocumentManager;

        private Dictionary<string, CloudPref> m_CloudKeys = new Dictionary<string, CloudPref>();

        /// <summary>
        /// Cloud values set before a FuzzNetter was available to create the document manager.
        /// </summary>
        private Dictionary<string, object> m_EarlyCloudValues;

        /// <summary>
        /// Copy of the cloud document taken when a sync brought data down, before local setters
        /// write over it; ProcessDownloadedData validates it.
        /// </summary>
        private Dictionary<string, object> m_DownloadedContent;

        /// <summary>
        /// Validated downloaded values that differ from the local ones, waiting for
        /// ApplyDownloadedData.
        /// </summary>
        private Dictionary<string, object> m_DownloadedData;

        private bool m_Initialised = false;
        private bool m_HasUnsavedChanges = false;
        private bool m_HasCloudChanges = false;
        private bool m_CloudSyncRunning = false;
        private bool m_CloudDocumentLoaded = false;
        private float m_NextCloudSyncTime;

        private eCloudActionRequired m_CloudActionRequired = eCloudActionRequired.None;

        ////////////////////////////////////////////////////////////////////////////////
        // SUBCLASS SETTINGS AND HANDLERS
        ////////////////////////////////////////////////////////////////////////////////

        protected abstract int LocalDataStructureVersion { get; }
        public abstract int CloudDataStructureVersion { get; }
        public abstract float CloudSyncPeriod { get; }

        /// <summary>
        /// Called from Initialise when the saved data was written with another local version.
        /// </summary>
        protected abstract void OnLoadedNewLocalDataStructureVersion(int lPreviousVersion);

        /// <summary>
        /// Called from Initialise when no local data has been saved yet.
        /// </summary>
        protected abstract void OnLoadedFreshInstall();

        /// <summary>
        /// Unforced saves and the periodic cloud sync wait until this returns true.
        /// </summary>
        protected abstract bool IsSavingEnabled();

        /// <summary>
        /// Called by ApplyDownloadedData once the downloaded values are in the local data.
        /// </summary>
        protected abstract void Cloud_OnDataDownloaded();

        /// <summary>
        /// The sync waits until acceptState is called: with remote to take the cloud copy, with
        /// local to upload the local one. Values of registered keys in both documents are already
        /// converted to their registered types.
        /// </summary>
        protected abstract void Cloud_OnConflictOccurred(CloudDocument local, CloudDocument remote, Action<CloudDocument> acceptState);

        /// <summary>
        /// CloudActionRequired is REQUIRES_UPDATE until Cloud_OnRequireUpdateNotified is called.
        /// </summary>
        protected abstract void Cloud_OnClientUpgradeRequired();

        /// <summary>
        /// The locally saved cloud document has another CloudDataStructureVersion; the sync waits
        /// until storeUpgradedDocument is called.
        /// </summary>
        protected abstract void Cloud_OnDataRequiresUpgrade(int savedVersion, Dictionary<string, object> content, Action<Dictionary<string, object>> storeUpgradedDocument);

        protected abstract void Cloud_OnSynchronisationError(FuzzNetError error);

        ////////////////////////////////////////////////////////////////////////////////
        // INITIALISATION
        ////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// A null storage adaptor keeps the cloud document's local state in PlayerPrefs.
        /// </summary>
        public void Initialise(ILogHandler lLogHandler, IPlayerPrefsAdaptor lPlayerPrefs, CloudDocumentManager.StorageAdaptor lCloudStorageAdaptor)
        {
            m_LogHandler = lLogHandler;
            m_PlayerPrefs = lPlayerPrefs;
            m_CloudStorageAdaptor = lCloudStorageAdaptor;

            RegisterCloudPrefLists();

            if (m_PlayerPrefs.HasKey(LOCAL_DATA_STRUCTURE_VERSION_KEY))
            {
                int lSavedVersion = m_PlayerPrefs.GetInt(LOCAL_DATA_STRUCTURE_VERSION_KEY);
                if (lSavedVersion != LocalDataStructureVersion)
                {
                    Log(LogType.Log, "Local data version {0} loaded, current is {1}.", lSavedVersion, LocalDataStructureVersion);
                    OnLoadedNewLocalDataStructureVersion(lSavedVersion);
                }
            }
            else
            {
                Log(LogType.Log, "No local data saved yet.");
                OnLoadedFreshInstall();
            }
            m_PlayerPrefs.SetInt(LOCAL_DATA_STRUCTURE_VERSION_KEY, LocalDataStructureVersion);
            m_PlayerPrefs.Save();

            m_NextCloudSyncTime = Time.realtimeSinceStartup + CloudSyncPeriod;
            m_Initialised = true;

            // The anonymous identifier (the network session id) is kept with the local settings.
            EvneDor.GamingNetworks.Core.AnonymousIdentifierManager.Store = lPlayerPrefs;

            GetCloudDocumentManager();
        }

        /// <summary>
        /// Registers the entries of every List&lt;CloudPref&gt; field the subclass declares (its
        /// whitelist of cloud keys).
        /// </summary>
        private void RegisterCloudPrefLists()
        {
            for (Type lType = GetType(); lType != null && lType != typeof(UserBase<T>); lType = lType.BaseType)
            {
                FieldInfo[] lFields = lType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                foreach (FieldInfo lField in lFields)
                {
                    IEnumerable<CloudPref> lPrefs = lField.GetValue(this) as IEnumerable<CloudPref>;
                    if (lPrefs == null)
                    {
                        continue;
                    }
                    foreach (CloudPref lPref in lPrefs)
                    {
                        AddCloudKeyValidation(lPref);
                    }
                }
            }
        }

        ////////////////////////////////////////////////////////////////////////////////
        // LOCAL SETTINGS
        ////////////////////////////////////////////////////////////////////////////////

        public bool HasKey(string lKey)
        {
            return m_PlayerPrefs.HasKey(lKey);
        }

        /// <summary>
        /// Deletes the local value only; the cloud document keeps its copy.
        /// </summary>
        public void DeleteKey(string lKey)
        {
            m_PlayerPrefs.DeleteKey(lKey);
            m_HasUnsavedChanges = true;
        }

        /// <summary>
        /// Deletes every local value, the saved data version included.
        /// </summary>
        public void DeleteKeyAll()
        {
            m_PlayerPrefs.DeleteAll();
            m_HasUnsavedChanges = true;
        }

        // Each getter returns false, and the type's default, when the key is missing.

        public bool GetSetting(string lKey, out bool lValue)
        {
            bool lFound = m_PlayerPrefs.HasKey(lKey);
            lValue = lFound ? m_PlayerPrefs.GetBool(lKey) : false;
            return lFound;
        }

        public bool GetSetting(string lKey, out int lValue)
        {
            bool lFound = m_PlayerPrefs.HasKey(lKey);
            lValue = lFound ? m_PlayerPrefs.GetInt(lKey) : 0;
            return lFound;
        }

        public bool GetSetting(string lKey, out long lValue)
        {
            bool lFound = m_PlayerPrefs.HasKey(lKey);
            lValue = lFound ? m_PlayerPrefs.GetLong(lKey) : 0L;
            return lFound;
        }

        public bool GetSetting(string lKey, out float lValue)
        {
            bool lFound = m_PlayerPrefs.HasKey(lKey);
            lValue = lFound ? m_PlayerPrefs.GetFloat(lKey) : 0f;
            return lFound;
        }

        public bool GetSetting(string lKey, out double lValue)
        {
            bool lFound = m_PlayerPrefs.HasKey(lKey);
            lValue = lFound ? m_PlayerPrefs.GetDouble(lKey) : 0.0;
            return lFound;
        }

        public bool GetSetting(string lKey, out string lValue)
        {
            bool lFound = m_PlayerPrefs.HasKey(lKey);
            lValue = lFound ? m_PlayerPrefs.GetString(lKey) : null;
            return lFound;
        }

        // The local setters; the value reaches storage on the next save.

        public void SetSetting(string lKey, bool lValue)
        {
            m_PlayerPrefs.SetBool(lKey, lValue);
            m_HasUnsavedChanges = true;
        }

        public void SetSetting(string lKey, int lValue)
        {
            m_PlayerPrefs.SetInt(lKey, lValue);
            m_HasUnsavedChanges = true;
        }

        public void SetSetting(string lKey, long lValue)
        {
            m_PlayerPrefs.SetLong(lKey, lValue);
            m_HasUnsavedChanges = true;
        }

        public void SetSetting(string lKey, float lValue)
        {
            m_PlayerPrefs.SetFloat(lKey, lValue);
            m_HasUnsavedChanges = true;
        }

        public void SetSetting(string lKey, double lValue)
        {
            m_PlayerPrefs.SetDouble(lKey, lValue);
            m_HasUnsavedChanges = true;
        }

        public void SetSetting(string lKey, string lValue)
        {
            m_PlayerPrefs.SetString(lKey, lValue);
            m_HasUnsavedChanges = true;
        }

        /// <summary>
        /// Saves the local values when saving is enabled or forced, and starts the cloud sync when
        /// its period has passed (or, when forced, when cloud values have changed). Returns false
        /// when nothing could be saved yet.
        /// </summary>
        public bool TrySaveChanges(bool lForceSave = false)
        {
            if (!m_Initialised || (!lForceSave && !IsSavingEnabled()))
            {
                return false;
            }

            if (m_HasUnsavedChanges)
            {
                m_PlayerPrefs.Save();
                m_HasUnsavedChanges = false;
            }

            if (!m_CloudSyncRunning && (Time.realtimeSinceStartup >= m_NextCloudSyncTime || (lForceSave && m_HasCloudChanges)))
            {
                StartCloudSync(null);
            }
            return true;
        }

        protected virtual void Update()
        {
            if (m_Initialised && (m_HasUnsavedChanges || (!m_CloudSyncRunning && Time.realtimeSinceStartup >= m_NextCloudSyncTime)))
            {
                TrySaveChanges(false);
            }
        }

        protected virtual void OnApplicationPause(bool lPaused)
        {
            if (lPaused)
            {
                TrySaveChanges(true);
            }
        }

        ////////////////////////////////////////////////////////////////////////////////
        // CLOUD SETTINGS
        ////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Lets the key go to the cloud document, as a value of lPref.m_DataType; a key registered
        /// again takes the new type.
        /// </summary>
        public void AddCloudKeyValidation(CloudPref lPref)
        {
            m_CloudKeys[lPref.m_Key] = lPref;
        }

        /// <summary>
        /// False until the first sync has loaded the cloud document.
        /// </summary>
        public bool IsKeyInCloudDocument(string lKey)
        {
            if (m_CloudDocumentManager == null || !m_CloudDocumentLoaded)
            {
                return false;
            }
            object lValue;
            return m_CloudDocumentManager.TryGet(lKey, out lValue);
        }

        // The cloud setters set the local value and, for a registered key, the cloud value.

        public void SetSettingCloud(string lKey, bool lValue)
        {
            SetSetting(lKey, lValue);
            SetCloudValue(lKey, lValue);
        }

        public void SetSettingCloud(string lKey, int lValue)
        {
            SetSetting(lKey, lValue);
            SetCloudValue(lKey, lValue);
        }

        public void SetSettingCloud(string lKey, long lValue)
        {
            SetSetting(lKey, lValue);
            SetCloudValue(lKey, lValue);
        }

        public void SetSettingCloud(string lKey, float lValue)
        {
            SetSetting(lKey, lValue);
            SetCloudValue(lKey, lValue);
        }

        public void SetSettingCloud(string lKey, double lValue)
        {
            SetSetting(lKey, lValue);
            SetCloudValue(lKey, lValue);
        }

        public void SetSettingCloud(string lKey, string lValue)
        {
            SetSetting(lKey, lValue);
            SetCloudValue(lKey, lValue);
        }

        /// <summary>
        /// Adds lAmount to the local int value (0 when missing), sets the sum like SetSettingCloud
        /// and returns it.
        /// </summary>
        public int IncrementSettingCloud(string lKey, int lAmount)
        {
            int lValue;
            GetSetting(lKey, out lValue);
            lValue += lAmount;
            SetSettingCloud(lKey, lValue);
            return lValue;
        }

        private void SetCloudValue(string lKey, object lValue)
        {
            CloudPref lPref;
            if (!m_CloudKeys.TryGetValue(lKey, out lPref))
            {
                Log(LogType.Error, "\"{0}\" is not a registered cloud key, so it is kept locally only.", lKey);
                return;
            }

            object lCloudValue;
            if (!FFConvert.TryChangeType(lValue, lPref.m_DataType, out lCloudValue))
            {
                Log(LogType.Error, "The value of \"{0}\" does not read as {1}, so it is kept locally only.", lKey, lPref);
                return;
            }

            CloudDocumentManager lCloudDocumentManager = GetCloudDocumentManager();
            if (lCloudDocumentManager != null)
            {
                lCloudDocumentManager.Set(lKey, lCloudValue);
            }
            else
            {
                if (m_EarlyCloudValues == null)
                {
                    m_EarlyCloudValues = new Dictionary<string, object>();
                }
                m_EarlyCloudValues[lKey] = lCloudValue;
            }
            m_HasCloudChanges = true;
        }

        ////////////////////////////////////////////////////////////////////////////////
        // CLOUD SYNC
        ////////////////////////////////////////////////////////////////////////////////

        public eCloudActionRequired CloudActionRequired
        {
            get { return m_CloudActionRequired; }
        }

        /// <summary>
        /// Synchronises now, whether or not saving is enabled; lCallback gets true once the sync
        /// has finished (after any conflict is resolved), false on an error or when no sync could
        /// start (no FuzzNetter yet, or downloaded data still waiting to be applied).
        /// </summary>
        public void CloudSyncForce(Action<bool> lCallback)
        {
            if (!StartCloudSync(lCallback) && lCallback != null)
            {
                lCallback(false);
            }
        }

        /// <summary>
        /// No sync starts while downloaded data waits to be applied, so the local values that data
        /// replaces are not uploaded over it.
        /// </summary>
        private bool StartCloudSync(Action<bool> lCallback)
        {
            m_NextCloudSyncTime = Time.realtimeSinceStartup + CloudSyncPeriod;

            if (m_DownloadedContent != null || m_DownloadedData != null)
            {
                Log(LogType.Log, "Cloud sync deferred: downloaded data has not been applied yet.");
                return false;
            }

            CloudDocumentManager lCloudDocumentManager = GetCloudDocumentManager();
            if (lCloudDocumentManager == null)
            {
                Log(LogType.Warning, "Cloud sync skipped: no FuzzNetter is available.");
                return false;
            }

            m_HasCloudChanges = false;
            m_CloudSyncRunning = true;
            lCloudDocumentManager.Synchronise(false, lCallback);
            // The first Synchronise loads the document before it sends anything.
            m_CloudDocumentLoaded = true;
            return true;
        }

        /// <summary>
        /// The manager is created once FuzzNetterManager has a FuzzNetter to give; until then
        /// cloud values wait in m_EarlyCloudValues.
        /// </summary>
        private CloudDocumentManager GetCloudDocumentManager()
        {
            if (m_CloudDocumentManager == null && m_Initialised && FuzzNetterManager.Instance != null)
            {
                AuthenticatedFuzzNetter lFuzzNetter = FuzzNetterManager.Instance[null];
                if (lFuzzNetter != null)
                {
                    m_CloudDocumentManager = new CloudDocumentManager(typeof(T).Name, CloudDataStructureVersion, lFuzzNetter, m_CloudStorageAdaptor);
                    m_CloudDocumentManager.OnSynchronisationComplete += CloudDocuments_OnSynchronisationComplete;
                    m_CloudDocumentManager.OnSynchronisationError += CloudDocuments_OnSynchronisationError;
                    m_CloudDocumentManager.OnConflictOccurred += CloudDocuments_OnConflictOccurred;
                    m_CloudDocumentManager.OnDataRequiresUpgrade += Cloud_OnDataRequiresUpgrade;

                    if (m_EarlyCloudValues != null)
                    {
                        foreach (KeyValuePair<string, object> lEntry in m_EarlyCloudValues)
                        {
                            m_CloudDocumentManager.Set(lEntry.Key, lEntry.Value);
                        }
                        m_EarlyCloudValues = null;
                    }
                }
            }
            return m_CloudDocumentManager;
        }

        private void CloudDocuments_OnSynchronisationComplete(bool lHasChanges)
        {
            m_CloudSyncRunning = false;

            if (lHasChanges || m_PlayerPrefs.GetBool(CLOUD_DATA_PENDING_KEY, false))
            {
                // Copied now: setters called before the data is applied write over the document.
                m_DownloadedContent = new Dictionary<string, object>();
                foreach (string lKey in m_CloudDocumentManager.ListAllCloudKeys())
                {
                    object lValue;
                    if (m_CloudDocumentManager.TryGet(lKey, out lValue))
                    {
                        m_DownloadedContent[lKey] = lValue;
                    }
                }
                m_DownloadedData = null;
                m_PlayerPrefs.SetBool(CLOUD_DATA_PENDING_KEY, true);
                m_HasUnsavedChanges = true;
                m_CloudActionRequired = eCloudActionRequired.DATA_DOWNLOADED;
                Log(LogType.Log, "Cloud sync complete, data downloaded.");
            }
            else if (m_DownloadedContent == null && m_DownloadedData == null)
            {
                m_CloudActionRequired = eCloudActionRequired.None;
                Log(LogType.Log, "Cloud sync complete.");
            }
        }

        private void CloudDocuments_OnSynchronisationError(FuzzNetError lError)
        {
            m_CloudSyncRunning = false;

            if (lError is IncompatibleClientError)
            {
                Log(LogType.Warning, "Cloud sync refused, the client needs an update: {0}", lError.message);
                m_CloudActionRequired = eCloudActionRequired.REQUIRES_UPDATE;
                Cloud_OnClientUpgradeRequired();
                return;
            }

            Log(LogType.Warning, "Cloud sync failed ({0}): {1}", lError.GetType().Name, lError.message);
            Cloud_OnSynchronisationError(lError);
        }

        private void CloudDocuments_OnConflictOccurred(CloudDocument lLocal, CloudDocument lRemote, Action<CloudDocument> lAcceptState)
        {
            Log(LogType.Log, "Cloud conflict between the local and the cloud data.");
            ConvertToRegisteredTypes(lLocal.Content);
            ConvertToRegisteredTypes(lRemote.Content);

            m_CloudActionRequired = eCloudActionRequired.FAILED_SYNC;
            Cloud_OnConflictOccurred(lLocal, lRemote, delegate(CloudDocument lChosen)
            {
                if (m_CloudActionRequired == eCloudActionRequired.FAILED_SYNC)
                {
                    m_CloudActionRequired = eCloudActionRequired.None;
                }
                lAcceptState(lChosen);
            });
        }

        /// <summary>
        /// Called once the player has been told that the client needs an update.
        /// </summary>
        protected void Cloud_OnRequireUpdateNotified()
        {
            if (m_CloudActionRequired == eCloudActionRequired.REQUIRES_UPDATE)
            {
                m_CloudActionRequired = eCloudActionRequired.None;
            }
        }

        ////////////////////////////////////////////////////////////////////////////////
        // DOWNLOADED DATA
        ////////////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Validates the downloaded document: registered keys, converted to their registered type,
        /// whose value differs from the local one. With any left, CloudActionRequired becomes
        /// USER_RESOLVING until ApplyDownloadedData; with none, None.
        /// </summary>
        public void ProcessDownloadedData()
        {
            if (m_DownloadedContent != null)
            {
                m_DownloadedData = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> lEntry in m_DownloadedContent)
                {
                    CloudPref lPref;
                    object lValue;
                    if (!m_CloudKeys.TryGetValue(lEntry.Key, out lPref))
                    {
                        Log(LogType.Warning, "Downloaded key \"{0}\" is not a registered cloud key; ignored.", lEntry.Key);
                    }
                    else if (!FFConvert.TryChangeType(lEntry.Value, lPref.m_DataType, out lValue) || lValue == null)
                    {
                        Log(LogType.Warning, "Downloaded value of \"{0}\" does not read as {1}; ignored.", lEntry.Key, lPref);
                    }
                    else if (!IsLocalValue(lEntry.Key, lValue))
                    {
                        m_DownloadedData[lEntry.Key] = lValue;
                    }
                }
                m_DownloadedContent = null;
            }

            if (m_DownloadedData != null && m_DownloadedData.Count > 0)
            {
                m_CloudActionRequired = eCloudActionRequired.USER_RESOLVING;
            }
            else
            {
                m_DownloadedData = null;
                ClearCloudDataPending();
                m_CloudActionRequired = eCloudActionRequired.None;
            }
        }

        /// <summary>
        /// Writes the downloaded values into the local data (and back into the cloud document where
        /// a setter has changed it since), saves, sets CloudActionRequired to UseCloudData and calls
        /// Cloud_OnDataDownloaded.
        /// </summary>
        public void ApplyDownloadedData()
        {
            if (m_DownloadedContent != null)
            {
                ProcessDownloadedData();
            }
            if (m_DownloadedData == null)
            {
                Log(LogType.Warning, "ApplyDownloadedData: there is no downloaded data to apply.");
                return;
            }

            CloudDocumentManager lCloudDocumentManager = GetCloudDocumentManager();
            foreach (KeyValuePair<string, object> lEntry in m_DownloadedData)
            {
                WriteLocalValue(lEntry.Key, lEntry.Value);

                object lCloudValue;
                if (lCloudDocumentManager != null &&
                    !(lCloudDocumentManager.TryGet(lEntry.Key, out lCloudValue) && AreEqual(lCloudValue, lEntry.Value)))
                {
                    lCloudDocumentManager.Set(lEntry.Key, lEntry.Value);
                    m_HasCloudChanges = true;
                }
            }
            Log(LogType.Log, "Applied {0} downloaded values.", m_DownloadedData.Count);
            m_DownloadedData = null;

            ClearCloudDataPending();
            m_PlayerPrefs.Save();
            m_HasUnsavedChanges = false;

            m_CloudActionRequired = eCloudActionRequired.UseCloudData;
            Cloud_OnDataDownloaded();
        }

        private void ClearCloudDataPending()
        {
            if (m_PlayerPrefs.HasKey(CLOUD_DATA_PENDING_KEY))
            {
                m_PlayerPrefs.DeleteKey(CLOUD_DATA_PENDING_KEY);
                m_HasUnsavedChanges = true;
            }
        }

        /// <summary>
        /// Converts, in place, the values of registered keys to their registered types; others are
        /// left as they are.
        /// </summary>
        private void ConvertToRegisteredTypes(Dictionary<string, object> lContent)
        {
            if (lContent == null)
            {
                return;
            }
            foreach (string lKey in new List<string>(lContent.Keys))
            {
                CloudPref lPref;
                object lValue;
                if (m_CloudKeys.TryGetValue(lKey, out lPref) && FFConvert.TryChangeType(lContent[lKey], lPref.m_DataType, out lValue))
                {
                    lContent[lKey] = lValue;
                }
            }
        }

        private bool IsLocalValue(string lKey, object lValue)
        {
            return m_PlayerPrefs.HasKey(lKey) && AreEqual(ReadLocalValue(lKey, lValue.GetType()), lValue);
        }

        /// <summary>
        /// True when lValue converts to lExpected's type and then equals it.
        /// </summary>
        private static bool AreEqual(object lValue, object lExpected)
        {
            object lConverted;
            return lExpected != null && FFConvert.TryChangeType(lValue, lExpected.GetType(), out lConverted) && lExpected.Equals(lConverted);
        }

        private object ReadLocalValue(string lKey, Type lType)
        {
            if (lType == typeof(bool))
            {
                return m_PlayerPrefs.GetBool(lKey);
            }
            if (lType == typeof(int))
            {
                return m_PlayerPrefs.GetInt(lKey);
            }
            if (lType == typeof(long))
            {
                return m_PlayerPrefs.GetLong(lKey);
            }
            if (lType == typeof(float))
            {
                return m_PlayerPrefs.GetFloat(lKey);
            }
            if (lType == typeof(double))
            {
                return m_PlayerPrefs.GetDouble(lKey);
            }
            if (lType == typeof(string))
            {
                return m_PlayerPrefs.GetString(lKey);
            }
            return null;
        }

        private void WriteLocalValue(string lKey, object lValue)
        {
            if (lValue is bool)
            {
                SetSetting(lKey, (bool)lValue);
            }
            else if (lValue is int)
            {
                SetSetting(lKey, (int)lValue);
            }
            else if (lValue is long)
            {
                SetSetting(lKey, (long)lValue);
            }
            else if (lValue is float)
            {
                SetSetting(lKey, (float)lValue);
            }
            else if (lValue is double)
            {
                SetSetting(lKey, (double)lValue);
            }
            else if (lValue is string)
            {
                SetSetting(lKey, (string)lValue);
            }
            else
            {
                Log(LogType.Error, "\"{0}\" has a {1} value, which the local data cannot hold; not applied.", lKey, lValue.GetType().Name);
            }
        }

        private void Log(LogType lLogType, string lFormat, params object[] lArgs)
        {
            ILogHandler lLogHandler = m_LogHandler != null ? m_LogHandler : Debug.logger;
            lLogHandler.LogFormat(lLogType, this, "[UserBase] " + lFormat, lArgs);
        }
    }
}
