/*
 * Persists a LocalDocumentState as one serialised string in Unity PlayerPrefs, under a key made
 * from the document name. The protected virtual SetString, GetString and Save let a subclass
 * replace the backing store. An empty stored string loads as null, and the sync operation then
 * creates a new document.
 */
using UnityEngine;

namespace EvneDor.CloudDocument.CloudDocumentManager
{
	public partial class CloudDocumentManager
	{
		public class StorageAdaptor
		{
			protected virtual void SetString(string name, string value)
			{
				PlayerPrefs.SetString(name, value);
			}

			protected virtual string GetString(string name)
			{
				return PlayerPrefs.GetString(name, "");
			}

			protected virtual void Save()
			{
				PlayerPrefs.Save();
			}
			
			public void SaveLocalDocumentState(LocalDocumentState document)
			{
				SetString(GetLocalDocumentStorageKey(document.name),
				          FuzzNetFullSerialiserBridge.Serialise(document));
				Save();
			}
			
			public LocalDocumentState LoadLocalDocumentState(string name)
			{
				var result = GetString(GetLocalDocumentStorageKey(name));
				if (result == "")
				{
					return null;
				}

				return FuzzNetFullSerialiserBridge.Deserialise(typeof(LocalDocumentState), result) as LocalDocumentState;
			}
			
			protected string GetLocalDocumentStorageKey(string name)
			{
				return "CloudDocument_" + name;
			}
		}
	}
}
