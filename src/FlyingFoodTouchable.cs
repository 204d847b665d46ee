/*
 * Tap target for a FlyingFood. While enabled, a touch marks the tap as consumed on both tap
 * controllers that exist, knocks the owner out and turns itself off. FlyingFood switches it on at
 * landing and off on capture.
 */
using UnityEngine;

public class FlyingFoodTouchable : TouchableObject {
	FlyingFood _owner;

	public void SetOwner(FlyingFood owner) {
		_owner = owner;
	}

	public void Activate() {
		enabled = true;
	}

	public void Deactivate() {
		enabled = false;
	}

	public override void ReactToTouch (RaycastHit touch, Ray sourceRay)
	{
		// A disabled component still receives calls, so this check is what makes Deactivate
		// effective.
		if(!enabled) {
			return;
		}

		Debug.Log ("Fly poked.");
		base.ReactToTouch (touch, sourceRay);
		if(_owner != null) {
			if(CrateDeliveryController.instance != null) {
				CrateDeliveryController.instance.ConsumeTapEvent();
			}
			if(TouchableObjectController.instance != null) {
				TouchableObjectController.instance.ConsumeTapEvent();
			}
			_owner.Knockout();
			Deactivate();
		}
	}
}
