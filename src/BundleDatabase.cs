using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Database that wraps up asset bundles.
/// </summary>
[System.Serializable]
public class BundleDatabase
{
	//The list of bundles to load.
	[HideInInspector] public List< Bundle > allBundles;		
		
	protected AssetBundleLoader _bundleLoader;
	
	/// <summary>
	/// Only one pair of callbacks is held. A second LoadBundle before the first finishes replaces
	/// them, so the first load's result reaches the second caller's callbacks.
	/// </summary>
	private Action< GameObject > _onLoadComplete;
	private Action< string > _onLoadFailed;

	[System.Serializable]
	public class Bundle
	{
		public string assetPath;    //This is where the asset bundle loads from within the Resources folder.
		public string mainAssetName;    //This is the name of the file in the source folder (i.e. "Elephant", "Rhino", etc.)
		public bool enabled;

		public string type;
		public DateTime lastModified;
		public bool needsRebuild;
		public int version;
	
		public Bundle Clone()
		{
			Bundle newBundle = new Bundle();
			newBundle.assetPath 	= assetPath;
			newBundle.mainAssetName = mainAssetName;
			newBundle.enabled 		= enabled;
			newBundle.type 			= type;
			newBundle.lastModified 	= lastModified;
			newBundle.needsRebuild 	= needsRebuild;
			newBundle.version		= version;

			return newBundle;
		}
	}
	
	/// <summary>
	/// Constructor
	/// </summary>
	public BundleDatabase()
	{
		allBundles = new List< Bundle >();
	}

	/// <summary>
	/// Gets the bundle data for the given asset path.
	/// </summary>
	/// <param name="list">List of bundles to search.</param>
	/// <param name="assetPath">Asset path.</param>	
	public Bundle GetBundleData( List< Bundle > list, string assetPath ) 
	{
		// Returns the first match, so a duplicate assetPath later in the list is never returned.
		// Returns null when nothing matches.
		for( int i = 0; i < list.Count; i++ )
		{
			if( list[ i ].assetPath.Equals( assetPath ) )
			{		
				return list[ i ];
			} 
		}
		return null;
	}

	public void LoadBundle( string serverPrefix, Bundle bundle, Action< GameObject > successCallback, Action< string > failureCallback )
	{
		// A null bundle does nothing, and neither callback is called.
		if( bundle != null )
		{
			_onLoadComplete = successCallback;
			_onLoadFailed = failureCallback;
			
			// Ensures exactly one slash between prefix and path. For example, "files" and "Rhino"
			// become "files/Rhino", and "files/" stays as it is.
			if( ! serverPrefix.EndsWith( "/" ) ) serverPrefix += "/";
			
			_bundleLoader.LoadBundle<GameObject>( serverPrefix + bundle.assetPath, 
			                                     bundle.version,
			                                     bundle.mainAssetName,
			                                     bundle.assetPath,
			                                     _BundleLoadComplete,
			                                     _BundleLoadFailed );
		}
	}
	
	private void _BundleLoadComplete()
	{
		Util.Log( "Asset request load complete." );
		
		// The main object is read before UnloadBundle. Unload(false) keeps objects already loaded,
		// so go stays usable afterwards.
		GameObject go = _bundleLoader.mainObject as GameObject;
		
		_bundleLoader.UnloadBundle();
		
		//If we have a callback, and the extract worked then call it.
		if( go != null && _onLoadComplete != null )
		{
			_onLoadComplete( go );
		}
		else
		{
			Util.Log( "Error: no callback provided, or failed to extract bundle data." );
		}
	}
	
	private void _BundleLoadFailed( string error )
	{
		if( _onLoadFailed != null ) _onLoadFailed( error );
	}
}
