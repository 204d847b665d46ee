/*
 * Moves a crawling food creature across the floor. After landing or being shot, it picks a random
 * spot in range, walks straight there, pauses for a random time and picks again. Spooking cancels
 * any pending pick and halts it; when the spook ends, walking resumes at once.
 */
using UnityEngine;

public class CrawlingFood : DropableFood
{
	
	protected override void CustomAwake() {
		base.CustomAwake();
        _ranger = FindObjectOfType(typeof(RangeMarker)) as RangeMarker;
        // The arrival radius is the distance covered in a tenth of a second; a moveSpeed of 2
        // gives 0.2.
        _rangeToTarget = moveSpeed * 0.1f;
	}
	
	protected override void CustomUpdate() {
		base.CustomUpdate();
		if (onFloor && isAlive && !isSpooked && _moving) {
			Vector3 toTarget = _target - transform.position;
			if (toTarget.magnitude <= _rangeToTarget) {
				_StopWalking();
				Invoke("_RandomTarget", Random.Range(_minDelay, _maxDelay));
			}
			else {
				transform.position += toTarget.normalized * moveSpeed * Time.deltaTime;
				transform.rotation = Quaternion.LookRotation(_heading, Vector3.up);
			}
		}
	}
	
	protected override void DrawDebug() {
		base.DrawDebug();
		Util.DrawCross(_target, _rangeToTarget, Color.magenta);
		Util.DrawCircle(_target, _rangeToTarget, 8, Color.magenta);
	}
	
	// begin the random movements.
	protected override void OnShot() {
		base.OnShot();
		Drop();
	}
	
	protected override void OnLanded() {
		base.OnLanded();
		if (!_deadOnLanding) {
			Invoke("_RandomTarget", 0.6f);
		}
	}
	
	protected override void OnSpookedStart() {
		base.OnSpookedStart();
		// Drops any pending _RandomTarget call so the creature stays still while spooked.
		CancelInvoke();
		_StopWalking();
	}
	
	protected override void OnSpookedEnd() {
		base.OnSpookedEnd();
		_mecanim.enabled = true;
		_RandomTarget();
	}
	
	public override void LastChanceFlee() {
		base.LastChanceFlee();
		// Flees to a point two units straight away from the predator.
		_MoveToTarget(transform.position + Vector3.Normalize(transform.position - _predator.transform.position) * 2.0f);
	}
	
	protected override void OnCapture() {
		base.OnCapture();
		_mecanim.enabled = true;
		CancelInvoke();
	}
	
	protected void _StopWalking() {
		_mecanim.SetBool(_movingParamBool, false);
		_moving = false;
	}
	
	protected void _RandomTarget() {
		_MoveToTarget(_GetRandomPosInRange());
	}

	protected void _MoveToTarget(Vector3 pos) {
		_target = pos;
		// The target's height is set to the current height so walking stays horizontal.
		_target.y = transform.position.y;
		_moving = true;
		_mecanim.SetBool(_movingParamBool, true);
		_heading = (_target - transform.position).normalized;
	}
}
