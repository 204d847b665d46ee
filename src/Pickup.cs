/*
 * Moves a collectible drop from spawn to removal. Init caches components, spawns a trail particle
 * system under the MainGame object and reads a fixed target position chosen by type. Push turns on
 * physics for an impulse launch, and CustomUpdate settles the drop once it stops moving. After
 * Collect, which a touch or a direct call triggers, CustomUpdate flies the drop to the target
 * while shrinking it, then destroys it. A separate countdown from initLife starts the Animation
 * when it runs out. Init must run before Push, CustomUpdate or Collect, because they use the
 * rigidbody and the lerp it sets up.
 */
using UnityEngine;
using FFPooledAudio;

public class Pickup : TouchableObject 
{
	public enum PickupType
	{
		XP,
		Gold,
		Gem,
	};

    /// <summary>
    /// Start point of the collection flight; set in Start and again in Collect, so the flight
    /// begins where the pickup was when collected.
    /// </summary>
    public Vector3                     _initialPosition;

	private Rigidbody                 _rigidBody;
	private bool                      _pickedUp = false;
	private LerpValueControl          _pickupLerp;
	private Vector3                   _initScale;

	public Collider                   secondaryCollider;
	public Transform                  shadowTransform;
	public PickupType                 pType;
	public AnimatedPickupSprites      innerSprites;

	ParticleSystem					  _particles;
	Vector3							  _targetPosition;

	/// <summary>
	/// Radius of the red circle drawn by DrawDebug; nothing else in this class reads it.
	/// </summary>
	private float					_pickupRange = 3.0f;

	/// <summary>
	/// Compared against 0.5 while the Animation plays, to show or hide the child billboard.
	/// </summary>
	public float visibility = 1.0f;

	public bool targetedForPickup;

	[HideInInspector]
	public bool						timerActive = true;

	GameObject						_player;

	/// <summary>
	/// Seconds before the Animation plays; 0 or less means the countdown never runs.
	/// </summary>
	public float					initLife = 0.0f;

	float							_lifeRemaining;
	Animation						_anim;
	Billboard						_childBillboard;
	AudioSource						_audio;

	void Start()
	{
		_initialPosition = transform.position;
	}

	protected override void CustomAwake()
	{
		base.CustomAwake();

		_audio = GetComponent<AudioSource>();
	}

	public void Init()
	{
		_rigidBody = GetComponent<Rigidbody>();
		_childBillboard = GetComponentInChildren<Billboard>();

		// Starts kinematic with no gravity, so it stays put until Push hands it to physics.
		_rigidBody.useGravity = false;
		_rigidBody.isKinematic = true;

		_anim = GetComponent<Animation>();

		_particles = GameObject.Instantiate(Resources.Load("Pickups/ParticleTrailXP", typeof(ParticleSystem))) as ParticleSystem;
		_particles.transform.parent = GameObject.FindWithTag("MainGame").transform;

		// The target is read once here, so moving the target objects later does not change where
		// this pickup flies.
		switch (pType)
		{
			case PickupType.Gold:
			case PickupType.Gem:
				_targetPosition = GameObject.Find("PickupTargetCurrency").transform.position;
			break;

			case PickupType.XP:
				_targetPosition = GameObject.Find("PickupTargetXP").transform.position;
			break;
		}

		if (innerSprites != null)
			innerSprites.SetTextureType(pType);

		_pickupLerp = new LerpValueControl(0.5f);

		_lifeRemaining	= initLife;
		_player			= GameObject.FindGameObjectWithTag("Player");

		// Integer Random.Range excludes the upper bound, so the start frame is 0 to 15 and pickups
		// next to each other are not in step.
		innerSprites.frameOffset	= Random.Range(0, 16);
	}

	public void Push(Vector3 force)
	{
		_rigidBody.useGravity = true;
		_rigidBody.isKinematic = false;
		_rigidBody.AddRelativeForce(force, ForceMode.Impulse);
	}

