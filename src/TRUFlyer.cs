/*
 * Moves the catchable flyers. Each flyer steers toward the waypoints of a WanderingPath ring,
 * keeps a unit-length heading and banks into its turns, and a coroutine sometimes reverses the
 * direction it walks the ring. Capture pins the flyer to the tip of a WebLine until Release. Leave
 * sends it to a point outside the ring, where it kills itself on arrival. The static factory loads
 * a prefab from Resources, assigns a path, places the flyer just off screen and adds it to a
 * shared static list. The static helpers apply dismiss, destroy, pause, resume and collider
 * changes to that list and drop destroyed entries as they go.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TRUFlyer : BaseObject
{
	#region Static Properties and Methods

	public static float escapeStrength; //how strongly an abandoned fly should be repulsed from the spider

	/// <summary>
	/// The parameter hash is computed once, so the SetBool calls in Capture and Release do not hash
	/// the string each time.
	/// </summary>
	private static int _stuggleParamBool = Animator.StringToHash("Struggle");
	/// <summary>
	/// Entries are added by _InternalCreate and removed by Kill. Destroyed objects can stay in the
	/// list and compare equal to null, so each static helper checks for null.
	/// </summary>
	private static List<TRUFlyer> _allFlyers = new List<TRUFlyer>();

	private static float _steeringStrength = 0.5f;
	/// <summary>
	/// A waypoint counts as reached within this distance, and so does the leave target, which
	/// triggers Kill.
	/// </summary>
	private static float _distanceThreshold = 2f;
	/// <summary>
	/// The roll in degrees per unit of scaled sideways steering.
	/// </summary>
	private static float _bankingStrength = 30f;
	/// <summary>
	/// The full height range of the per-flyer offset: each flyer gets an offset between -0.5 and
	/// 0.5.
	/// </summary>
	private static float _verticalSpread = 1f;

	public static int activeFlyerCount { get { return _allFlyers == null ? 0 : _allFlyers.Count; } }

	#endregion

	#region Public Fields

	public bool isStruggling { get; private set; } //has the player captured it
	/// <summary>
	/// Set at creation to radius + wanderStrength * flyerEscapeDistanceMod. For example, radius 9,
	/// strength 2 and mod 1.5 give 12.
	/// </summary>
	public float escapeDistance { get; private set; } //the distance between flyer and spider which triggers abandon
	public bool ignoreUpdate = false;
	public bool isBossFlyer { get; private set; }

	/// <summary>
	/// _velocity is normalised every frame, so this value is the flyer's speed in units per second.
	/// </summary>
	public float speedMod = 1f;
	#endregion

	#region Private Fields

	private WanderingPath _path;
	private Animator _mecanim;
	private int _pathIdx;
	private Vector3 _steering;
	/// <summary>
	/// Kept at unit length after each update, so it holds only a heading. Speed comes from
	/// speedMod.
	/// </summary>
	private Vector3 _velocity;
	private bool _backwards;
	private WebLine _captureLine;
	/// <summary>
	/// Added to every waypoint target and to the leave target, so flyers that share one path fly at
	/// different heights.
	/// </summary>
	private float _yOffset;

	private Vector3 _leaveTarget;
	/// <summary>
	/// Cleared by Leave. After that the target becomes _leaveTarget and reaching it destroys the
	/// flyer.
	/// </summary>
	private bool _usePath = true;
	private Vector3 _dirOnCapture;

	#endregion

	#region MonoBehaviour Methods

	protected override void CustomAwake ()
	{
		base.CustomAwake ();
		
		_mecanim = GetComponent<Animator>();
		isStruggling = false;
		_pathIdx = 0;
		_backwards = UnityEngine.Random.value > 0.5f;
		
		// The coroutine keeps running while the component is disabled, because Unity stops
		// coroutines only when the GameObject becomes inactive or is destroyed.
		StartCoroutine (_Tick ());
	}
	
	protected override void CustomUpdate ()
	{
		base.CustomUpdate ();

		if (isStruggling) {
			// _captureLine is set by Capture before isStruggling becomes true, so it is set
			// whenever this branch runs.
			_transform.position = _captureLine.tipTransform.position;	

			var diff = TRUSpider.instance.transform.position - _transform.position;
			// The cross product with up is a horizontal vector at right angles to the line to the
			// spider. The flyer looks along it with its up axis pointing away from the spider. The
			// factor 0.125 eases the turn over several frames.
			var cross = Vector3.Cross(diff, Vector3.up);
			_transform.rotation = Quaternion.Lerp (_transform.rotation, Quaternion.LookRotation (cross, -diff), 0.125f);

		} else {
			var target = _usePath ? (_path.GetWaypointPosition (_pathIdx) + Vector3.up * _yOffset) : _leaveTarget;
			var steering = FFSteering.Seek (_transform.position, _velocity, speedMod, target);
			// Steering is added and the result is then normalised, so steering only turns the
			// heading and never changes the speed.
			_velocity += steering * _steeringStrength * Time.deltaTime;
			_velocity = Vector3.Normalize (_velocity);
			_transform.position += _velocity * Time.deltaTime * speedMod;

			// The sideways part of the scaled steering sets the roll about the forward axis. For
			// example, a full unit of sideways steering becomes 0.35, and 0.35 * -30 gives a -10.5
			// degree bank.
			steering *= 0.35f;
			float bankAmount = Vector3.Dot (steering, _transform.right);
			_transform.rotation = Quaternion.Lerp (_transform.rotation, Quaternion.AngleAxis (bankAmount * -_bankingStrength, _transform.forward) * Quaternion.LookRotation (_velocity, Vector3.up), 0.125f);

			if (_usePath) {
				if (Vector3.Distance (_transform.position, target) <= _distanceThreshold) {
					// The index wraps at both ends. With density 16, moving forward past 15 gives
					// 0, and moving backward past 0 gives 15.
					if (_backwards) {
						if (--_pathIdx <= -1) {
							_pathIdx = _path.density - 1;
						}
					} else {
						if (++_pathIdx >= _path.density) {
							_pathIdx = 0;
						}
					}
				}
			} else if (Vector3.Distance (_transform.position, target) <= _distanceThreshold) {
				Kill ();
			}
		}
	}

	#endregion

	#region Coroutines

	IEnumerator _Tick ()
	{
		while (true) {
			// Every 2 seconds a free flyer has a 10% chance to reverse its direction around the
			// ring.
			yield return new WaitForSeconds (2f);

			if (!isStruggling && UnityEngine.Random.value > 0.9f) {
				_backwards = !_backwards;
			}
		}
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// From here on, CustomUpdate pins this flyer to line.tipTransform. The collider of every
	/// registered flyer is disabled, not only this one.
	/// </summary>
	public void Capture (WebLine line)
	{
		isStruggling = true;
		_mecanim.SetBool (_stuggleParamBool, true);
		_captureLine = line;

		Debug.Log ("Flyer captured");

		DisableFlyerColliders ();

		//store diretion on capture
		_dirOnCapture = _transform.forward;
	}

	/// <summary>
	/// Path following resumes from the current _pathIdx, and the colliders of all registered flyers
	/// are turned back on.
	/// </summary>
	public void Release ()
	{
		isStruggling = false;
		_mecanim.SetBool (_stuggleParamBool, false);
		EnableFlyerColliders ();
	}

	public void Leave ()
	{
		// The point lies at a random angle around the path centre, three times the radius out.
		// With radius 9 that is 27 units from the centre, shifted by this flyer's y offset.
		_leaveTarget = _path.transform.position + Quaternion.AngleAxis (UnityEngine.Random.value * 360, Vector3.up) * Vector3.forward * _path.radius * 3f + Vector3.up * _yOffset;
		_usePath = false;
	}

	public void Kill ()
	{
		// The flyer is removed from the list first, so the collider re-enable below runs only over
		// the flyers that remain.
		_allFlyers.Remove (this);
		Destroy (_gameObject);
		EnableFlyerColliders ();
	}

	#endregion

	#region Static Methods

	/// <summary>
	/// Loads the "TRUFly" prefab and sets isBossFlyer to true. Returns whatever _InternalCreate
	/// returns, which can be null.
	/// </summary>
	public static TRUFlyer CreateFly (Transform parent, int pathValue = -1)
	{
		Debug.Log ("Creating Fly Flyer");
		var f = _InternalCreate (parent, "TRUFly", pathValue);
		f.isBossFlyer = true;

		return f;
	}

	/// <summary>
	/// Loads the "TRUMoth" prefab and sets isBossFlyer to true.
	/// </summary>
	public static TRUFlyer CreateMoth (Transform parent, int pathValue = -1)
	{
		Debug.Log ("Creating Moth Flyer");
		var f = _InternalCreate (parent, "TRUMoth", pathValue);
		f.isBossFlyer = true;

		return f;
	}

	private static TRUFlyer _InternalCreate (Transform parent, string prefabName, int pathValue)
	{
		var f = Instantiate (Resources.Load<TRUFlyer> (prefabName)) as TRUFlyer;
		
		if(f == null) {
			Debug.Log("No creation.");
			return null;
		}
		
		Debug.Log ("Initializing new flyer.");
		
		// The parent is set first. _InitNewFlyer then sets the world position directly, so the
		// parent's transform does not move the spawn point.
		f.transform.parent = parent;

		_InitNewFlyer (f, pathValue);

		if (_allFlyers == null) {
			_allFlyers = new List<TRUFlyer>();
		}

		Debug.Log ("Adding flyer to all active list.");
		_allFlyers.Add (f);
		
		return f;
	}

	private static void _InitNewFlyer (TRUFlyer flyer, int pathValue)
	{
		// A pathValue of -1 asks GetPath for a random path. A new path is built here only when
		// GetPath returns null, which happens when no paths are registered.
		flyer._path = WanderingPath.GetPath (pathValue);
		if (flyer._path == null) {
			var path = new GameObject("WanderingPath").AddComponent<WanderingPath>();
			path.transform.parent = TRUController.instance.transform;
			path.transform.localPosition = new Vector3(0,2,0);
			path.density = 16;
			path.radius = 9f;
			path.wanderStrength = 2f;
			path.wanderSpeed = 0.25f;

			flyer._path = path;
		}
		// Unity's integer Range leaves out its upper bound, so with density 16 the starting index
		// is between 0 and 14.
		flyer._pathIdx = UnityEngine.Random.Range (0, flyer._path.density - 1);
		flyer.escapeDistance = flyer._path.radius + flyer._path.wanderStrength * TRUController.instance.flyerEscapeDistanceMod;
		flyer._yOffset = UnityEngine.Random.Range (_verticalSpread * -0.5f, _verticalSpread * 0.5f);

		//get distance to spider to determine offset
		var scanDist = Vector3.Distance (Camera.main.transform.position, TRUSpider.instance.transform.position) * 0.5f;

		//enter from left or right side
		if (UnityEngine.Random.value > 0.5f) {
			// Viewport x 1.2 or -0.2 is 20% beyond the right or left edge of the screen, at
			// mid-height.
			flyer.transform.position = Camera.main.ViewportToWorldPoint (new Vector3 (1.2f, 0.5f, scanDist));
		} else {
			flyer.transform.position = Camera.main.ViewportToWorldPoint (new Vector3 (-0.2f, 0.5f, scanDist));
		}
	}

	/// <summary>
	/// Each flyer flies off and kills itself through Leave. The list is walked from the end so that
	/// RemoveAt does not skip an entry.
	/// </summary>
	public static void DismissAll ()
	{
		if (_allFlyers != null) {
			for (int i = _allFlyers.Count - 1; i >= 0; i--) {
				if (_allFlyers[i] == null) {
					_allFlyers.RemoveAt (i);
					continue;		
				}
				
				_allFlyers[i].Leave ();
			}
		}
	}

	/// <summary>
	/// Unlike DismissAll, this destroys every flyer right away and empties the list. Kill is not
	/// called.
	/// </summary>
	public static void Genocide ()
	{
		if (_allFlyers != null) {
			for (int i = _allFlyers.Count - 1; i >=0; i--) {
				// Destroyed entries are skipped; the list is cleared below.
				if (_allFlyers[i] == null) {
					continue;
				}
				Destroy (_allFlyers[i].gameObject);
			}
			
			_allFlyers.Clear ();
		}
	}

	public static void PauseFlyers ()
	{
		if (_allFlyers != null) {
			for (int i = _allFlyers.Count - 1; i >= 0; i--) {
				if (_allFlyers[i] == null) {
					_allFlyers.RemoveAt (i);
					continue;
				}
				// Releasing a struggling flyer also turns every flyer's collider back on.
				if (_allFlyers [i].isStruggling) {
					Debug.Log ("Flyer is currently struggling. Free it to avoid errors on re-acquisition of the target.");
					_allFlyers [i].Release ();
				}
				// Disabling the component stops its per-frame callbacks, but its _Tick coroutine
				// keeps running.
				_allFlyers[i].enabled = false;
			}
		}
	}

	public static void ResumeFlyers ()
	{
		if (_allFlyers != null) {
			foreach (var f in _allFlyers) {
				if (f == null) {
					continue;
				}

				f.enabled = true;
			}
			
			// Sets enabled on every remaining flyer and drops destroyed entries, walking from the
			// end.
			for (int i = _allFlyers.Count - 1; i >= 0; i--) {
				if (_allFlyers[i] == null) {
					_allFlyers.RemoveAt (i);
					continue;
				}

				_allFlyers[i].enabled = true;
			}
		}
	}

	/// <summary>
	/// Acts on every registered flyer through the legacy collider property, pruning destroyed
	/// entries as it goes.
	/// </summary>
	public static void DisableFlyerColliders ()
	{
		if (_allFlyers == null) {
			return;
		}
		
		for (int i = _allFlyers.Count - 1; i >= 0; i--) {
			if (_allFlyers[i] == null) {
				_allFlyers.RemoveAt (i);
				continue;
			}
			
			_allFlyers[i].collider.enabled = false;
		}
	}
	
	public static void EnableFlyerColliders ()
	{
		if (_allFlyers == null) {
			return;
		}
		
		for (int i = _allFlyers.Count - 1; i >= 0; i--) {
			if (_allFlyers[i] == null) {
				_allFlyers.RemoveAt (i);
				continue;
			}
			
			_allFlyers[i].collider.enabled = true;
		}
	}

	#endregion
}
