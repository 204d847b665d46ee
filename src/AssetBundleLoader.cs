using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Asset bundle manager handles using (and by default caching) web accessed assets so that we can dynamically update our apps when updates happen.
/// This also handles Resources as an alternative just for streamlining process when we don't need a server connection.
/// 
/// NOTE: Asset Bundles are highly version dependendent and must be repacked as long as the patch level number is changed.
/// NOTE: Examples include Unity patches 4.3x, 4.3f2, etc.
/// The patch number will often change when you install 3rd party plugins, even an upgrade as simple as ngui.
/// 
/// Asset Bundles are NOT a substitute for Resources loading.
/// </summary>
public class AssetBundleLoader : BaseObject
{
	/// <summary>
	/// Cleared at the start of every load and set only when a load succeeds.
	/// </summary>
	public UnityEngine.Object mainObject;

	private WWW _wwwRequest;

	private AssetBundle _assetBundle;
	
	private string _url;

	private string _assetName;

	private string _assetPath;
		
	private int _version;
	
	private Action _completeCallback;

	private Action<string> _failCallback;
	
	public bool excessiveDebugLogging;
		
	/// <summary>
	/// Download progress.
	/// </summary>
	/// <value>
	/// The progress as a number between 0 and 1 where 1 is 100%
	/// </value>
	public float progress
	{
		// Reads 0 before any request and after a successful download, because the request is set
		// to null at that point.
		get { return ( _wwwRequest != null ) ? _wwwRequest.progress : 0.0f; }
	}

	/// <summary>
	/// Set to true when download is complete.  Reset back to false when LoadBundle method is called.
	/// </summary>
	/// <value>
	/// Is the bundle done loading.
	/// </value>
	public bool isDone
	{
		get; private set;
	}

	/// <summary>
	/// Setting to true can be used to force a WWW request even if setting for 'Use Resources' exists, useful when bug testing download process.
	/// Example: While developing, static assets are in Resources/Assets/... yet you still 
	/// want to test the process of downloading.
	/// </summary>
	public bool forceExternalLoadAttempt = false;
	
	/// <summary>
	/// (Default false, you should not need to set this but its here if you need it)
	/// Set to true if you running unit tests and are loading from Resources.
	/// </summary>
	public bool forceLocalLoading = false;

	
	/// <summary>
	/// Creates a new instance.
	/// </summary>
	public static AssetBundleLoader CreateNew()
	{
		GameObject go = new GameObject( "AssetBundleLoader" );
		
		AssetBundleLoader assetLoader = go.AddComponent<AssetBundleLoader>();
		
		return assetLoader;
	}

	/// <summary>
	/// Loads bundle from the given URL.
	/// </summary>
	/// <param name="url">URL to download AssetBundle from.</param>
	/// <param name="version">Version used for caching; -1 forces a download.</param>
	/// <param name="assetName">Name of the asset to load from the bundle.</param>
	/// <param name="assetPath">Path of the asset when loading locally from Resources.</param>
	/// <param name="onComplete">
	/// Complete callback is a delegate method to call when the download is complete.
	/// </param>
	/// <param name="onFail">
	/// Fail callback is called when the download fails, passes an error string.
	/// </param>
	public void LoadBundle< T >( string url, int version, string assetName, string assetPath, Action onComplete, Action< string > onFail )
		where T : UnityEngine.Object
	{
		// Set back to true only on the download path. A load from Resources never sets it, so
		// callers should use the callback rather than poll this flag.
		isDone = false;

		_url = url;
		_version = version;
		_assetName = assetName;
		_assetPath = assetPath;
		_completeCallback = onComplete;
		_failCallback = onFail;

		if( excessiveDebugLogging ) Util.Log( "AssetBundleLoader calling internal download method." );

		// The coroutine runs up to its first yield before this call returns. On the Resources
		// path, the complete callback therefore fires before LoadBundle returns.
		StartCoroutine( _InternalBundleLoad<T>() );
	}

	/// <summary>
	/// If LoadFromBundle fails use this.
	/// 
	/// Note: you MUST use the Main asset name for this to work so examine your Source asset names in the AssetBundle process.
	/// </summary>
	/// <param name="assetName"></param>
	/// <param name="assetPath"></param>
	/// <returns></returns>
	public UnityEngine.Object LoadFromBundle< T >( string assetName, string assetPath ) where T : UnityEngine.Object
		
	{
		UnityEngine.Object loadedAsset = null;

		// In the editor with a path, this loads from the project by path. Otherwise it needs a
		// bundle kept from an earlier download; after UnloadBundle, _assetBundle is null.
		if( ( Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor )
			&& ! string.IsNullOrEmpty( assetPath ) )
		{
			loadedAsset = Resources.LoadAssetAtPath( assetPath, typeof( T ) );
			
			if( loadedAsset == null ) Debug.LogError( "Asset not found at path: " + assetPath );
		}
		else
		{
			if( !string.IsNullOrEmpty( assetName ) )
			{
				Debug.Log( "Loading asset from bundle: " + assetName + " Type: " + typeof( T ) ); 
				loadedAsset = _assetBundle.Load( assetName, typeof( T ) );
			}
		}

		return loadedAsset;
	}

