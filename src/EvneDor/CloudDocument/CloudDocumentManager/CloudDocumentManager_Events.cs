/*
 * Declares the events through which the manager reports sync results and asks its owner for
 * decisions: resuming after a paused download, upgrading stored content to the current data
 * version, and choosing between local and remote documents in a conflict. When upgrade, conflict,
 * error or completion has no listener, the sync logs an error instead.
 */
using System;
using System.Collections.Generic;
using EvneDor.CloudDocument.Core;

namespace EvneDor.CloudDocument.CloudDocumentManager
{
	public partial class CloudDocumentManager
	{
		public delegate void SynchronisationPausedDelegate(Action resumeSynchronisation);
		public delegate void SynchronisationDataRequiresUpgradeDelegate(int savedVersion, Dictionary<string,object> content, Action<Dictionary<string,object>> storeUpgradedDocument);
		public delegate void SynchronisationConflictDelegate(CloudDocument.Core.CloudDocument local, CloudDocument.Core.CloudDocument remote, Action<CloudDocument.Core.CloudDocument> acceptState);
		public delegate void SynchronisationErrorDelegate(FuzzNetError error);
		public delegate void SynchronisationCompleteDelegate(bool hasChanges);
		
		
		public event SynchronisationCompleteDelegate OnSynchronisationComplete;
		public event SynchronisationErrorDelegate OnSynchronisationError;
		public event SynchronisationConflictDelegate OnConflictOccurred;
		public event SynchronisationDataRequiresUpgradeDelegate OnDataRequiresUpgrade;
		public event SynchronisationPausedDelegate OnSynchronisationPaused;
	}
}
