/*
 * The player's spider. It shoots a web line at a chosen flyer, and the flyer is captured onto the
 * line when the shot completes. Each frame, once the target is within SCORE_DIST, the spider eats
 * it: the web resets, the flyer is killed, the catch is counted and points are awarded. CanShoot
 * checks horizontal range and the angle from the spider's rear, and flashes a segment plane when
 * the check fails. A lazily found static instance gives other code the active spider. The capture
 * counts are static and last until ResetCaptureCount.
 */
using UnityEngine;
using System;
using System.Collections;

public class TRUSpider : BaseSpider
{
	/// <summary>
	/// EatFlyer increases these by the controller's isBossWave state at eating time, not by the
	/// kind of flyer eaten.
	/// </summary>
	public static int fliesCaptured { get; private set; }
	public static int mothsCaptured { get; private set; }
	
	private const float SEG_FLASH_DURATION = 1f;
	public const float SCORE_DIST = 3f;

	private static TRUSpider _instance;
	/// <summary>
	/// Returns the cached spider. Otherwise it caches the first TRUSpider that is active in the
	/// hierarchy. It returns null if there is none.
	/// </summary>
	public static TRUSpider instance {
		get {
			if (_instance != null) {
				return _instance;
			}

			TRUSpider[] instances = (TRUSpider[])FindObjectsOfType(typeof(TRUSpider));

			for (int i = 0; i < instances.Length; i++) {
				if (instances[i].gameObject.activeInHierarchy) {
					_instance = instances[i];
					break;
				}
			}
			return _instance;
		}
	}
	
	public SpiderDataBundle truSpiderData;
	public WebLine webLine;
	public Transform webAnchor;

	public MeshRenderer segmentPlane;
	[FFCurve]
	public AnimationCurve segmentFlashCurve;

	private TRUFlyer _targetFlyer;

	private int _toyWalkParamBool = Animator.StringToHash ("ToyWalk");

	protected override void CustomAwake ()
	{
		base.CustomAwake ();
		
		ANGLE_JUMP_THRESHOLD = 360f;
		
		InitWithBundle (truSpiderData);
		
		if (_instance != null) {
			Destroy (_instance);
		}
		
		_instance = this;
	}

	protected override void CustomUpdate ()
	{
		base.CustomUpdate ();
		

		//use magic distance rather than relying on the collider being well set up
		if (_targetFlyer != null) {
			// This is a full 3D distance, whereas CanShoot measures only the horizontal range.
			var dist = (_targetFlyer.transform.position - _transform.position).magnitude;
			if (dist < SCORE_DIST) {
				EatFlyer ();
			}
		}

	}
	
	void OnDestroy ()
	{
		_instance = null;
	}

	#region Public API

	public void StartWalking ()
	{
		Debug.Log ("StartWalking");
		if (!m_Mecanim.GetBool(_walkingParamBool)) {
			m_Mecanim.SetBool(_walkingParamBool, true);
		}
		m_Mecanim.SetFloat (_directionParamFloat, 1.5f);
	}
	
	public void StopWalking ()
	{
		Debug.Log ("StopWalking");
		m_Mecanim.SetBool (_walkingParamBool, false);
	}

	/// <summary>
	/// Requires _targetFlyer to be set. CustomUpdate calls this only after its null check.
	/// </summary>
	public void EatFlyer ()
	{
		webLine.Reset ();

		Debug.Log ("SCORE");
		// Kill removes the flyer from the static flyer list and destroys it.
		_targetFlyer.Kill ();
		UISoundPlayer.PlaySound ("Chomp");

		if (TRUController.instance.isBossWave) {
			mothsCaptured++;
		} else {
			fliesCaptured++;
		}
		_targetFlyer = null;

		_targetFlyer = null;
		TRUController.instance.AwardScore (TRUController.instance.pointsPerFly);
	}

	public static void ResetCaptureCount ()
	{
		fliesCaptured = 0;
		mothsCaptured = 0;
	}

	#endregion

	#region Private Callbacks

	/// <summary>
	/// Passed to ShootWeb as the completion callback. If Pause has cleared the target by then,
	/// nothing is captured.
	/// </summary>
	private void _WebShootComplete ()
	{
		Debug.Log ("Web extended callback complete.");
		if (_targetFlyer != null) {
			_targetFlyer.Capture (webLine);
		}
	}

	#endregion

	#region Public Methods

	public bool CanShoot (Transform target)
	{
		var targetDirection = target.position - _transform.position;
		targetDirection.y = 0;

		// Height is ignored. For example, with captureRange 5, a target offset of (3, 10, 4) has a
		// horizontal distance of 5 and passes.
		if (targetDirection.magnitude > TRUController.instance.captureRange) {
			StartCoroutine (_FlashSegment (SEG_FLASH_DURATION));
			return false;
		}

		// Measures the angle between the spider's backward direction and the target, from 0 to 180
		// degrees. A target straight behind gives 0, and one straight ahead gives 180.
		var angle = Quaternion.Angle(Quaternion.LookRotation(-_transform.forward), Quaternion.LookRotation(targetDirection));

		if (angle > TRUController.instance.captureAngle) {
			StartCoroutine (_FlashSegment (SEG_FLASH_DURATION));
			return false;
		}
		return true;
	}
	
	public void ForceWebBreak ()
	{
		webLine.Break ();
	}

	public void Pause ()
	{
		Debug.Log ("Pausing the TRU Spider instance.");
		
		webLine.Reset ();
		// Clearing the target means a web callback that arrives later does nothing, and
		// CustomUpdate stops checking distance.
		_targetFlyer = null;
	}

	public void Resume ()
	{
		// Only the web line is turned back on. A new target has to be set with ShootWebLine.
		webLine.enabled = true;
	}

	public void ShootWebLine (TRUFlyer target)
	{
		_targetFlyer = target;
		webLine.ShootWeb (webAnchor, _targetFlyer, new Action (_WebShootComplete));
	}

	#endregion

	#region Private Coroutine Methods

	/// <summary>
	/// Drives the plane's alpha along the curve over the given duration and finishes at curve(1).
	/// Repeated failed CanShoot calls start flashes that overlap.
	/// </summary>
	IEnumerator _FlashSegment (float duration)
	{
		float elapsed = 0;

		while (elapsed < duration) {
			elapsed += Time.deltaTime;

			if (segmentPlane != null) {
				var c = segmentPlane.material.color;
				c.a = segmentFlashCurve.Evaluate (elapsed / duration);
				segmentPlane.material.color = c;
			}
			yield return null;		
		}

		if (segmentPlane != null) {
			var color = segmentPlane.material.color;
			color.a = segmentFlashCurve.Evaluate (1f);
			segmentPlane.material.color = color;
		}
	}

	#endregion
	
}
