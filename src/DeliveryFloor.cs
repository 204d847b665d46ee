/*
 * Turns a touch on the floor into a movement target for the delivery spider. ReactToTouch passes
 * several gates: the floor is active, the condition popup is hidden, free roam is allowed, there
 * was no recent swipe and the spider accepts a target. It then clamps the point with the range
 * marker if one exists, flattens it, and sends it while the spider is idle or walking.
 * DisableForSeconds blocks touches through a coroutine that clears isActive. The debug log helpers
 * have empty bodies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeliveryFloor : TouchableObject {

	/// <summary>
	/// Found lazily on the first touch and cached; the lookup repeats while none exists.
	/// </summary>
	private DeliverySpider _spider;
	/// <summary>
	/// Optional; when none is found, touch points pass through unclamped.
	/// </summary>
	private RangeMarker _ranger;
	
	private SwipeDetector _swiper;
	private float _inputTimer;

	/// <summary>
	/// When false, every touch returns at the first gate.
	/// </summary>
	public bool isActive = true;

	protected override void CustomAwake()
	{
		base.CustomAwake ();
		_ranger = FindObjectOfType(typeof(RangeMarker)) as RangeMarker;
	}
	
	public override void ReactToTouch (RaycastHit touch, Ray sourceRay) {
		base.ReactToTouch (touch, sourceRay);
		
		DebugLog ("Touch Reaction on floor.");

		if(!isActive || SingletonMonoBehaviour<GameUI>.Instance.ScreenConditionPopup.gameObject.activeSelf || !CrateDeliveryController.AllowFreeRoam){
			DebugLog("Floor is inactive, scaleform has locked input, glass cleaning is underway, or free roam is disabled.");
			return;
		}

		if(_spider == null){
			_spider = FindObjectOfType(typeof(DeliverySpider)) as DeliverySpider;
		}
		
		if(_spider != null){
			_swiper = _spider.GetComponent<SwipeDetector>();

			if(_swiper.didJustSwipe){
				DebugLog("Bailing as just swiped.");
				return;
			}
			
			if(!_spider.CanSetTarget()){
				DebugLog("Unable to set spider target.");
				return;
			}	
			
			Vector3 target = (_ranger == null) ? touch.point : _ranger.MinToRange(touch.point);
			// Height is zeroed so the target lies at ground level wherever the ray hit.
			target.y = 0;
			
			if(_spider.gameObject.activeInHierarchy){			
				if(_spider.currentState == BaseSpider.State.Idle || _spider.currentState == BaseSpider.State.Walking){
					DebugLog("Sending target.");
					
					_spider.RespondToFloorTouch(target, CrateDeliveryController.instance.isDoubleTap);
					
					// Mood rises by 0.5 and XP by 1 for each sent target, but only after the
					// tutorial is complete.
					if(SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
					{
						SingletonMonoBehaviour<SpiderDataController>.Instance.IncreaseAttributeValue(ref SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood, 0.5f);
						SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.AddXP(1);
					}
					
					
					return;
				}
			}
		
			// Reached when the spider is inactive in the hierarchy or in another state; a double
			// tap then only sets its speed to m_FAST_SPEED.
			if(CrateDeliveryController.instance.isDoubleTap){
				_spider.speedModifier = BaseSpider.m_FAST_SPEED;	
			
				DebugLog("Was a double tap, but cant set target, just increase the speed to " + BaseSpider.m_FAST_SPEED);
			} else {
				DebugLog("Done doing nothing: SpiderState = " + _spider.currentState.ToString() + " Active in hierarchy = " + _spider.gameObject.activeInHierarchy);
			}
		} else {
			DebugLog("Spider is null, unable to send floor touch commands.");
		}
	}

	public void DisableForSeconds(float seconds){
		StartCoroutine(_DisableForSeconds(seconds));
	}

	/// <summary>
	/// With seconds of 0 or less the loop is skipped and the floor re-enables at once; overlapping
	/// calls re-enable it when the first one ends.
	/// </summary>
	private IEnumerator _DisableForSeconds(float seconds){
		float elapsed = 0;
		isActive = false;
		
		while(elapsed < seconds){
			elapsed += Time.deltaTime;
			yield return null;
		}
		isActive = true;
	}

	public static void DebugLog(string lMessage)
	{
	}

	public static void DebugLogWarning(string lMessage)
	{
	}

	public static void DebugLogError(string lMessage)
	{
	}
}
