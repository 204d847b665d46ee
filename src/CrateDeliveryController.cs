/*
 * Runs the crate delivery scene, from placing the spider and crate to releasing the spider.
 * CustomAwake caches the pickup emitter, food controller, floor collider and range marker.
 * CustomStart loads the crate while the first delivery is still pending, then calls
 * AfterStartInit. AfterStartInit scales the spider and crate from the bundle. If the first
 * delivery is done, it either resumes molting or places the spider. Otherwise CurtainsOpen starts
 * the drop, and the crate calls back _TriggerSpider at the reveal. _shadowFixOffset and
 * _hideShadowFrames are shared with CustomUpdate and the shadow setup, and taps are filtered so
 * that pickups block spider and floor touches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FuzzNet;
using FFMetrics;

public class CrateDeliveryController : TouchableObjectController {

	#region Editor Exposed Fields
	public DeliverySpider		sceneSpider;
	/// <summary>
	/// Set in CustomAwake and cleared in OnDestroy, so it holds only the most recently woken
	/// controller.
	/// </summary>
	public static 	CrateDeliveryController	instance;
	public CharacterShadowAlt   shadowCaster;
	public Transform            shadowPlane;
	#endregion
	/// <summary>
	/// Spider scale is the species size times this value in _BundleInit, so 1.0 gives the species
	/// size unchanged.
	/// </summary>
	private new const float		INIT_SPIDERSCALE = 1.0f;
	private const float			INIT_SHADOW_RADIUS = 12.0f;
	/// <summary>
	/// Assigned to shadowCaster.radius every time _BundleInit runs.
	/// </summary>
	private const float			MAX_SHADOW_RADIUS = 15.0f;
	private SpiderDataBundle	_spiderBundle;
	private DeliveryCrate1		_deliveryCrate;
	private DeliverySpider		_deliverySpider; // Used after spawn
	private CrateDeliveryCamera	_deliveryCamera;
	private Transform			_deliveryFloor;
	private CrateRibbon			_ribbon;

	public	static bool			AllowFreeRoam = true;
	/// <summary>
	/// Recomputed in AfterStartInit from _needsRenamePrompt; while false, the random off-screen
	/// start branch cannot be taken.
	/// </summary>
	private bool				_allowOffScreenStart = true;
	public bool					IsSpiderReleased { get { return _hasReleasedSpider; } }
	public bool					isMoulting { get { return SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting; } }
	private bool				_hasReleasedSpider;
	private bool				_goalSystemInformed;
	/// <summary>
	/// Added to the crate and shadow caster in CustomStart. It is subtracted from the crate in
	/// TriggerTheDrop and from the caster in _InitShadow, so every subtraction must have a matching
	/// earlier addition or the object ends up 100 units off.
	/// </summary>
	private Vector3				_shadowFixOffset = Vector3.up * 100.0f;
	/// <summary>
	/// _InitShadow sets this to 3. CustomUpdate counts it down and lifts shadowPlane to 0.01 when
	/// it reaches zero.
	/// </summary>
	private int					_hideShadowFrames;
	private bool 				_needsRenamePrompt;
	private PickupEmitter		_xpEmitter = null;
	private DeliveryFoodController _foodController;
	private GameObject			_createGroup;
	private DeliveryFloor		_floorCollider;
	private RangeMarker			_spiderRanger;
	private bool				_allowMoltingProgressTutorial = true;
	
	private bool 				_sceneTransitionComplete = false; // This turns on after the doors open etc so we know we can start executing the enter scene logic

	protected override void CustomAwake() {
		base.CustomAwake();

		instance = this;
		
		_xpEmitter = FindObjectOfType(typeof(PickupEmitter)) as PickupEmitter;
		_foodController = GetComponent<DeliveryFoodController>();
		_floorCollider = FindObjectOfType(typeof(DeliveryFloor)) as DeliveryFloor;
		_spiderRanger = FindObjectOfType(typeof(RangeMarker)) as RangeMarker;

		if (_floorCollider != null) {
			_floorCollider.isActive = false;	
		}
		
		if( SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FirstTimeDelivery &&
		    SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") ) {
			// This means we are a saved game with the exact same time and date as the tutorial
			// We need to reset the time to the default (full cycle) otherwise the user will get stuck on the picnic table
			SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition = 0.0f;
		}
	}

	protected override void CustomStart() {
		base.CustomStart();

		// m_Bundle may be null. In that case no crate is loaded, sceneSpider is not activated or
		// assigned, and AfterStartInit skips all bundle setup.
		_spiderBundle = SingletonMonoBehaviour<GameController>.Instance.m_Bundle;
		if (_spiderBundle != null) {
			// Has first crate already been delivered?
			if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FirstTimeDelivery) {
				// The crate is loaded here only for a pending first delivery; the molting paths
				// load it later when it is still missing.
				_LoadCrate();
			}
			
			sceneSpider.gameObject.SetActive(true);
			_deliverySpider = sceneSpider;
		}

		_deliveryCamera = GameObject.FindObjectOfType<CrateDeliveryCamera>();

		if (_deliveryCrate != null) {
			_deliveryCrate.transform.position += _shadowFixOffset;
		}
		if (shadowCaster != null) {
			shadowCaster.transform.position += _shadowFixOffset;
		}

		AfterStartInit();
	}
	
	// Used to support older-style instantiation and reload
	private void AfterStartInit(bool setupAspectRelated = true) {
		_ribbon = FindObjectOfType(typeof(CrateRibbon)) as CrateRibbon;
		if (_ribbon != null)  {
			_ribbon.gameObject.SetActive(true);
		}

		if (_spiderBundle != null) {
			_BundleInit(_spiderBundle);
			
			// An empty nickname means a rename is pending, which also turns off the off-screen
			// start.
			_needsRenamePrompt = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname.Equals(string.Empty);
			if (_needsRenamePrompt) {
				_allowOffScreenStart = false;
			} else if (!_needsRenamePrompt) {
				_allowOffScreenStart = true;
			}
			
			if (setupAspectRelated) {
				_deliveryCamera.InitForScene();
			}
			
			// Per spec, no spider should start unless the first crate has been delivered
			if (!SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FirstTimeDelivery) {
				// After the first delivery the floor is active at once; on a first delivery
				// _TriggerSpider turns it on after the reveal.
				_floorCollider.isActive = true;

				_hasReleasedSpider = true;
				if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting) {
					TriggerCrateMoltingOnEntry();
				} else {
					_InitShadow(true);
					if (_deliveryCrate != null) {
						_deliveryCrate.transform.position = Vector3.right * 200;
					}
						
					if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding) {
						_deliverySpider.TriggerReveal();
						_deliverySpider.ResumeEating();
					} else if (UnityEngine.Random.value > 0.75f && 
					           !SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt &&
					           _allowOffScreenStart ) {
						_deliverySpider.StartOffScreen();
					} else if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete")) {
							// if the tutorial has been completed, random locaiton
							_RevealRandomPos();
					} else {
						// just trigger reveal
						_deliverySpider.TriggerReveal();
					}
					// CustomUpdate raises the plane to 0.01 three frames after _InitShadow.
					shadowPlane.localPosition = Vector3.zero;
				}

			}
		}
		
		// NOTE: This is handing drops that occur while their spider is off view
		if (!SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodName.Equals(string.Empty) &&
		    !SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding) {
			// Recreates food that was dropped but not yet eaten. It loads the prefab
			// "Food2/<name>", then restores the saved position, rotation and id.
			DeadFoodPickup pickup = Instantiate(Resources.Load("Food2/" + SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodName, typeof(DeadFoodPickup))) as DeadFoodPickup;
			pickup.transform.parent = GameObject.FindWithTag("MainGame").transform;
			// Removes the clone suffix so the object's name matches the stored food name.
			pickup.name = pickup.name.Replace("(Clone)", string.Empty);
			pickup.transform.position = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodPos;
			pickup.transform.eulerAngles = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodRot;
			
			pickup.id = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodID;
		}
		
		StartCoroutine(_FindFloor());
		StartCoroutine(UpdateAttribs());
	}

	/// <summary>
	/// Looks for a "Floor"-tagged object once per frame and stops as soon as one is found.
	/// </summary>
	private IEnumerator _FindFloor() {
		GameObject go = null;
		while (_deliveryFloor == null) {
			go = GameObject.FindGameObjectWithTag("Floor");
			if (go != null) {
				_deliveryFloor = go.transform;
			}
			yield return null;
		}
	}
		
	protected override void CustomUpdate() {
		base.CustomUpdate();

		if (_hideShadowFrames > 0) {
			_hideShadowFrames--;
			if (_hideShadowFrames == 0) {
				shadowPlane.localPosition = Vector3.up * 0.01f;
			}
		}
	}
	
	private void OnDestroy() {
		CancelInvoke("UpdateAttribs");
		instance = null;
	}

	private void OnGUI() {
		Util.SAGIT(Color.black);
	}
	
	/// <summary>
	/// The first pass disables spider and floor reactions if any hit, or its parent, carries a
	/// Pickup or DeadFoodPickup, and it also records whether the spider was hit. In the second pass
	/// the floor reacts only when the spider was not hit. For example, a tap hitting both spider
	/// and floor reaches only the spider, while other touchables always react.
	/// </summary>
	protected override void _ActOnTap(Vector3 viewportCoords) {
		base._ActOnTap(viewportCoords);
		List<RaycastHit> results = _GetHitResults(viewportCoords, true);
		// Check if this is an allowable touch
		bool allow = true;
		bool isSpiderTouch = false;
		foreach (RaycastHit result in results) {
			Pickup xpPickup = result.transform.GetComponent<Pickup>();
			DeadFoodPickup pickup = result.transform.GetComponent<DeadFoodPickup>();
			if (result.transform.gameObject == DeliverySpider.instance.gameObject) {
				isSpiderTouch = true;
			}
				
			// Since inside floor, also try parent
			if (xpPickup == null && result.transform.parent != null) {
				xpPickup = result.transform.parent.GetComponent<Pickup>();
			}
			// Since inside floor, also try parent
			if (pickup == null && result.transform.parent != null) {
				pickup = result.transform.parent.GetComponent<DeadFoodPickup>();
			}
			if (xpPickup != null || pickup != null) {
				allow = false;
			}
		}

		_consumeTap = false;
		foreach (RaycastHit result in results) {
			// GetComponentInChildren also checks the hit object itself.
			TouchableObject foundObject = result.transform.GetComponentInChildren<TouchableObject>();
			if (foundObject is DeliverySpider) {
				foundObject = allow ? foundObject : null;
			}
			if (foundObject is DeliveryFloor) {
				foundObject = (allow && !isSpiderTouch) ? foundObject : null;
			}
			if (foundObject != null) {
				foundObject.ReactToTouch(result, _lastRay);
			}
		}
	}
	
	/// <summary>
	/// Does nothing once the first delivery is done. The crate drops with _TriggerSpider as its
	/// reveal callback, and the crate's 100-unit lift from CustomStart is undone.
	/// </summary>
	public void TriggerTheDrop() {
		if (!SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FirstTimeDelivery) {
			return;
		}

		// Truncate the tutorial if it is still going
		if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete")) {
			StartCoroutine(SingletonMonoBehaviour<UI>.Instance.TutorialPopup.SkipToNext(false)); // Don't save out, must stay false until actual end of tutorial 
		}
		
		_deliveryCrate.ForceMaterialReset();
		_deliveryCrate.RevealSpiderCallback = _TriggerSpider;
		_deliveryCrate.Drop ();
		_deliveryCrate.transform.position -= _shadowFixOffset;
		_InitShadow(false);

		_deliveryCrate.gameObject.SetActive(true);
	}

	// Moulting on start
	public void TriggerCrateMoltingOnEntry() {
		if (_deliveryCrate == null) {
			// Need to load it
			_LoadCrate();	
		}
		_deliveryCrate.gameObject.SetActive(true);

		_deliveryCrate.RevealSpiderCallback = _TriggerSpider;
		_deliveryCrate.ResumeMoulting();

		_deliveryCrate.transform.localPosition = Vector3.zero;
		// Aligns the second-stage crate with the crate's world position.
		_deliveryCrate.stage2Crate.transform.position = _deliveryCrate.transform.position;

		_deliverySpider.gameObject.SetActive(false);
		
		_InitShadow(false);
		
		_DownScaleCrate();
		_deliveryCrate.gameObject.SetActive(true);
		// Wait for camera to be setup
		StartCoroutine(_SetCameraToFrameMolt());
	}

	/// <summary>
	/// Waits one frame at a time until the camera instance is set.
	/// </summary>
	private IEnumerator _SetCameraToFrameMolt() {
		while (CrateDeliveryCamera.instance == null) {
			yield return null;
		}
		CrateDeliveryCamera.instance.FrameMoltingCrate();
	}

	// Moulting when transitioning 
	public void BeginCrateMolting() {
		_BundleInit(SingletonMonoBehaviour<GameController>.Instance.m_Bundle);
		
		if (_deliveryCrate == null) {
			// Need to load it
			_LoadCrate();	
		}
		_deliveryCrate.RevealSpiderCallback = _TriggerSpider;
		_deliveryCrate.ResumeMoulting();
		_deliveryCrate.gameObject.SetActive(true);

		_deliveryCrate.transform.localPosition = Vector3.zero;
		_deliveryCrate.stage2Crate.transform.localPosition = Vector3.zero;
		_goalSystemInformed = false;
		// Same group position that _LoadCrate uses.
		_createGroup.transform.localPosition = new Vector3(0.005234f, 0.0f, 0.738598f);
		
		_DownScaleCrate();

		_deliverySpider.InitWithBundle(SingletonMonoBehaviour<GameController>.Instance.m_Bundle);
		_floorCollider.isActive = false;
		_deliverySpider.HideForMolt();
		CrateDeliveryCamera.instance.FrameMoltingCrate();
	}

	/// <summary>
	/// Runs when the entry transition finishes. On a first delivery with an unnamed spider,
	/// NamingDance runs here and again from DelayRename 2.5 seconds after the reveal.
	/// </summary>
	public void CurtainsOpen() {
		_deliverySpider.playAudio = true;
		_sceneTransitionComplete = true; // Once entery is done we need to set this
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FirstTimeDelivery) {
			TriggerTheDrop();
		}
		
		if(_needsRenamePrompt) {
			DeliverySpider.instance.NamingDance();
		}
	}
	
	/// <summary>
	/// Acts only once per pending rename, then clears the flag and re-enables the back button.
	/// </summary>
	public void TriggerRename() {
		if (_needsRenamePrompt) {
			SingletonMonoBehaviour<SpiderDataController>.Instance.RenameCurrentSpider();
			_needsRenamePrompt = false;
			RSPCore.backButtonEnabled = true;
		}
	}
	
	
	/// <summary>
	/// Ignored while any DropableFood exists in the scene.
	/// </summary>
	public void StartFoodDrag(string food) {
		DropableFood debugForm = FindObjectOfType(typeof(DropableFood)) as DropableFood;

		if (debugForm != null) {
			return;
		}
		
		if (_foodController != null) {
			_foodController.StartFoodInteraction(food);
		}
	}

    public void TriggerFeedingEvent2(DropableFood food)
    {


        if (food != null)
        {
            // This leads only to the spider's particle response.
            _InternalEatingResponse(food.transform.name);
        }
    }

	public void AllowTutorialCompleteMolting() {
		_allowMoltingProgressTutorial = true;
	}	

	public void MoltComplete() {
		// Adds one to the FINISH_MOULT objective and returns the crate to idle.
		GoalSystem.instance.ModifyObjectiveValue("FINISH_MOULT", 1, true, true);
		
		_goalSystemInformed = true;

		_deliveryCrate.ResumeIdle();
	}

	public void FeedingComplete() {
		StopSpiderFeeding();
	}

	/// <summary>
	/// After an initial 0.2 second wait, checks every 0.2 seconds for a due molt. It prompts the
	/// spider while it hasn't been informed and isn't feeding.
	/// </summary>
	public IEnumerator UpdateAttribs() {
		yield return new WaitForSeconds(0.2f);
		while (true) {

			if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt && 
			    !_deliverySpider.informedOfMoltPrep  &&  
			    !SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding){
				_deliverySpider.RespondToMoltReadiness();
			}
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	public void StopSpiderFeeding() {
		_deliverySpider.StopEating();
	}
	
	/// <summary>
	/// Uses the bundle's crate prefab, or "Crates/Regular" when there is none, and parents it under
	/// the MainGame object. It needs _spiderBundle to be set. _deliveryCrate is then whichever
	/// DeliveryCrate1 FindObjectOfType returns.
	/// </summary>
	private void _LoadCrate() {
		_createGroup = null;
		if (_spiderBundle.m_Crate == null) {
			_createGroup = Instantiate(Resources.Load("Crates/Regular", typeof(GameObject))) as GameObject;
		} else {
			_createGroup = Instantiate(_spiderBundle.m_Crate) as GameObject;
		}
		_createGroup.transform.parent = GameObject.FindWithTag("MainGame").transform;
		_createGroup.transform.localPosition = new Vector3(0.005234f, 0.0f, 0.738598f);
		_deliveryCrate = FindObjectOfType(typeof(DeliveryCrate1)) as DeliveryCrate1;
		_deliveryCrate.FindParticles();
	}
	
	private void _InternalEatingResponse(string food) {
		_deliverySpider.ParticleResponse();
	}
	
	private void _RevealRandomPos() {
		_deliverySpider.TriggerReveal();
		
		// Picks a random angle about the up axis and a random distance from 0 to range around the
		// marker, then passes the point through MinToRange.
		Vector3 position = _spiderRanger.MinToRange(_spiderRanger.transform.position + Quaternion.AngleAxis(UnityEngine.Random.value * 360, Vector3.up) * Vector3.forward * _spiderRanger.range * UnityEngine.Random.value);
		// Both axes are scaled by the same range before normalizing, so range cancels out and only
		// the random direction remains.
		Vector3 direction = Vector3.Normalize(new Vector3(Mathfx.RandomUnitScalar() * _spiderRanger.range, 0.0f, Mathfx.RandomUnitScalar() * _spiderRanger.range));
		_deliverySpider.ForcePosition(position, direction);
	}
	
	private void _BundleInit(SpiderDataBundle spiderData) {
		_deliverySpider.InitWithBundle(spiderData);
		// The spider, crate and second-stage crate all get the species size as a uniform scale.
		Vector3 scale = Vector3.one * _deliverySpider.m_SpeciesSize;

		if (_deliveryCrate != null) {
			_deliveryCrate.transform.localScale = scale;
			if (_deliveryCrate.stage2Crate != null) {
				_deliveryCrate.stage2Crate.transform.localScale = scale;
			}
		}
		_deliverySpider.transform.localScale = scale * INIT_SPIDERSCALE;
		shadowCaster.radius = MAX_SHADOW_RADIUS;
	}
	
	/// <summary>
	/// The size class sets a base scale (SMALL 0.75, MEDIUM 1.0, LARGE 1.25, anything else 1.0),
	/// and life stages 2 and 3 shrink it further. For example, LARGE at stage 2 gives 1.25 × 0.7 =
	/// 0.875.
	/// </summary>
	private void _DownScaleCrate() {
		float scale = 1.0f;
		switch (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.sizeMain) {
		case "SMALL" :
			scale = 0.75f;
			break;
		case "MEDIUM" :
			scale = 1.0f;
			break;
		case "LARGE" :
			scale = 1.25f;
			break;
		}
		
		switch (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage) {
		case 2:
			scale *= .7f;
			break;
		case 3:
			scale *= .85f;
			break;
		}							
		Vector3 scaler = Vector3.one * scale;
		
		_deliveryCrate.transform.localScale = scaler;
		if (_deliveryCrate.stage2Crate != null) {
			_deliveryCrate.stage2Crate.transform.localScale = scaler;
		}
	}
	
	/// <summary>
	/// Pass true to also move the shadow plane to the world origin.
	/// </summary>
	private void _InitShadow(bool full) {
		shadowCaster.transform.position -= _shadowFixOffset;
		if (full) {
			shadowPlane.position = Vector3.zero;
		}
		_hideShadowFrames = 3;
	}

	// Called on initial drop reveal
	private void _TriggerSpider() {
		_deliverySpider.TriggerReveal();
		_deliverySpider.transform.position = Vector3.zero;
		_deliverySpider.transform.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
		
		_deliveryCamera.TriggerShock(true);
		if (_ribbon != null) {
			_ribbon.Kill ();
		}
		if (_floorCollider != null) {
			_floorCollider.isActive = true;	
		}

		_hasReleasedSpider = true;
		Invoke("DelayRename", 2.5f);
	}

	public void DelayRename() {
		// Runs whether or not a rename is still pending.
		DeliverySpider.instance.NamingDance();
	}
}
