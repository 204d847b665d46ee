/*
 * Food that flies when dropped unstunned. It moves along an arc to a random viewport point in
 * front of the camera, lands "on glass" and wanders inside the middle of the view. Landing arms
 * its FlyingFoodTouchable and starts a timer after which the spider is made to catch it; OnCapture
 * and Knockout cancel that timer. A tap calls Knockout, which stuns the food and lets it fall
 * under physics. OnShot also stuns it, and stunned food drops instead of flying.
 */
using UnityEngine;

public class FlyingFood : DropableFood {
	public bool mothAlternatives;
	public AudioClip soundClip;

	/// <summary>
	/// Flight length in seconds of Time.deltaTime.
	/// </summary>
	private float _flightDuration = 0.75F;
	private Vector3 _wanderOffset;
	private Vector3 _velocity;

	/// <summary>
	/// Height of the arc at mid-flight in world units. SetTarget sets it to 0 for a straight
	/// flight.
	/// </summary>
	private float _arcScale = 1.75F;
	/// <summary>
	/// Largest roll in degrees while wandering at full horizontal speed.
	/// </summary>
	private float _thetaRange = 40F;

	private Quaternion _targetRotation;
	private float _flightTime;
	private Vector3 _arcDirection;

	bool _allowWander = true;

	bool _isWalking = false;

	FlyingFoodTouchable _touchable;

	Quaternion _stunnedRotation;

	AudioSource _audio;

	public bool isFlying { get; private set; }
	public bool isOnGlass { get; private set; }
	public bool isStunned { get; private set; }

	protected override void CustomAwake()
	{
		base.CustomAwake();
		m_InitPosition = transform.position;
		m_InitRotation = transform.rotation;

		isFlying = false;
		isStunned = false;

		if(soundClip != null) {
			_audio = gameObject.AddComponent<AudioSource>();
			_audio.clip = soundClip;
			_audio.loop = true;
			_audio.minDistance = 0.5F;
			_audio.maxDistance = 8F;
			// Each instance gets a pitch between 0.9 and 1.1 and loops from Awake.
			_audio.pitch = Random.Range(0.9F, 1.1F);
			_audio.Play();
		}
	}

	protected override void CustomStart () {
		_touchable = GetComponentInChildren<FlyingFoodTouchable>();
		if(_touchable != null) {
			_touchable.SetOwner(this);
			// The tap target stays off until the food lands on the glass.
			_touchable.Deactivate();
		}
	}