	/// <summary>
	/// Loads all from bundle.
	/// </summary>
	/// <returns>
	/// All components in the bundle.
	/// </returns>
	public UnityEngine.Object[] LoadAllFromBundle()
	{
		UnityEngine.Object[] objList = null;

		if( _assetBundle != null )
		{
			objList = _assetBundle.LoadAll();
		}

		return objList;
	}

	/// <summary>
	/// Loads all from bundle.
	/// </summary>
	/// <returns>
	/// All components in the bundle of a given type.
	/// </returns>
	public UnityEngine.Object[] LoadAllFromBundle< T >() where T : UnityEngine.Object
	{
		UnityEngine.Object[] objList = null;

		if( _assetBundle != null )
		{
			objList = _assetBundle.LoadAll( typeof( T ) );
		}

		return objList;
	}

	public void UnloadBundle()
	{
		if( _assetBundle != null )
		{
			// Passing false keeps the objects already loaded from the bundle and frees only the
			// bundle data.
			_assetBundle.Unload( false );
			_assetBundle = null;
		}
	}

	public void PrintAllAssets()
	{
		if( _assetBundle != null )
		{
			string str = "Assets in bundle:";
			UnityEngine.Object[] objs = _assetBundle.LoadAll();
			
			for( int i = 0; i < objs.Length; i++ )
			{
				UnityEngine.Object obj = objs[ i ];
				
				str += "\n\tAsset: " + obj.name + "(Type: " + obj.GetType() + ")";
			}
			Util.Log( str );
		}
	}

	/// <summary>
	/// Attempts to load the bundle either from Resources or from the stored URL.
	/// </summary>
	private System.Collections.IEnumerator _InternalBundleLoad< T >() where T : UnityEngine.Object
	{
		mainObject = null;

		if( excessiveDebugLogging ) Util.Log( "LoadBundle called for bundle: " + _url );
		
		// Takes the local path when local loading is forced or running in the editor, and a path
		// is given. forceExternalLoadAttempt overrides both conditions.
		if( ( forceLocalLoading ||
		     (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor ) ) 
		   && ! string.IsNullOrEmpty( _assetPath ) && ! forceExternalLoadAttempt )
		{
			if( excessiveDebugLogging ) Util.Log( "Loading local asset instead: " + _assetPath );
			
			mainObject = Resources.Load( _assetPath, typeof( T ) );
			
			// A missing local asset is only logged. Neither the complete nor the fail callback is
			// called.
			if( mainObject == null ) Debug.Log( "Asset not found at path: " + _assetPath );
			else if( _completeCallback != null ) _completeCallback();
		}
		else
		{
			if( excessiveDebugLogging ) Util.Log( "Initiating download via WWW" );

			UnloadBundle();

			// A version of -1 or disabled caching bypasses the cache, so the bundle is downloaded
			// on every call.
			if( ! Caching.enabled || _version == -1 )
			{
				if( excessiveDebugLogging ) Util.Log( "Caching disabled or server download forced via version number, making download request." );
				_wwwRequest = new WWW( _url );
			}
			else
			{
				// The cache must be ready before LoadFromCacheOrDownload, so this waits one frame
				// at a time.
				while( ! Caching.ready )
				{
					yield return null;
				}

				if( excessiveDebugLogging ) Util.Log( "Caching enabled, loading from cache or download based on version." );
				_wwwRequest = WWW.LoadFromCacheOrDownload( _url, _version ); 
			}
	      	
			yield return _wwwRequest;
	      	
			if( _wwwRequest.error != null )
			{
				Debug.Log( _wwwRequest.error );
				
				// The fail callback runs before Dispose, so the error string is read while the
				// request is still live.
				if( _failCallback != null ) _failCallback( _wwwRequest.error );
				_wwwRequest.Dispose();
				_wwwRequest = null;
			}
	      	else
	      	{
				// The bundle is taken before Dispose, because it cannot be read from the request
				// afterwards.
				_assetBundle = _wwwRequest.assetBundle;
				
				_wwwRequest.Dispose();
				_wwwRequest = null;
				
				if( excessiveDebugLogging )
				{
					Util.Log( "Download complete." );
				}
				// A null or empty name falls back to the bundle's main asset.
				if( _assetName == "" || _assetName == null )
				{
					mainObject = _assetBundle.mainAsset;
				}
				else
				{
					mainObject = _assetBundle.Load( _assetName, typeof( T ) );
				}
				
				// Set before the callback so that the callback already sees isDone as true.
				isDone = true;
				if( _completeCallback != null )
				{
					_completeCallback();
				}
	      	}
		}
	}

}
