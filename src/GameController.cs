/*
 * Handles the app's data loading and its switches between modes. It applies cached store and
 * generic data documents at once, then requests fresh copies, and both routes share the same
 * handlers. Main-game and AR content is instantiated under the MainGame-tagged object, and the
 * unload methods save goal and spider data before destroying those children. The active spider
 * bundle is the static SpiderInfoDatabase.activeDataBundle, set on load and cleared on unload.
 */
using EvneDor;
using BrivaRo;
using EvneDor.Store.Core;
using BrivaRo.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using CloudSyncScreens;
using TrackingMonitor;
using EvneDor.StaticDataAPI.StaticDataCache;
using UnityEngine;

public class GameController : SingletonMonoBehaviour<GameController> 
{
	/// <summary>
	/// The bundle of the spider shown, which the Flash menus choose as SpiderInfoDatabase's active bundle.
	/// </summary>
	public SpiderDataBundle m_Bundle { get { return SpiderInfoDatabase.activeDataBundle; } set { SpiderInfoDatabase.activeDataBundle = value; } }
	public AudioSource m_AmbientMusic;

	GameObject m_SpiderUnlockCommon;
	GameObject m_Habitat;

	IPlayerPrefsAdaptor m_PlayerPrefsAdaptor;

	AuthenticatedFuzzNetter m_FuzzNetter;

	/// <summary>
	/// Returns m_FuzzNetter when it is set, otherwise the manager's entry for a null key, otherwise
	/// null. The result is not cached.
	/// </summary>
	public AuthenticatedFuzzNetter FuzzNetter
	{
		get 
		{
			if( m_FuzzNetter == null )
			{
				if( FuzzNetterManager.Instance != null )
				{
					return FuzzNetterManager.Instance[null];
				}
				else
				{
					return null;
				}
			}
			else
			{
				return m_FuzzNetter;
			}
		}
	}

	public void StartGame(){


		// The synchronous cached document is applied first so data is usable at once. The one-time
		// asynchronous fetch then feeds the same handler again.
		this.OnGenericDataCacheManagerReady((Dictionary<string, object>)GenericDataCacheManager.Instance.GetDocumentSync());

		if(!m_GenericDataLoaded)
		{
			// The flag is set before the request, so repeated StartGame calls apply the cache
			// again but request only once.
			m_GenericDataLoaded = true;
			GenericDataCacheManager.Instance.GetDocument(OnGenericDataCacheManagerReady);
		}

		// The store document follows the same path: cached copy first, then a single asynchronous
		// refresh.
		this.OnStoreDataCacheManagerReady(StoreDataCacheManager.ConvertToStoreFrontsResponse((Dictionary<string, object>)StoreDataCacheManager.Instance.GetDocumentSync()));

		if(!m_StoreDataLoaded)
		{
			m_StoreDataLoaded = true;
			StoreDataCacheManager.Instance.GetDocument(OnStoreDataCacheManagerReady);
		}

		SpiderDataController.Instance.UpdateUnlockPrices();
	}


	bool m_StoreDataLoaded = false;
	bool m_GenericDataLoaded = false;
	/// <summary>
	/// On an error it logs and returns, which keeps whatever store data was applied before.
	/// </summary>
	public void OnStoreDataCacheManagerReady(FuzzNetError lFuzzNetError, Dictionary<string, object> lStaticDataDocument, bool lChangesOccurred)
	{
		if( lFuzzNetError != null )
		{
			UnityEngine.Debug.LogError("[CardStoreAttributeDrawer] Error getting Store Data document: " + lFuzzNetError.message);
			return;
		}

		GetStoreFrontsResponse storeFrontsResponse = StoreDataCacheManager.ConvertToStoreFrontsResponse(lStaticDataDocument);

		this.OnStoreDataCacheManagerReady(storeFrontsResponse);
	}
	
	public void OnStoreDataCacheManagerReady(GetStoreFrontsResponse response)
	{
		// A null response or null StoreFronts is ignored. If building the collection throws, the
		// exception is logged and the previous collection stays.
		if ( response != null && response.StoreFronts != null )
		{
			try
			{
				StoreFrontCollection storeFrontCollection = new StoreFrontCollection(response.StoreFronts, true);
				SpidersStoreManager.Instance.SetStoreFrontCollection( storeFrontCollection, true );
			}
			catch( Exception ex )
			{
				UnityEngine.Debug.LogError( "Ignoring store data as there was an issue with it: " + ex.Message );
				UnityEngine.Debug.LogException( ex );
			}
		}
	}

