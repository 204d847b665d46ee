/*
 * Runs one drag-and-drop feeding at a time. StartFoodInteraction loads a food prefab, logs an
 * analytics event when enabled, turns off camera panning and points the goo effect at the food.
 * Then, on each frame while a touch is held, the food follows the raycast hit on dragCollider. The
 * first frame with no touch drops the food, turns panning back on and leaves the controller idle.
 * The spider is given the food as its target once per interaction. The class also spawns food for
 * resumed eating and places leftover remains, which it registers with the spider data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class DeliveryFoodController : BaseObject {
	/// <summary>
	/// Set in CustomAwake and cleared in OnDestroy; DropableFood.GetShot reaches the controller
	/// through it.
	/// </summary>
	public static DeliveryFoodController instance { get; private set; }

	public Transform anchor;
	public Transform deadFoodAnchor;
	public float thetaRange;
	/// <summary>
	/// Only raycast hits on this collider move the dragged food; hits on every other collider are
	/// ignored.
	/// </summary>
	public Collider dragCollider;

	/// <summary>
	/// The food currently being dragged. It is null when idle, after a drop, or after FoodStolen,
	/// and that makes CustomUpdate return at once.
	/// </summary>
	DropableFood _newFood;
	Vector3 _workingCoords;
	bool _active;
	bool _hasSetTarget; //gets set the first time you respond to the user's touch; ensures that the spider doesnt initially jump toward food but away.

	/// <summary>
	/// Lowest height for dragged food. A hit at y = 1.0 places the food at y = 2.25.
	/// </summary>
	float _minY = 2.25F;

	protected override void CustomAwake() {
		base.CustomAwake();
		instance = this;
	}

	// Update is called once per frame
	protected override void CustomUpdate () {
		base.CustomUpdate();

		if(_newFood == null || !_active) {
			return;
		}

		// A held touch counts as dragging, and the first frame without one ends the interaction,
		// so a drag can never outlive the finger.
		if(Input.touchCount > 0) {
			_workingCoords = _GetCoords();
			Vector3 point = anchor.position + (Quaternion.AngleAxis(-(thetaRange * 0.5F) + (thetaRange * (1F - _workingCoords.x)), Vector3.up) * (anchor.forward * DeliverySpider.instance.m_SpeciesSize * 3F)) + (Vector3.up * 3.6F);
			RaycastHit[] hits = Physics.RaycastAll(Camera.main.ViewportPointToRay(_workingCoords), 200);
			for(int i = 0; i < hits.Length; ++i) {
				if(hits[i].collider == dragCollider) {
					//keep the food above a certain height
					Vector3 newPoint = hits[i].point;
					newPoint.y = Mathf.Max(newPoint.y, _minY);

					_newFood.SetPosition(newPoint);
				}
			}

			//we only want to set the target once per drag - not every time the user drags.
			if(!_hasSetTarget) {
				// The target is given on the first drag frame, and StartFoodInteraction clears the
				// flag, so this happens once per interaction.
				DeliverySpider.instance.SetFoodTarget2(_newFood, true);
				_hasSetTarget = true;
			}

		} else {
			
			//we only want to set the target once per drag - not every time the user drags.
			if(!_hasSetTarget) {
				// If the touch ends before any drag frame, the spider still gets its target before
				// the food is dropped.
				DeliverySpider.instance.SetFoodTarget2(_newFood, true);
				_hasSetTarget = true;
			}
		
			// The camera is looked up on each use; when none exists, panning is left as it is.
			CrateDeliveryCamera cam = FindObjectOfType(typeof(CrateDeliveryCamera)) as CrateDeliveryCamera;
			if(cam != null) {
				cam.EnablePanning(true);
			}
			// Drop hands the food to physics and tells the spider. Clearing _newFood and _active
			// makes later frames return early.
			_newFood.Drop();
			_newFood = null;
			_active = false;
		}
	}

	void OnDestroy() {
		instance = null;
	}

	/// <summary>
	/// Called from DropableFood.GetShot. Clearing the reference stops this controller from moving
	/// or dropping that food; the null guard then idles CustomUpdate although _active stays true.
	/// </summary>
	public void FoodStolen() {
		_newFood = null;
	}

	public void StartFoodInteraction(string foodType) {
		// The analytics event needs both a species name and the analytics flag.
		if(!string.IsNullOrEmpty(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species) && RSPCore.useAnalytics) {
				var name = "Spider Fed";
				var paramDic = new Dictionary<string, string>();
				paramDic.Add("Type", foodType);
				paramDic.Add("Spider", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species);

				SpidersMetrics.LogEventWithParameters(name, paramDic);
		}

		DeliverySpider.instance.ResetAllEating();
		_workingCoords = _GetCoords();
		// _active is set further down whether or not the load succeeded, and a null food leaves
		// CustomUpdate idle.
		_newFood = _SpawnFood2(foodType);
		if(_newFood == null) {
			DebugLog("FAILED TO LOAD ACTIVE FOOD ITEM");
		} else {
			_newFood.SetPredator(DeliverySpider.instance.transform);
			_newFood.transform.parent = GameObject.FindWithTag("MainGame").transform;
		}
		_active = true;
		_hasSetTarget = false;

		// Panning stays off for the whole drag and is turned back on in CustomUpdate when the
		// touch ends.
		CrateDeliveryCamera cam = FindObjectOfType(typeof(CrateDeliveryCamera)) as CrateDeliveryCamera;
		if(cam != null) {
			cam.EnablePanning(false);
		}

		GooSplatter.instance.targetTransform = _newFood.transform;
	}

	/// <summary>
	/// Loads the prefab at "Food2/&lt;foodType&gt;" and instantiates a copy. The error call on a
	/// missing resource goes to a logger with an empty body.
	/// </summary>
	DropableFood _SpawnFood2(string foodType) {
		DropableFood resource = Resources.Load("Food2/" + foodType, typeof(DropableFood)) as DropableFood;
		if(resource == null) {
			DebugLogError("Unable to load resource Food2/" + foodType);
		}
		
		DropableFood food = Instantiate(resource) as DropableFood;
		return food;
	}

	/// <summary>
	/// Returns the first touch in viewport coordinates, or the zero vector when there is no touch.
	/// </summary>
	Vector3 _GetCoords() {
		if(Input.touchCount > 0) {
			return Util.ScreenToViewport(Input.touches[0].position);
		}
		return Vector3.zero;
	}
	#region FOOD RESUMING
	public DropableFood GetFoodToResumeEating(string food) {
		DebugLog("DeliveryFoodController: Resuming eating for food: " + food);
		DropableFood newFood = _SpawnFood2(food);
		newFood.transform.parent = GameObject.FindWithTag("MainGame").transform;
		if(newFood != null) {
			return newFood;
		}
		return null;
	}

	/// <summary>
	/// Each of x and z is a random value between -0.5 and 0.5, times range × 0.6. With range 10 the
	/// remains land within ±3 units of the origin on both axes.
	/// </summary>
	public void CreateFoodRemains(string foodName) {
		RangeMarker ranger = FindObjectOfType(typeof(RangeMarker)) as RangeMarker;
		CreateFoodRemains(foodName, new Vector3(UnityEngine.Random.Range(-0.5F, 0.5F), 0F, UnityEngine.Random.Range(-0.5F, 0.5F)) * ranger.range * (0.6F));
	}

	public void CreateFoodRemains(string foodName, Vector3 position) {
		// Until the tutorial is complete, the position passed in is replaced by a fixed spot. With
		// range 10 that spot is (3, 0, 3).
		if(!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete")) {
			RangeMarker ranger = FindObjectOfType(typeof(RangeMarker)) as RangeMarker;
			position = new Vector3(0.5F, 0F, 0.5F) * ranger.range * (0.6F);
		}
		UnityEngine.Object resource = Resources.Load("Food2/" + foodName + "Dead", typeof(DeadFoodPickup));
		if(resource == null) {
			DebugLog ("Failed to load food from resources: Food2/" + foodName+"Dead");
		} else {
			DeadFoodPickup food = Instantiate(resource) as DeadFoodPickup;
			food.transform.parent = GameObject.FindWithTag("MainGame").transform;
			// Strips the instantiation suffix so that the name matches the prefab name.
			food.name = food.name.Replace("(Clone)", string.Empty);
			// Each piece of debris gets a fresh GUID string as its id.
			food.id = Guid.NewGuid().ToString();
			DebugLog("Food debris created with id: " + food.id);
			food.transform.position = position;
			// The int overload of Random.Range gives a whole-degree yaw from 0 to 359.
			food.transform.eulerAngles = new Vector3(0F, UnityEngine.Random.Range(0, 360), 0F);
			// Debris is recorded in the spider data only when that data exists.
			if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData != null) {
				SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.AddFoodDebris(food);
			}
		}
	}
	#endregion


	/// <summary>
	/// All three logging helpers have empty bodies, so calls to them do nothing.
	/// </summary>
	public static void DebugLog(string lMessage) {
	}

	public static void DebugLogWarning(string lMessage) {
	}

	public static void DebugLogError(string lMessage) {
	}
}