	protected override void CustomUpdate()
	{
		base.CustomUpdate();

        // Gravity is on only between Push and landing, so this branch covers the launched flight.
        if (_rigidBody.useGravity)
        {
            // A speed under 0.00001 counts as landed: the secondary collider takes over, the main
            // collider is disabled and physics is frozen again.
            if (_rigidBody.velocity.magnitude < 0.00001f)
            {
                secondaryCollider.GetComponent<Collider>().enabled = true;

                _rigidBody.useGravity = false;
                _rigidBody.isKinematic = true;
                GetComponent<Collider>().enabled = false;
            }
            else
            {
                Vector3 shadowTransformPosition = shadowTransform.position;
                // Keeps the shadow at y = 0.01 under the pickup while it falls.
                shadowTransformPosition.y = 0.01f;
                shadowTransform.position = shadowTransformPosition;
            }
        }
		else if (_pickedUp)
		{
			_pickupLerp.Update(Time.deltaTime);

			// Position moves linearly, but scale uses sin(value·π/2), so it shrinks faster early
			// on; at value 0.5 the scale is about 1 − 0.707 = 29% of the start.
			transform.position 	= Vector3.Lerp(_initialPosition, _targetPosition, _pickupLerp.value);
			transform.localScale = Vector3.Lerp(_initScale, Vector3.zero, Mathf.Sin(_pickupLerp.value * (Mathf.PI / 2.0f)));

			if (_particles != null)
			{
				_particles.transform.position = transform.position;
			}

			// Once the lerp reaches exactly 1, Suicide removes the pickup and its trail 0.75 s
			// later.
			if (_pickupLerp.value == 1.0f)
			{
				Invoke("Suicide", 0.75f);
			}
		}

		// The countdown runs only while life is positive and timerActive is set; Hide clears
		// timerActive. When life crosses zero, the Animation plays.
		if (_lifeRemaining > 0.0f && timerActive == true)
		{
			_lifeRemaining -= Time.deltaTime;

			if (_lifeRemaining <= 0.0f)
			{
				_anim.Play();
			}
		}
		else if (_anim.isPlaying == true)
		{
			// Reached when the countdown is not running; the activeInHierarchy checks avoid
			// setting the same state every frame.
			if (visibility >= 0.5f && _childBillboard.gameObject.activeInHierarchy == false)
			{
				_childBillboard.gameObject.SetActive(true);
			}
			else if (visibility < 0.5f && _childBillboard.gameObject.activeInHierarchy == true)
			{
				_childBillboard.gameObject.SetActive(false);
			}
		}
	}

	protected override void DrawDebug()
	{
		base.DrawDebug();

		Util.DrawCircle(transform.position, _pickupRange, 8, Color.red);
	}

	public override void ReactToTouch(RaycastHit touch, Ray sourceRay)
	{
		base.ReactToTouch(touch, sourceRay);
		
		Collect();
	}
	
	/// <summary>
	/// Gravity must be off here, or CustomUpdate would stay in the landing branch instead of the
	/// flight. Disabling the collider stops further raycast hits, and the position and scale
	/// captured here are the lerp's start values.
	/// </summary>
	public void Collect()
	{

		if (_particles != null)
		{
			_particles.transform.position = transform.position + (Vector3.up * 0.5f);
			_particles.Simulate(0.01f);
			_particles.Play();
		}
		
		_rigidBody.useGravity 	= false;
		_rigidBody.isKinematic 	= true;
		GetComponent<Collider>().enabled = false;

		_initialPosition = transform.position;

		_pickupLerp.Trigger(0.0f);

		_pickedUp = true;
		_initScale = transform.localScale;

		shadowTransform.gameObject.SetActive(false);
		
		SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("UISounds", "Sparkle");
	}
	
	/// <summary>
	/// The trail is parented to MainGame, not to the pickup, so it has to be destroyed separately.
	/// </summary>
	public void Suicide()
	{
		if (_particles != null)
		{
			Destroy(_particles.gameObject);
		}
		
		Destroy(gameObject);
	}

	/// <summary>
	/// Hides the visuals and pauses the life countdown; Show undoes all three changes.
	/// </summary>
	public void Hide()
	{
		shadowTransform.gameObject.SetActive(false);
		innerSprites.gameObject.SetActive(false);
		timerActive = false;
	}

	public void Show()
	{
		shadowTransform.gameObject.SetActive(true);
		innerSprites.gameObject.SetActive(true);
		timerActive = true;
	}

	void OnCollisionEnter(Collision other)
	{
		if (_audio != null)
		{
			// Volume is half the impact speed, clamped to 1; for example, 1.2 units/s gives 0.6,
			// and 2 or more gives full volume.
			_audio.volume = Mathf.Clamp01(_rigidBody.velocity.magnitude * 0.5f);
			_audio.Play();
		}
	}
}
