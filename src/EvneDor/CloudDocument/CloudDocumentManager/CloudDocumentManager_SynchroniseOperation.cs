/*
 * Runs one synchronisation as a chain of steps, most of which continue from network or listener
 * callbacks. It loads or creates the local state, asks the server for the document's timestamp,
 * and downloads the remote document when the server's timestamp differs from the last sync time.
 * It then either adopts the remote document, uploads local changes, or asks the owner to resolve a
 * conflict. Before each later network step it checks that the session captured in Step 2 is
 * unchanged, and restarts the whole sync if not. Every path ends in the completion callback with
 * true, or false on a server error, except the upgrade and conflict paths while no listener
 * answers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EvneDor.CloudDocument.Core;

namespace EvneDor.CloudDocument.CloudDocumentManager
{
	public partial class CloudDocumentManager
	{
		/// <summary>
		/// All progress is kept in the fields of this instance, which the manager drops when the
		/// completion callback runs.
		/// </summary>
		private class SynchroniseOperation
		{
			/// <summary>
			/// Records the current step or wait, and is exposed through CurrentDebugStatus so a
			/// stalled sync can be located.
			/// </summary>
			public enum DebugStatus
			{
				Begin,
				Step1,
				Step2,
				Step2_WaitingForTimestamp,
				Step2_ActingOnTimestamp,
				Step3,
				Step3_WaitingForDocument,
				Step3_ActingOnDocument,
				Step3_WaitingForUnPause,
				Step4,
				Step5,
				Step6,
				Step6_WaitingForSet,
				Step6_ActingOnSet,
				Step7,
				WaitingForConflictResolution,
				WaitingForDataUpgrade,
				AbandonedDueToSessionChange,
				Complete,
				Error
			}

			/// <summary>
			/// The owning manager, whose local state, storage, FuzzNetter and events every step
			/// uses directly.
			/// </summary>
			private CloudDocumentManager CDM;
			/// <summary>
			/// Reported to OnSynchronisationComplete. It is set true when remote content is
			/// downloaded or chosen, and false when the local side wins a conflict.
			/// </summary>
			private bool m_WillResultInChanges;
			
			private Action<bool> m_OperationCompleteCallback;
			/// <summary>
			/// Set when the server's timestamp is older than the last sync. It forces Steps 4 and 5
			/// into conflict resolution whatever the save times are.
			/// </summary>
			private bool serverIsOlderConflict;

			private bool shouldPauseAfterDownload;
			
			public DebugStatus CurrentDebugStatus { get; private set; }

			/// <summary>
			/// Session id captured when the timestamp request is sent, or null without a session.
			/// It is compared in SessionHasChanged.
			/// </summary>
			private string associatedSessionId;

			public SynchroniseOperation(CloudDocumentManager parent, bool shouldPauseAfterDownload, Action<bool> operationCompleteCallback)
			{
				CDM = parent;
				m_OperationCompleteCallback = operationCompleteCallback;
				this.shouldPauseAfterDownload = shouldPauseAfterDownload;
			}

			public void Begin()
			{
				CurrentDebugStatus = DebugStatus.Begin;
				Synchronise_Step1();
			}

			private void Synchronise_Step1()
			{
				CurrentDebugStatus = DebugStatus.Step1;
				// The document is only loaded, merged and version-checked on the first sync. Later
				// syncs persist the current in-memory state instead.
				if (CDM.m_LocalDocument == null)
				{
					// NB: load locally persisted document. If no document available, create one.
					CDM.m_LocalDocument = CDM.m_Storage.LoadLocalDocumentState(CDM.m_Name);
					if (CDM.m_LocalDocument == null)
					{
						// lastSyncTime -1 combined with a current lastSaveTime marks a new
						// document as having unsent changes, so its first sync uploads unless the
						// server already holds a document.
						CDM.m_LocalDocument = new LocalDocumentState()
						                      {
						                      	name = CDM.m_Name,
												lastSaveTime = FuzzNetTime.ConvertToEpoch(FuzzNetTime.UtcNow, true),
						                      	lastSyncTime = -1,
						                      	content = new Dictionary<string, object>(),
						                      	changedKeys = new List<string>(),
						                      	dataStructureVersion = CDM.m_DataStructureVersion
						                      };
					}

					if (CDM.m_PreSyncPool != null)
					{
						foreach (var key in CDM.m_PreSyncPool.Keys)
						{
							// Values written before the sync replace any loaded value with the
							// same key.
							CDM.m_LocalDocument.content[key] = CDM.m_PreSyncPool[key];
						}
						CDM.m_PreSyncPool = null;
					}
					
					// Stored content from another data version must be converted by the listener
					// before any network step. The upgraded dictionary replaces the content and
					// takes the current version.
					if (CDM.m_LocalDocument.dataStructureVersion != CDM.m_DataStructureVersion)
					{
						if (CDM.OnDataRequiresUpgrade != null)
						{
							bool hasRan = false;
							CurrentDebugStatus = DebugStatus.WaitingForDataUpgrade;
							CDM.OnDataRequiresUpgrade(CDM.m_LocalDocument.dataStructureVersion,
							                          CDM.m_LocalDocument.content,
							                          delegate(Dictionary<string, object> newContent)
							                          {
						                          		// Only the first upgrade answer continues the sync,
						                          		// so the chain cannot run twice.
						                          		if (hasRan)
						                          		{
						                          			return;
						                          		}
						                          		hasRan = true;
						                          		CDM.m_LocalDocument.content = newContent;
						                          		CDM.m_LocalDocument.dataStructureVersion = CDM.m_DataStructureVersion;
						                          		CDM.m_LocalDocument.lastSaveTime = FuzzNetTime.ConvertToEpoch(FuzzNetTime.UtcNow, true);
						                                Synchronise_Step2();
							                          });
							return;
							// NB: early out, Synchronise Step 2 will occur on callback
						}
						else
						{
							// Without an upgrade listener the operation stops here, and neither
							// completion nor error is reported.
							Debug.LogError("[CloudDocumentManager] Unacceptable: No listener for OnDataRequiresUpgrade event.");
							return;
						}
					}
				}
				else
				{
					CDM.m_Storage.SaveLocalDocumentState(CDM.m_LocalDocument);
				}
				
				Synchronise_Step2();
			}

			private void Synchronise_Step2()
			{
				CurrentDebugStatus = DebugStatus.Step2;
				var timestampRequest = new GetTimestamp()
				              {
				              	Name = CDM.m_Name,
				              	DataStructureVersion = CDM.m_DataStructureVersion
				              };
				
				// The session id is captured before the first request, so every later step can
				// detect a logout or re-login and restart.
				if (CDM.m_FuzzNetter.Session != null)
				{
					associatedSessionId = CDM.m_FuzzNetter.Session.SessionId;
				}
				else
				{
					associatedSessionId = null;
				}

				CurrentDebugStatus = DebugStatus.Step2_WaitingForTimestamp;
				CDM.m_FuzzNetter.Send(timestampRequest,
				                      new BasicFuzzNetter.Options()
				                      {
				                      	networkErrorAsFuzzNetError = true
				                      });

				timestampRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest request)
				                                         {
				                                         	CurrentDebugStatus = DebugStatus.Step2_ActingOnTimestamp;
				                                         	bool hasSuccessfulResponse = true;
				                                         	TimestampResponse timestampResponse = null;
				                                         	if (request.fuzznetError != null)
				                                         	{
				                                         		// A missing remote document is not an error. It
				                                         		// leads to the no-remote branch, which checks local
				                                         		// changes and uploads them if there are any.
				                                         		if (request.fuzznetError is NoSuchDocumentError)
				                                         		{
				                                         			// NB: This is fine, we'll just send set (or poll later)
				                                         			hasSuccessfulResponse = false;
				                                         		}
				                                         		else
				                                         		{
				                                         			FireSynchronisationError(request.fuzznetError);
				                                         			return;
				                                         		}
				                                         	}
				                                         	else
				                                         	{
				                                         		timestampResponse =
				                                         			request.fuzznetResponse as TimestampResponse;
				                                                // Example: lastSyncTime 200 and server timestamp
				                                                // 150. The flag is set and the remote document is
				                                                // downloaded for conflict resolution.
				                                                if (timestampResponse.Timestamp < CDM.m_LocalDocument.lastSyncTime)
				                                         		{
				                                         			// NB: This is definitely not meant to happen...
				                                         			Debug.LogError("[CloudDocumentManager] Server Sync Timestamp is older. Forcing a conflict.");
				                                         			serverIsOlderConflict = true;
				                                         			Synchronise_Step3();
				                                         			return;
				                                         		}
				                                         	}

				                                         	// NB: this means there's a conflict, and the remote copy is newer for definite.
				                                         	if (hasSuccessfulResponse &&
				                                         	    timestampResponse.Timestamp > CDM.m_LocalDocument.lastSyncTime)
				                                         	{
				                                                // Example: lastSyncTime 100 and server timestamp
				                                                // 150. The remote copy changed since the last sync,
				                                                // so it is downloaded. On a first sync (-1), any
				                                                // existing remote document takes this path.
				                                                Synchronise_Step3();
				                                         	}
				                                         	else
				                                         	{
				                                                // No download was needed, so the local document goes
				                                                // on as the "incoming" one. It is stamped with the
				                                                // server timestamp, or with lastSyncTime when the
				                                                // server has no document.
				                                                if (timestampResponse != null)
				                                                {
				                                                	Synchronise_Step4(CDM.ConstructLocalCloudDocument(timestampResponse.Timestamp));
				                                                }
				                                         		else
				                                                {
				                                         			Synchronise_Step4(CDM.ConstructLocalCloudDocument());
				                                         		}
				                                         	}
														};
			}

			private void Synchronise_Step3()
			{
				CurrentDebugStatus = DebugStatus.Step3;
				// Clearing the operation first lets Synchronise start a fresh one instead of
				// queuing. The restart reuses the pause flag.
				if (SessionHasChanged())
				{
					CDM.ClearCurrentSyncOperation();
					CDM.Synchronise(shouldPauseAfterDownload);
					return;
				}
				
				// NB: indicates a conflict: remote copy is newer, because nothing else
				// matters.
				var documentRequest = new GetDocument()
				              {
				              	Name = CDM.m_Name,
				              	DataStructureVersion = CDM.m_DataStructureVersion
				              };

				CDM.m_FuzzNetter.Send(documentRequest, new BasicFuzzNetter.Options()
					                               {
					                               	networkErrorAsFuzzNetError = true
					                               });
				CurrentDebugStatus = DebugStatus.Step3_WaitingForDocument;
				documentRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest request)
				                                         {
				                                         	CurrentDebugStatus = DebugStatus.Step3_ActingOnDocument;
				                                         	if (request.fuzznetError != null)
				                                         	{
				                                         		FireSynchronisationError(request.fuzznetError);
				                                         		return;
				                                         	}

				                                         	// Any successful download counts as a change, even
				                                         	// if the remote document is later rejected in a
				                                         	// conflict, where the flag is reset.
				                                         	m_WillResultInChanges = true;
				                                         	if (shouldPauseAfterDownload)
				                                         	{
				                                         		bool alreadyCalled = false;
				                                         		CurrentDebugStatus = DebugStatus.Step3_WaitingForUnPause;
					                                         	// The owner resumes the sync by calling the action
					                                         	// it is given. Further calls are logged and ignored.
					                                         	CDM.OnSynchronisationPaused(delegate
					                                         	                            {
						                                                            		if (alreadyCalled)
						                                                            		{
						                                                            			Debug.LogWarning("[CloudDocumentManager] Calling Resume multiple times following OnSynchronisationPaused event. Ignoring all but first call.");
						                                                            			return;
						                                                            		}
						                                                            		alreadyCalled = true;
					                                         		                        Synchronise_Step4((request.fuzznetResponse as GetDocumentResponse).Document);
					                                         	                            });
				                                         	}
				                                         	else
				                                         	{
				                                                Synchronise_Step4((request.fuzznetResponse as GetDocumentResponse).Document);
				                                         	}
				                                         };
			}

			private void Synchronise_Step4(CloudDocument.Core.CloudDocument incomingDocument)
			{
				CurrentDebugStatus = DebugStatus.Step4;
				// Example: lastSaveTime 120 and lastSyncTime 100. There are local edits, so Step 5
				// decides between conflict and upload. Without edits the incoming document is
				// simply adopted.
				if ((CDM.m_LocalDocument.lastSaveTime > CDM.m_LocalDocument.lastSyncTime) || serverIsOlderConflict)
				{
					Synchronise_Step5(incomingDocument);
				}
				else
				{
					Synchronise_Step7(incomingDocument); // NB: WILL NOT be a file time
				}
			}

			private void Synchronise_Step5(CloudDocument.Core.CloudDocument incomingDocument)
			{
				CurrentDebugStatus = DebugStatus.Step5;
				if (SessionHasChanged())
				{
					CDM.ClearCurrentSyncOperation();
					CDM.Synchronise(shouldPauseAfterDownload);
					return;
				}

				// Local edits combined with a remote timestamp newer than the last sync mean both
				// sides changed. Otherwise the remote copy is the one last synced and the local
				// edits can be uploaded.
				if ((incomingDocument.Timestamp > CDM.m_LocalDocument.lastSyncTime) || serverIsOlderConflict)
				{
					Synchronise_StepResolveConflict(incomingDocument);
				}
				else
				{
					// The incoming timestamp is passed as the upload's safety timestamp. In the
					// no-download path it is the server's timestamp, or -1 when there is no remote
					// document and no earlier sync.
					Synchronise_Step6(incomingDocument.Timestamp);
				}
			}

			private void Synchronise_StepResolveConflict(CloudDocument.Core.CloudDocument incomingDocument)
			{
				CurrentDebugStatus = DebugStatus.WaitingForConflictResolution;
				// Also entered from Step 6 when the server rejects an upload with a conflict,
				// carrying the server's document.
				CDM.FireConflictEvent(incomingDocument, delegate(CloudDocument.Core.CloudDocument chosenDocument)
				{
					// Only choosing the incoming document adopts remote content. Any other answer
					// uploads the current local content, not the content of the chosen document.
					if (chosenDocument == incomingDocument)
					{
						m_WillResultInChanges = true;
						Synchronise_Step7(incomingDocument); // NB: WILL NOT be a file time
					}
					else
					{
						m_WillResultInChanges = false;
						Synchronise_Step6(incomingDocument.Timestamp);
					}
				});
			}

			private void Synchronise_Step6(long safetyTimestamp)
			{
				CurrentDebugStatus = DebugStatus.Step6;
				if (SessionHasChanged())
				{
					CDM.ClearCurrentSyncOperation();
					CDM.Synchronise(shouldPauseAfterDownload);
					return;
				}

				var localDoc = CDM.ConstructLocalCloudDocument();
				FuzzNetFullSerialiserBridge.Serialise(typeof(CloudDocument.Core.CloudDocument), localDoc);

				Debug.Log("[CloudDocumentManager] Triggering SetDocument " +
				          "because SaveTime (" +
				          CDM.m_LocalDocument.lastSaveTime +
				          ") is newer than SyncTime (" +
				          CDM.m_LocalDocument.lastSyncTime + ")");
				Debug.Log("[CloudDocumentManager] SetDocument has changes to the following keys: " + String.Join(", ", CDM.m_LocalDocument.changedKeys.ToArray()));
				// The timestamp sent with the upload is the remote timestamp this sync last saw.
				// The server answers with a DocumentConflictError carrying its own document when
				// it has moved on since then.
				FuzzNetRequest setRequest = new SetDocument()
				          {
				          	Name = CDM.m_Name,
				          	Timestamp = safetyTimestamp,
				          	DataStructureVersion = CDM.m_DataStructureVersion,
				          	Content = localDoc
				          };
				CDM.m_FuzzNetter.Send(setRequest,
				                      new BasicFuzzNetter.Options()
				                      {
				                      	networkErrorAsFuzzNetError = true
				                      });

				CurrentDebugStatus = DebugStatus.Step6_WaitingForSet;
				setRequest.fuzznetRequestCompleteCallback = delegate(FuzzNetRequest request)
				                                         {
				                                         	CurrentDebugStatus = DebugStatus.Step6_ActingOnSet;
				                                         	if (request.fuzznetError != null)
				                                         	{
				                                         		// A rejected upload goes back to conflict resolution
				                                         		// with the server's current document instead of
				                                         		// failing.
				                                         		if (request.fuzznetError is DocumentConflictError)
				                                         		{
				                                         			var conflictError = request.fuzznetError as DocumentConflictError;
				                                         			Synchronise_StepResolveConflict(conflictError.Document);
				                                         			return;
				                                         		}

				                                         		FireSynchronisationError(request.fuzznetError);
				                                         		return;
				                                         	}

				                                         	var timestampRes = request.fuzznetResponse as TimestampResponse;

				                                         	// After an upload only the server's new timestamp is
				                                         	// adopted, and the local content is kept.
				                                         	Synchronise_Step7(null, timestampRes.Timestamp);
				                                         };
			}

			// NB: special case, timestamp will be a server time
			private void Synchronise_Step7(CloudDocument.Core.CloudDocument incomingDocument, long timestamp = -1)
			{
				CurrentDebugStatus = DebugStatus.Step7;
				// Both outcomes leave the local state matching the server, so no key is pending
				// any more.
				CDM.m_LocalDocument.changedKeys.Clear();
				if (incomingDocument == null)
				{
					CDM.m_LocalDocument.lastSyncTime = timestamp;
					// NB: No further changes
				}
				else
				{
					CDM.m_LocalDocument.lastSyncTime = incomingDocument.Timestamp;
					CDM.m_LocalDocument.content = incomingDocument.Content;
				}
				// The save time is brought down so it is no longer ahead of the sync time.
				// Example: save 1500 and sync 1200 give save 1200, so the next sync sees no local
				// edits until Set is called again.
				if (CDM.m_LocalDocument.lastSaveTime > CDM.m_LocalDocument.lastSyncTime)
				{
					CDM.m_LocalDocument.lastSaveTime = CDM.m_LocalDocument.lastSyncTime;
				}
				// The synced state is persisted before the listeners run, so it survives a restart
				// even if a listener throws.
				CDM.m_Storage.SaveLocalDocumentState(CDM.m_LocalDocument);

				FireSynchronisationComplete();
			}

			private bool SessionHasChanged()
			{
				string receivedSessionId = null;
				if (CDM.m_FuzzNetter.Session != null)
				{
					receivedSessionId = CDM.m_FuzzNetter.Session.SessionId;
				}
				
				// A session that appeared, disappeared or was replaced since Step 2 all count as a
				// change. String comparison handles the null cases.
				if (associatedSessionId != receivedSessionId)
				{
					CurrentDebugStatus = DebugStatus.AbandonedDueToSessionChange;
					Debug.LogWarning("[CloudDocumentManager] Session has changed during a synchronisation operation. Restarting operation.");
					return true;
				}
				return false;
			}

			private void FireSynchronisationComplete()
			{
				CurrentDebugStatus = DebugStatus.Complete;
				if (CDM.OnSynchronisationComplete != null)
				{
					CDM.OnSynchronisationComplete(m_WillResultInChanges);
				}
				else
				{
					Debug.LogError("[CloudDocumentManager] Unacceptable: No listener for OnSynchronisationComplete event. Document Manager HashCode:" + CDM.GetHashCode());
				}
				// Reports success to the manager, which clears this operation and starts any
				// queued restart before the caller's callback runs.
				m_OperationCompleteCallback(true);
			}

			private void FireSynchronisationError(FuzzNetError error)
			{
				CurrentDebugStatus = DebugStatus.Error;
				CDM.FireSynchronisationError(error);
				// The owner's error event fires first. The false result then still clears this
				// operation in the manager, so a later Synchronise can start a new one.
				m_OperationCompleteCallback(false);
			}
		}
	}
}
