/*
 * Builds paths to pre-cached files grouped by client build type and loads them as text assets from
 * Resources. Overloads without a build type use the one reported by FuzzNetterManager, and one
 * lazily created instance is shared.
 */
using UnityEngine;
using EvneDor;

public class CacheManager
{
	public static CacheManager Instance {
		get {
			if (_Instance == null) {
				_Instance = new CacheManager ();
			}
			return _Instance;
		}
	}
	public string[] clientBuildTypes =  { "Default", "china" };
						
	static CacheManager _Instance;

	public TextAsset LoadCachedFile (string fileName)
	{
		// The cast throws if the asset at that path is not a TextAsset; a missing asset gives
		// null.
		TextAsset output = (TextAsset)Resources.Load(GetFileResourcePath (FuzzNetterManager.Instance.ClientBuildType, fileName));
		return output;
	}

	public TextAsset LoadCachedFile (string clientBuildType, string fileName)
	{
		TextAsset output = (TextAsset)Resources.Load(GetFileResourcePath (clientBuildType, fileName));
		return output;
	}

	public string GetFileResourcePath (string fileName)
	{
		return GetFileResourcePath (FuzzNetterManager.Instance.ClientBuildType, fileName);
	}

	public string GetFileResourcePath (string clientBuildType, string fileName)
	{
		return "PreCache/" + clientBuildType + "/" + fileName;
	}

	public string GetFileDataPath (string fileName)
	{
		return GetFileDataPath (FuzzNetterManager.Instance.ClientBuildType, fileName);
	}

	public string GetFileDataPath (string clientBuildType, string fileName)
	{
		// For build type Default and file x this is dataPath +
		// /PreCached/Resources/PreCache/Default/x, the disk location matching the resource path.
		string output = Application.dataPath + "/PreCached/Resources" + "/PreCache/" + clientBuildType + "/" + fileName;
		return output;
	}
}
