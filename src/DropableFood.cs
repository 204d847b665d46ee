/*
 * Base behaviour for a piece of food. It starts kinematic and held, is dragged, drops under
 * gravity, lands on a "Floor" collider, and can then be captured, shot or restored as already
 * dead. On Awake it records its starting transform, resets its state, swaps in species-specific
 * materials, scales itself by the spider's life stage and sets up drop audio. Its flags
 * beingDragged, isAlive and onFloor are mirrored into Animator bools. Drop and Land notify
 * DeliverySpider, and subclasses extend each step through the virtual On* hooks.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class DropableFood : BaseObject {
	public float moveSpeed;
	public float spookRange = 4F;
	public Vector3 dragOffset;
	public Transform specialShotTarget;

	public Quaternion m_InitRotation;
	public Vector3 m_InitPosition;

	public AudioClip dropSound;

	/// <summary>
	/// While set, CustomUpdate eases localPosition toward zero, pulling the food onto the anchor it
	/// is parented to.
	/// </summary>
	Transform _lockAnchor;
	/// <summary>
	/// Set by KillingBlow. After that, each frame of the dying branch slows the animator.
	/// </summary>
	bool _killStruggle;

	protected Transform _predator;

	protected Animator _mecanim;

	protected float _minDelay = 0.25F;
	protected float _maxDelay = 2F;
	protected float _rangeToTarget;
	protected Vector3 _target;
	protected Vector3 _heading;
	protected bool _moving;
	protected RangeMarker _ranger;
	/// <summary>
	/// Set by GetShot. Land then finishes the food with KillingBlow; Reset clears it.
	/// </summary>
	protected bool _deadOnLanding;

	protected AudioSource _dropAudio;

	//ANIMATION PARAMS
	protected int _droppedParamBool = Animator.StringToHash("Dropped");
	/// <summary>
	/// Parameter names are hashed once per instance, so animator calls avoid string lookups.
	/// </summary>
	protected int _landedParamBool = Animator.StringToHash("Landed");
	protected int _movingParamBool = Animator.StringToHash("Moving");
	protected int _deadParamBool = Animator.StringToHash("Dead");
	protected int _resetParamBool = Animator.StringToHash("Reset");

	public bool beingDragged { get; private set; }
	public bool isAlive { get; private set; }
	public bool onFloor { get; private set; }
	public bool isSpooked { get; protected set; }

	protected override void CustomAwake() {
		base.CustomAwake();
		m_InitRotation = transform.rotation;
		m_InitPosition = transform.position;
		name = name.Replace("(Clone)", string.Empty);
		// Reset fetches _mecanim and sets up the held, kinematic state, so it must run before
		// anything uses the animator.
		Reset();

		//now set the material
		if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData != null) {
			string spider = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species;
			MeshRenderer[] rendererList = GetComponentsInChildren<MeshRenderer>();
			SkinnedMeshRenderer[] skinnedList = GetComponentsInChildren<SkinnedMeshRenderer>();

			foreach(MeshRenderer rend in rendererList ) {
				rend.sharedMaterials = _ReplaceMats(rend.sharedMaterials, spider);
			}

			foreach(SkinnedMeshRenderer rend in skinnedList) {
				rend.sharedMaterials = _ReplaceMats(rend.sharedMaterials, spider);
			}

			//set scales here
			switch(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage) {
				case (int)SpiderData.SpiderLifeStages.Baby:
					transform.localScale *= 0.70F;
					break;
				case (int) SpiderData.SpiderLifeStages.Young:
					transform.localScale *= 0.85F;
					break;
			}
		}

		//sound
		if(dropSound != null) {
			// The AudioSource is added only when a drop clip is assigned. It plays on landing,
			// quieter and at a lower pitch.
			_dropAudio = gameObject.AddComponent<AudioSource>();
			_dropAudio.clip = dropSound;
			_dropAudio.playOnAwake = false;
			_dropAudio.loop = false;
			_dropAudio.minDistance = 12F;
			_dropAudio.maxDistance = 32F;
			_dropAudio.pitch = 0.65F;
			_dropAudio.volume = 0.25F;
		}
	}

	/// <summary>
	/// For each material slot, loads "Food2/PremiumMaterials/&lt;species&gt;/&lt;material name&gt;"
	/// and keeps the original wherever no match exists. It returns a new array of the same length.
	/// </summary>
	Material[] _ReplaceMats(Material[] original, string spider) {
		Material[] mats = new Material[original.Length];
		for(int i = 0; i < original.Length; ++i) {
			Material mat = Resources.Load("Food2/PremiumMaterials/" + spider + "/" + original[i].name, typeof(Material)) as Material;
			if(mat != null) {
				mats[i] = mat;
			} else {
				mats[i] = original[i];
			}
		}
		return mats;
	}

	protected override void CustomUpdate() {
		base.CustomUpdate();

		// Reset acts as a one-frame pulse: Reset sets it and the next update clears it.
		if(_mecanim.GetBool(_resetParamBool)) {
			_mecanim.SetBool(_resetParamBool, false);
		}

		// Living food does nothing here. Food that is dead or marked to die on landing takes the
		// dying branch.
		if(isAlive && !_deadOnLanding) {
		} else {
			//dying behaviors
			if(_killStruggle) {
				// Speed moves 2.5% of the way to zero each frame: 1 → 0.975 → 0.9506 and so on.
				_mecanim.speed = Mathf.Lerp(_mecanim.speed, 0F, 0.025F);
			}
		}

		if(_lockAnchor != null) {
			// Covers 25% of the remaining distance each frame.
			transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, 0.25F);
		}
	}

	protected override void DrawDebug() {
		base.DrawDebug();

		if(onFloor) {
			Util.DrawCircle(transform.position, spookRange, 16, Color.red);
		}
	}

	void OnCollisionEnter(Collision collision) {
		// Only falling, living food reacts. Held and landed food is kinematic without gravity, so
		// it never triggers Land here.
		if(gameObject.GetComponent<Rigidbody>().useGravity && isAlive) {
			if(collision.gameObject.CompareTag("Floor")) {
				Land();
				if(_dropAudio != null) {
					_dropAudio.Play();
				}
			}
		}
	}

	#region public methods
	/// <summary>
	/// OnSpookedStart runs only while isSpooked is false; the base class never sets isSpooked
	/// itself.
	/// </summary>
	public void Spook() {
		if(!isSpooked) {
			OnSpookedStart();
		}
	}

	/// <summary>
	/// Acts only while the food is held. It tells the controller to let go of the food, marks the
	/// food to die on landing, then calls OnShot.
	/// </summary>
	public void GetShot() {
		if(beingDragged) {
			DeliveryFoodController.instance.FoodStolen();
			_deadOnLanding = true;
			OnShot();
		}
	}
	
	/// <summary>
	/// Switches to dynamic physics with gravity, adds a small downward push in local space, runs
	/// OnDrop, then notifies the spider.
	/// </summary>
	public void Drop() {
		beingDragged = false;
		gameObject.GetComponent<Rigidbody>().isKinematic = false;
		gameObject.GetComponent<Rigidbody>().useGravity = true;
		gameObject.GetComponent<Rigidbody>().AddRelativeForce(-Vector3.up * 10F);

		_mecanim.SetBool(_droppedParamBool, true); 
		OnDrop();

		if(DeliverySpider.instance != null) {
			DeliverySpider.instance.FoodDropped(this);
		}
	}
	
	/// <summary>
	/// Freezes physics and sets y to 0 on both the transform and the rigidbody so they agree. The
	/// spider is notified before OnLanded, and a killing blow comes last.
	/// </summary>
	public void Land() {
		_mecanim.SetBool(_landedParamBool, true);
		gameObject.GetComponent<Rigidbody>().isKinematic = true;
		gameObject.GetComponent<Rigidbody>().useGravity = false;
		Vector3 fixedPosition = transform.position;
		fixedPosition.y = 0F;
		transform.position = fixedPosition;
		gameObject.GetComponent<Rigidbody>().position = fixedPosition;
		onFloor = true;

		if(DeliverySpider.instance != null) {
			DeliverySpider.instance.OnFoodLanded2(this);
		}

		OnLanded();

		if(_deadOnLanding) {
			KillingBlow();
		}
	}

	public void LockToSpider(Transform anchor) {
		_lockAnchor = anchor;
		transform.parent = _lockAnchor;
	}

	public void ReleaseLock() {
		Debug.Log ("Releasing lock.");
		_lockAnchor = null;
		transform.parent = null;
	}

	/// <summary>
	/// The point passed in is shifted by dragOffset before use. Both the rigidbody and the
	/// transform are moved.
	/// </summary>
	public void SetPosition(Vector3 position) {
		position -= dragOffset;
		gameObject.GetComponent<Rigidbody>().MovePosition(position);
		transform.position = position;
	}

	public void SetPredator(Transform newPredator) {
		_predator = newPredator;
	}
	#endregion

	#region Private and Protected methods
	/// <summary>
	/// Picks a random direction and a radius of up to 0.75 × range. With range 8 the radius is up
	/// to 6. When the spider is on or leaving the glass, the centre shifts 4 units sideways and x
	/// is halved, then MinToRange adjusts the result.
	/// </summary>
	protected Vector3 _GetRandomPosInRange() {
		Vector3 randomPos = (Quaternion.AngleAxis(UnityEngine.Random.value * 360F, Vector3.up) * (Vector3.forward * _ranger.range * UnityEngine.Random.value * 0.75F));
		Vector3 trans = _ranger.transform.position;

		//adjust the range a little if the spider is near the edge of the glass
		if(DeliverySpider.instance != null) {
			if(DeliverySpider.instance.roamState == DeliverySpider.FreeRoamState.OnGlassLeft ||
				DeliverySpider.instance.roamState == DeliverySpider.FreeRoamState.LeavingGlassRight) {
				trans -= Vector3.right * 4F;
				randomPos.x *= 0.5F;
			} else if(DeliverySpider.instance.roamState == DeliverySpider.FreeRoamState.OnGlassRight ||
			          DeliverySpider.instance.roamState == DeliverySpider.FreeRoamState.LeavingGlassLeft) {
				trans += Vector3.right * 4F;
				randomPos.x *= 0.5F;
			}
		}

		return _ranger.MinToRange(trans + randomPos);
	}
	#endregion

	/// <summary>
	/// Both position writes go to the same transform, so the food ends at position − dragOffset
	/// before it is locked to the spider's mouth and marked dead.
	/// </summary>
	public void ResumeAsDead(Vector3 position) {
		gameObject.GetComponent<Rigidbody>().useGravity = false;
		gameObject.GetComponent<Rigidbody>().isKinematic = true;
		gameObject.GetComponent<Rigidbody>().transform.position = position;
		transform.position = position - dragOffset;
		LockToSpider(DeliverySpider.instance.mouthAnchor);
		isAlive = false;
		Debug.Log ("DROPABLE FOOD: setting dead to true.");
		_mecanim.SetBool(_deadParamBool, true);

		OnResumeDead();
	}

	/// <summary>
	/// Marks the food dead and on the floor, freezes physics, then runs OnCapture.
	/// </summary>
	public void Capture() {
		onFloor = true;
		isAlive = false;
		gameObject.GetComponent<Rigidbody>().isKinematic = true;
		gameObject.GetComponent<Rigidbody>().useGravity = false;
		_mecanim.SetBool(_deadParamBool, true);
		OnCapture();
	}

	public void KillingBlow() {
		_killStruggle = true;
		OnKillingBlow();
	}

	/// <summary>
	/// Fetches the Animator from the children again, pulses Reset and clears Dropped and Landed.
	/// The food comes back alive, kinematic and held, so new food always starts out as if dragged.
	/// </summary>
	public void Reset() {
		_mecanim = GetComponentInChildren<Animator>();
		_mecanim.SetBool(_resetParamBool, true);
		_mecanim.SetBool(_droppedParamBool, false);
		_mecanim.SetBool(_landedParamBool, false);

		gameObject.GetComponent<Rigidbody>().useGravity = false;
		gameObject.GetComponent<Rigidbody>().isKinematic = true;

		isAlive = true;
		onFloor = false;
		_killStruggle = false;
		_deadOnLanding = false;

		beingDragged = true;
	}

	protected virtual void OnShot() { }
	protected virtual void OnDrop() { }
	protected virtual void OnResumeDead() { }
	/// <summary>
	/// Stores the game object name, with the clone suffix removed in Awake, as the spider data's
	/// food name.
	/// </summary>
	protected virtual void OnCapture() {
		SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodName = gameObject.name;
	}
	protected virtual void OnKillingBlow() { }
	protected virtual void OnLanded() { }
	protected virtual void OnSpookedStart() { }
	protected virtual void OnSpookedEnd() { }

	public virtual void LastChanceFlee() { }
}
