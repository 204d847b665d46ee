/*
 * Keeps a named key/value document that the game reads and writes locally and synchronises with a
 * server through the FuzzNetter. Until the first sync loads or creates the local state, reads fail
 * and writes are held in a pool that the sync operation merges in. Each write marks its key as
 * changed and moves the save time forward, and the sync operation compares that time with the last
 * sync time to decide whether to upload. Only one SynchroniseOperation runs at a time. Calls made
 * while one is running are combined into a single restart, which is launched from the completion
 * handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvneDor.CloudDocument.Core;

namespace EvneDor.CloudDocument.CloudDocumentManager
{
	public partial class CloudDocumentManager
	{
		////////////////////////////////////////////////////////////////////////////////
		// SETTINGS
		////////////////////////////////////////////////////////////////////////////////

		private const bool USE_PARTIAL_SET = false;

		////////////////////////////////////////////////////////////////////////////////
		// STATE DATA
		////////////////////////////////////////////////////////////////////////////////

		private string m_Name;

		/// <summary>
		/// Version of the content layout that this code expects. The sync operation compares it
		/// with the version in the stored state and sends it with every server request.
		/// </summary>
		private int m_DataStructureVersion;
		
		/// <summary>
		/// Null until the first sync loads the stored state or creates a new one. While it is null,
		/// TryGet fails and Set writes to the pre-sync pool.
		/// </summary>
		private LocalDocumentState m_LocalDocument;

		/// <summary>
		/// Writes made before any sync, created lazily by Set. Step 1 of the sync copies them over
		/// the loaded content and then sets this back to null.
		/// </summary>
		private Dictionary<string,object> m_PreSyncPool;

		private StorageAdaptor m_Storage;

		private AuthenticatedFuzzNetter m_FuzzNetter;
		
		/// <summary>
		/// Non-null while a sync runs. Synchronise checks it to decide between starting a new
		/// operation and queuing a restart.
		/// </summary>
		private SynchroniseOperation m_CurrentOperation;

		/// <summary>
		/// Queued-restart state, filled by Synchronise calls made during a running operation and
		/// consumed and reset in _CurrentSyncOperationComplete.
		/// </summary>
		private bool m_ImmediatelyRestartSyncWhenComplete = false;
		private bool m_ImmediateRestartShouldPauseAfterDownload = false;
		private Action<bool> m_ImmediateRestartCallbacks;

		////////////////////////////////////////////////////////////////////////////////
		// INITIALISATION
		////////////////////////////////////////////////////////////////////////////////

		public CloudDocumentManager(string name,
									int dataStructureVersion,
		                            AuthenticatedFuzzNetter fuzzNetter,
		                            StorageAdaptor engine = null)
		{
			m_Name = name;

			m_DataStructureVersion = dataStructureVersion;

			m_LocalDocument = null;

			m_FuzzNetter = fuzzNetter;

			m_Storage = engine;
			// With no adaptor supplied, the base StorageAdaptor stores state in PlayerPrefs.
			if (m_Storage == null)
			{
				m_Storage = new StorageAdaptor();
			}
		}

		////////////////////////////////////////////////////////////////////////////////
		// PUBLIC USAGE
		////////////////////////////////////////////////////////////////////////////////

		public string[] ListAllCloudKeys()
		{
			// Reads m_LocalDocument directly, so it needs a completed sync first. The keys are
			// copied into a new array, so later Set calls do not change it.
			var result = new string[m_LocalDocument.content.Keys.Count];
			m_LocalDocument.content.Keys.CopyTo(result, 0);
			return result;
		}
		
		public bool TryGet<T>(string key, out T output)
		{
			if (m_LocalDocument == null)
			{
				Debug.LogError("[CloudDocumentManager] Local document not ready (TryGet<T>). Please Sync first!");
				output = default(T);
				return false;
			}
			
			if (m_LocalDocument.content.ContainsKey(key))
			{
				var rawValue = m_LocalDocument.content[key];
				// The type check is exact. A stored boxed int read with T = long fails, and a
				// stored null also returns false.
				if (rawValue is T)
				{
					output = (T)rawValue;
					return true;
				}
			}

			output = default(T);
			return false;
		}
		
		public void Set<T>(string key, T value)
		{
			if (m_LocalDocument == null)
			{
				// Before the first sync there is no document to mark, so the value only goes into
				// the pool. A repeated key keeps the last value.
				if (m_PreSyncPool == null)
				{
					m_PreSyncPool = new Dictionary<string, object>();
				}
				m_PreSyncPool[key] = value;
				return;
			}

			m_LocalDocument.content[key] = value;
			// Each key is listed once. The list is only logged before an upload and is cleared
			// once a sync finishes.
			if (!m_LocalDocument.changedKeys.Contains(key))
			{
				m_LocalDocument.changedKeys.Add(key);
			}

			// Moving the save time past lastSyncTime is what makes the next sync's Step 4 treat
			// the document as having unsent changes.
			m_LocalDocument.lastSaveTime = FuzzNetTime.ConvertToEpoch(FuzzNetTime.UtcNow, true);
		}

		public void Synchronise(bool shouldPauseAfterDownload = false,
		                        Action<bool> completeCallback = null)
		{
			if (m_CurrentOperation == null)
			{
				// The delegates are combined so that the internal handler runs before the caller's
				// callback. As a result, any queued restart has already started when the caller is
				// notified.
				m_CurrentOperation = new SynchroniseOperation(this,
				                                              shouldPauseAfterDownload,
				                                              _CurrentSyncOperationComplete+completeCallback);
				m_CurrentOperation.Begin();
			}
			else
			{
				// A running operation is not interrupted. The request is recorded so that one new
				// sync starts after it finishes.
				m_ImmediatelyRestartSyncWhenComplete = true;
				if (shouldPauseAfterDownload)
				{
					// The pause flag can only be turned on. For example, queued calls (true,
					// false) give a restart that pauses.
					m_ImmediateRestartShouldPauseAfterDownload = shouldPauseAfterDownload;
				}
				if (completeCallback != null)
				{
					m_ImmediateRestartCallbacks += completeCallback;
				}
			}
		}
		
		////////////////////////////////////////////////////////////////////////////////
		// INTERNAL HELPERS
		////////////////////////////////////////////////////////////////////////////////

		private void _CurrentSyncOperationComplete(bool success)
		{
			// Clearing first makes the Synchronise call below start a new operation instead of
			// queuing another restart.
			ClearCurrentSyncOperation();

			if (m_ImmediatelyRestartSyncWhenComplete)
			{
				// The flags are reset before Synchronise runs, since it can complete synchronously
				// and re-enter this method.
				var shouldPause = m_ImmediateRestartShouldPauseAfterDownload;
				var callbacks = m_ImmediateRestartCallbacks;
				m_ImmediatelyRestartSyncWhenComplete = false;
				m_ImmediateRestartShouldPauseAfterDownload = false;
				m_ImmediateRestartCallbacks = null;
				Synchronise(shouldPause,
				            callbacks);
			}
		}

		private void ClearCurrentSyncOperation()
		{
			m_CurrentOperation = null;
		}

		private void FireConflictEvent(CloudDocument.Core.CloudDocument incomingDocument, Action<CloudDocument.Core.CloudDocument> callback)
		{
			// The wrapper passes on only the listener's first answer, so the operation cannot
			// resume twice. With no listener, the operation is left waiting.
			if (OnConflictOccurred != null)
			{
				var localDoc = ConstructLocalCloudDocument();
				bool hasRan = false;
				OnConflictOccurred(localDoc, incomingDocument, delegate(CloudDocument.Core.CloudDocument chosenDocument)
				                                                {
				                                                	if (hasRan)
				                                                	{
				                                                		return;
				                                                	}
				                                                	hasRan = true;
				                                                	callback(chosenDocument);
				                                                });
			}
			else
			{
				Debug.LogError("[CloudDocumentManager] Unacceptable: No listener for OnConflictOccurred event on CloudDocumentManager:" + GetHashCode());
			}
		}

		private void FireSynchronisationError(FuzzNetError fuzzNetError)
		{
			if (OnSynchronisationError != null)
			{
				OnSynchronisationError(fuzzNetError);
			}
			else
			{
				Debug.LogError("[CloudDocumentManager] Unacceptable: No listener for OnSynchronisationError event.");
			}
		}

		private CloudDocument.Core.CloudDocument ConstructLocalCloudDocument()
		{
			// The local document is stamped with the time of its last sync, which is -1 before the
			// first successful sync.
			return ConstructLocalCloudDocument(m_LocalDocument.lastSyncTime);
		}

		private CloudDocument.Core.CloudDocument ConstructLocalCloudDocument(long timestamp)
		{
			// Content refers to the same dictionary as the local state, so changes to one are seen
			// by the other.
			return new CloudDocument.Core.CloudDocument()
			       {
			       	Name = m_Name,
			       	Timestamp = timestamp,
			       	Content = m_LocalDocument.content
			       };
		}
	}
}
