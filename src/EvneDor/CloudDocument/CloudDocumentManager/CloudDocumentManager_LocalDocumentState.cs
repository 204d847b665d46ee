/*
 * Holds the persisted state of one document: its content, the keys changed since the last sync,
 * the save and sync timestamps, and the data version.
 */
using System.Collections.Generic;

namespace EvneDor.CloudDocument.CloudDocumentManager
{
	public partial class CloudDocumentManager
	{
		public class LocalDocumentState
		{
			public List<string> changedKeys;
			public string name;
			public Dictionary<string, object> content;
			public long lastSyncTime;
			public long lastSaveTime;
			public int dataStructureVersion;
		}
	}
}