	public void OnGenericDataCacheManagerReady(FuzzNetError lFuzzNetError, Dictionary<string, object> lStaticDataDocument, bool lChangesOccurred)
	{
		if( lFuzzNetError != null )
		{
			UnityEngine.Debug.LogError("[CardStoreAttributeDrawer] Error getting Store Data document: " + lFuzzNetError.message);
			return;
		}

		this.OnGenericDataCacheManagerReady(lStaticDataDocument);
	}
	
	public void OnGenericDataCacheManagerReady(Dictionary<string, object> response)
	{
		// A null document is ignored. Errors from SetUpVariables are logged and swallowed.
		if ( response != null)
		{
			try
			{
				GenericDataController.Instance.SetUpVariables(response);
			}
			catch( Exception ex )
			{
				UnityEngine.Debug.LogError( "Ignoring generic data as there was an issue with it: " + ex.Message );
				UnityEngine.Debug.LogException( ex );
			}
		}
	}

	public void LoadMenu()
	{
		SpiderDataController.Instance.UpdateUnlockPrices();
	}

	public void UnloadMenu()
	{
		GoalDataController.SaveGoalData();
		SpiderDataController.Instance.SaveAllSpiderData();
	}
	
	public void LoadMainGame()
	{
		// The bundle path comes from the spider's species, and the Debug bundle is used when that
		// resource is missing.
		m_Bundle = Resources.Load<SpiderDataBundle>("Spiders/" + SpiderDataController.Instance.m_SpiderInfo.species + "/SpiderDataBundle");
		if(m_Bundle == null)
		{
			m_Bundle = Resources.Load<SpiderDataBundle>("Spiders/Debug/SpiderDataBundle");
		}

		//Add in unlock prefab
		m_SpiderUnlockCommon = (GameObject)Instantiate(Resources.Load<GameObject>("Spiders/SpiderUnlockCommon"));
		// Parenting under MainGame lets the unload sweep remove it.
		m_SpiderUnlockCommon.transform.parent = GameObject.FindWithTag("MainGame").transform;

		//Add in all the habitat if needed
		m_Habitat = (GameObject)Instantiate(Resources.Load<GameObject>("Habitats/" + m_Bundle.m_NewHabitat));
		m_Habitat.transform.parent = GameObject.FindWithTag("MainGame").transform;
	}

	public void UnloadMainGame()
	{
		GoalDataController.SaveGoalData();
		SpiderDataController.Instance.SaveAllSpiderData();

		if(DeliverySpider.instance.m_SpiderEatingAudio != null) {
			DeliverySpider.instance.m_SpiderEatingAudio.Stop();
		}

		Transform mainGame = GameObject.FindWithTag("MainGame").transform;
		// Children tagged DoNotDestroy survive. Destroy takes effect at the end of the frame.
		foreach(Transform child in mainGame)
		{
			if(child.tag != "DoNotDestroy")
			{
				Destroy(child.gameObject);
			}
		}

		// Clears the shared static bundle for every reader.
		m_Bundle = null;
	}

	public void LoadAR()
	{
		m_Bundle = Resources.Load<SpiderDataBundle>("Spiders/" + SpiderDataController.Instance.m_SpiderInfo.species + "/SpiderDataBundle");
		if(m_Bundle == null)
		{
			m_Bundle = Resources.Load<SpiderDataBundle>("Spiders/Debug/SpiderDataBundle");
		}

		GameObject gameObject = (GameObject)Instantiate(Resources.Load<GameObject>("ARScenePrefab"));
		gameObject.transform.parent = GameObject.FindWithTag("MainGame").transform;

		// ARTestController.instance is used 0.1 seconds later, so it must exist by then.
		StartCoroutine(EnterScanningOnEnter());
	}

	IEnumerator EnterScanningOnEnter()
	{
		yield return new UnityEngine.WaitForSeconds(0.1f);
		ARTestController.instance.EnterScanningMode();
	}

	public void UnloadAR()
	{
		GoalDataController.SaveGoalData();
		SpiderDataController.Instance.SaveAllSpiderData();

		Transform mainGame = GameObject.FindWithTag("MainGame").transform;
		foreach(Transform child in mainGame)
		{
			if(child.tag != "DoNotDestroy")
			{
				Destroy(child.gameObject);
			}
		}

		m_Bundle = null;
	}
	
	public void StartCloudSync(ISyncJob lSyncJob)
	{
		UnityEngine.Debug.Log("[GameController] StartCloudSync");
		// The sync screen is initialised with the job before it is shown.
		CloudSynchronisingScreen.Instance.InitialiseWithState(lSyncJob);
		CloudSynchronisingScreen.Instance.ActivateLoadingScreen();
	}
}