	// Update is called once per frame
	protected override void CustomUpdate () {
		base.CustomUpdate();

		if(isAlive) {
			if(isFlying) {
				// The position is a Hermite-eased lerp from the start to the target plus a sine
				// arc that is zero at both ends. At factor 0.5 the food is halfway along the line
				// and offset by the full _arcDirection.
				if(_flightTime < _flightDuration) {
					_flightTime += Time.deltaTime;
					//normalized time? then angle from previous position to destination gives us rotation, scaled by time too
					float factor = _flightTime / _flightDuration;
					Vector3 movePos = Vector3.Lerp(m_InitPosition, _target, Mathfx.Hermite(0F, 1F, factor)) + (_arcDirection * Mathf.Sin(factor * Mathf.PI));
					// For the first 75% of the flight the food faces its direction of travel;
					// after that it eases into the landing rotation.
					if(factor < 0.75F) {
						transform.rotation = Quaternion.LookRotation(movePos - transform.position, Vector3.up);
					} else {
						transform.rotation = Quaternion.Lerp (transform.rotation, _targetRotation, 0.125F);
					}
					transform.position = movePos;
					// Land sets y to 0, so the position and rotation are set to the exact target
					// afterwards.
					if(factor >= 1F) {
						isFlying = false;
						isOnGlass = true;
						Land();
						transform.position = _target;
						transform.rotation = _targetRotation;
						_velocity = Vector3.zero;
						if(_touchable != null) {
							_touchable.Activate();
						}
						// If the food is still uncaught 4.25 s after landing, the spider is made
						// to catch it.
						Invoke("_ForceJumpIfBugged", 4.25F);
					}
				}
			} else if(isOnGlass && _allowWander) {
				// Each frame adds 0.2 × a random force: x within ±moveSpeed and y within ±0.25 ×
				// moveSpeed, so the food drifts mostly sideways.
				Vector3 newForce = new Vector3(Random.Range(-moveSpeed, moveSpeed), Random.Range(-moveSpeed, moveSpeed) * 0.25F, 0F);
				//lerp towards the direction change, move in that direction
				_velocity += newForce * 0.2F;
				//keep within the vertical bounds of the view
				Vector3 p = Camera.main.WorldToViewportPoint(transform.position);
				// Keeps the food between 0.2 and 0.8 of the viewport by pointing the velocity
				// component back inward.
				if(p.y >= 0.8F) {
					_velocity.y = -Mathf.Abs(_velocity.y);
				} else if(p.y <= 0.2F) {
					_velocity.y = Mathf.Abs(_velocity.y);
				}

				//bounds check on X
				if(p.x >= 0.8F) {
					_velocity.x = -Mathf.Abs(_velocity.x);
				} else if(p.x <= 0.2F) {
					_velocity.x = Mathf.Abs(_velocity.x);
				}

				//if we're past the move speed vector, clamp to move speed.
				if(_velocity.magnitude > moveSpeed) {
					_velocity = Vector3.Normalize(_velocity) * moveSpeed;
				}
				//move forward along velocity vector
				transform.position += _velocity * Time.deltaTime;
				//rotate (lerp) towards heading
				float theta = _thetaRange * -(_velocity.x / moveSpeed);
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Quaternion.AngleAxis(theta, Camera.main.transform.forward) * Camera.main.transform.up, Camera.main.transform.forward), 0.125F);
			} else if(isStunned || _deadOnLanding) {
				//rotate a bit for flair
				if(mothAlternatives) {
					transform.rotation = Quaternion.Lerp(transform.rotation, _stunnedRotation, 0.25F);
				} else {
					transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, 0.25F);
				}
			}
		}
	}

	protected override void OnDrop() {
		base.OnDrop();
		// Stunned food, after a shot or a knockout, keeps the base falling physics; only unstunned
		// food takes flight.
		if(!isStunned) {
			//drop forward.
			gameObject.GetComponent<Rigidbody>().useGravity = false;
			gameObject.GetComponent<Rigidbody>().isKinematic = true;
			isFlying = true;

			Vector3 p = Camera.main.WorldToViewportPoint(transform.position);
			// The target lies 5 units from the camera, with x in 0.2–0.8 and y in 0.4–0.8 of the
			// viewport.
			_target = Camera.main.ViewportToWorldPoint(RandomViewportPos(0.2F));

			_flightTime = 0F;

			transform.rotation = Quaternion.LookRotation(Camera.main.transform.position - transform.position, Vector3.up);
			// The landing roll depends on the starting screen x: x = 0 gives −30°, 0.5 gives 0°
			// and 1 gives +30°.
			_targetRotation = Quaternion.LookRotation(Quaternion.AngleAxis(30F * ((p.x * 2F) - 1F), Camera.main.transform.forward) * Camera.main.transform.up, Camera.main.transform.forward);

			// The flight lerps from this point, so it must be the position at the moment of the
			// drop.
			m_InitPosition = transform.position;
			m_InitRotation = transform.rotation;

			// The arc bends down when the flight starts in the upper half of the screen and up
			// when it starts in the lower half.
			_arcDirection = Vector3.up * (p.y >= 0.5F ? -_arcScale : _arcScale);
		}
	}

	protected override void OnCapture() {
		base.OnCapture();

		if(_touchable != null) {
			_touchable.Deactivate();
		}
		
		if(_audio != null) {
			_audio.Stop();
		}

		// Food captured while not on the glass counts as stunned.
		if(!isOnGlass) {
			isStunned = true;
		}

		CancelInvoke("_ForceJumpIfBugged");
	}

	protected override void OnLanded() {
		base.OnLanded();
		if(isStunned) {
			if(_deadOnLanding) {
				_mecanim.SetBool(_deadParamBool, true);
			}
		}
	}

	/// <summary>
	/// Called from GetShot. It stuns the food, clears the offset, picks a random tumble (random
	/// yaw, 150° roll), then drops it; since the food is stunned, OnDrop skips the flight.
	/// </summary>
	protected override void OnShot() {
		base.OnShot();

		isStunned = true;
		dragOffset = Vector3.zero;
		_stunnedRotation = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * Quaternion.AngleAxis(150F, Vector3.forward);
		Drop();
	}

	private void _ForceJumpIfBugged() {
		DeliverySpider.instance._CatchFlyingOnScreen();
	}

	public void DisableTapResponse() { _touchable.enabled = false; }

	/// <summary>
	/// Returns the point a quarter of the way to the target. From (0,0,0) toward (4,0,0) that is
	/// (1,0,0).
	/// </summary>
	public Vector3 GetIntercept() {
		return transform.position + ((_target - transform.position) * 0.25F);
	}

	public void SetTarget(Vector3 pos, bool enableArc) {
		_target = pos;
		_arcScale = enableArc ? 1.75F : 0F;
	}

	/// <summary>
	/// Returns a vector in the xz-plane: each of x and z is in [0, scale] when onlyPositive is set,
	/// else in [−scale, scale].
	/// </summary>
	public Vector3 RandomVector3(float scale, bool onlyPositive) {
		if(onlyPositive) {
			return new Vector3(Random.value, 0F, Random.value) * scale;
		} else {
			return new Vector3(Random.value - 0.5F, 0F,  Random.value - 0.5F) * (scale * 2F);
		}
	}

	/// <summary>
	/// The y bound uses double padding at the bottom. z is the depth from the camera that
	/// ViewportToWorldPoint uses.
	/// </summary>
	public Vector3 RandomViewportPos(float padding) {
		return new Vector3(Random.Range(padding, 1F - padding), Random.Range(padding * 2F, 1F - padding), 5F);
	}

	public void Knockout() {
		// Ignored until a full flight time has passed, which includes food that has not yet flown.
		if(_flightTime < _flightDuration) {
			return;
		}

		if(DeliverySpider.instance != null) {
			DeliverySpider.instance.FlyingFoodStunned();
		}

		isStunned = true;
		isOnGlass = false;
		Drop();
		// Sends the food toward the world origin at 75% of its offset, with an upward y of 3. From
		// (4,2,0) that gives (−3,3,0), which is also set directly as the velocity.
		Vector3 punt = (-transform.position) * 0.75F;
		punt.y = 3F;
		dragOffset = Vector3.zero;
		gameObject.GetComponent<Rigidbody>().AddForce(punt, ForceMode.Force);
		gameObject.GetComponent<Rigidbody>().velocity = punt;
		_mecanim.SetBool(_movingParamBool, true);
		_stunnedRotation = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * Quaternion.AngleAxis(150F, Vector3.forward);
		if(_audio != null) {
			_audio.Stop();
		}

		SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.StunFlying);

		CancelInvoke("_ForceJumpIfBugged");
	}

	/// <summary>
	/// Stops the wandering; no shown code turns it back on.
	/// </summary>
	public void LockPosition() {
		_allowWander = false;
	}
}
