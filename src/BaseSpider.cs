using System;
using System.Collections;
using System.Collections.Generic;
using FFPooledAudio;
using UnityEngine;

public class BaseSpider : TouchableObject
{

    public enum State
    {

        Reveal = 0,
        Idle = 1,
        Walking = 2,
        Jumping = 3,
        Aggro = 4,
        Eating = 5,
        Other = 6

    }


    public enum AggressionState
    {

        None = 0,
        Deffensive = 1,
        Aggressive = 2,
        Pounce = 3

    }

    public enum SpecialIdleAnims
    {
        MexicanWave,
        Backflip,
        DanceSpin,
        FrontRoll,
        Refusal,
        WetShake,
        TRUSpin,
    }

    /// <summary>
    /// Number of pooled footstep AudioSources created in CustomAwake. TriggerFootstep cycles
    /// through them in turn, so up to eight footstep sounds can overlap before the oldest one is
    /// cut off.
    /// </summary>
    public const int m_MAX_FOOTSTEPS = 8;

    /// <summary>
    /// Besides scaling a small species, this value also serves as the dot-product limit in
    /// TriggerJump and as the delay in seconds before the chomp sound in _ChompDelay.
    /// </summary>
    public const float m_SMALL_SCALE = 0.75f;

    public const float m_MEDIUM_SCALE = 1f;

    public const float m_LARGE_SCALE = 1.25f;

    /// <summary>
    /// Life-stage multipliers, applied in InitWithBundle on top of the species size. For example, a
    /// LARGE juvenile ends up at 1.25 * 0.85 = 1.0625.
    /// </summary>
    public const float m_SLING_SCALE = 0.7f;

    public const float m_JUVENILE_SCALE = 0.85f;

    public const float m_ADULT_SCALE = 1f;

    /// <summary>
    /// This field is static and InitWithBundle overwrites it from the temperament, so initialising
    /// one spider changes the fast and normal speeds used by every instance.
    /// </summary>
    public static float m_FAST_SPEED = 5f;

    public static float m_NORMAL_SPEED = 1f;

    /// <summary>
    /// A turn of at least this many degrees makes SetTarget and SetHeadingTarget jump round instead
    /// of walking into the turn. The Idle proximity check also uses it to split "in front" from
    /// "behind".
    /// </summary>
    protected static float ANGLE_JUMP_THRESHOLD = 90f;

    /// <summary>
    /// _UpdateRotation only turns the transform when the velocity is longer than this, so
    /// LookRotation is never fed a zero-length vector.
    /// </summary>
    protected const float m_MIN_ACTIONABLE_VELOCITY = 0.0001f;

    /// <summary>
    /// Walking ends in EnterIdle once the spider is within this distance of m_TargetPosition,
    /// unless it is still turning on the spot.
    /// </summary>
    protected const float SNAP_THRESHOLD = 0.025f;

    /// <summary>
    /// Headings further off than this many degrees are corrected with _TurnOnSpot before any
    /// forward motion or aggro state starts.
    /// </summary>
    protected const float ANGLE_TO_TARGET_THRESHOLD = 2.5f;

    /// <summary>
    /// When _allowAggroTurn is false, an aggro target more than 50 degrees off the heading ends
    /// aggro through CalmDown. The same angle is drawn as the red wedge in DrawDebug.
    /// </summary>
    protected const float ANGLE_TO_AGGRO_TARGET = 50f;

    /// <summary>
    /// A value of 1 makes the Mathf.Lerp calls return their target directly. The same value is also
    /// the jump coroutine's duration in seconds.
    /// </summary>
    protected const float ANIM_LERP = 1;

    /// <summary>
    /// Each frame the animator direction parameter moves 7% of the remaining gap toward its goal,
    /// so it eases rather than snaps.
    /// </summary>
    protected const float DIRECTION_ANIM_LERP = 0.07f;

    /// <summary>
    /// Seconds that make up one escalation window. RespondToUser compares _tierResponseTimer
    /// against this value and against zero to choose between Defensive, Aggressive and Pounce.
    /// </summary>
    protected const int TIER_3_RESPONSE_TIME = 5;

    /// <summary>
    /// Shared by all spiders. When set, rotations and headings use the transform's own up and
    /// forward instead of the world axes.
    /// </summary>
    public static bool UseLocalUpVector;

    /// <summary>
    /// When set, SetTarget and SetHeadingTarget rotate instantly toward the heading instead of
    /// turning on the spot or jumping.
    /// </summary>
    public static bool AllowAutoSnap;

    /// <summary>
    /// When set, walking skips the angle update and rotation, and _UpdateRotation keeps the
    /// vertical part of the velocity.
    /// </summary>
    public static bool ignoreAngles;

    public bool paused;

    public bool reveal;

    /// <summary>
    /// Length of _velocity after each steering step. The actual distance moved per frame is further
    /// scaled by speedPercent, _speedModifier, species size and local scale.
    /// </summary>
    public float maxSpeed;

    /// <summary>
    /// Turning rate in degrees per second for _TurnOnSpot, multiplied by _speedModifier.
    /// </summary>
    public float maxTurn;

    /// <summary>
    /// Holds the Animator and the mesh children. While it is inactive, CustomUpdate returns early
    /// and DecorateIdle leaves the animator alone.
    /// </summary>
    public Transform m_PrimaryChild;

    /// <summary>
    /// Captured in CustomAwake. Both random wandering and the bail-out flee point are placed around
    /// this position.
    /// </summary>
    public Vector3 m_InitPosition;

    /// <summary>
    /// Compared against the distance to the target in _CheckForProximConditions: within
    /// defensiveDistance an idle spider turns defensive, and beyond it a defensive one calms down.
    /// </summary>
    public float defensiveDistance;

    /// <summary>
    /// Inside this distance a defensive spider escalates to aggressive, and beyond it an aggressive
    /// one drops back to defensive. It is also the horizontal radius for reacting to a target from
    /// behind.
    /// </summary>
    public float aggressiveDistance;

    /// <summary>
    /// An aggressive spider whose target comes within this distance flees to a random point
    /// wanderRange.y away from m_InitPosition.
    /// </summary>
    public float bailDistance;

    /// <summary>
    /// x is the minimum and y the maximum wander radius used by SelfSetWanderTarget. y alone is the
    /// flee radius.
    /// </summary>
    public Vector2 wanderRange;


    /// <summary>
    /// TriggerFootstep plays nothing unless this is true.
    /// </summary>
    [HideInInspector]
    public bool playAudio;

    public SpiderDataBundle m_ActiveDataBundle;

    [SerializeField]
    private SkinnedMeshRenderer overrideRenderer;

    [SerializeField]
    private AudioClip footstepAudio;

    /// <summary>
    /// Called once when _ActAfterJump finishes and then cleared. If it is null at that point, the
    /// jump ends in EnterIdle.
    /// </summary>
    public Action OnJumpEnd;

    /// <summary>
    /// Countdown to the next idle decoration. DecorateIdle resets it to a random 10 to 15 seconds.
    /// </summary>
    private float _idleDecorationTimer;

    private Vector3 _toCam;

    private float _randomResponseTimer;

    /// <summary>
    /// Created or reset on every poke and set to null otherwise. CustomUpdate calls CalmDown once
    /// more than 20,000,000 ticks have passed since the last reset.
    /// </summary>
    private TickTimer _responseCalmDownTimer;

    /// <summary>
    /// The spider's forward at jump start. _ActAfterJump rotates from this heading toward
    /// m_TargetHeading.
    /// </summary>
    private Vector3 _initJumpHeading;

    private State _previousState;

    private float _postJumpSpeed;

    private bool _jumping;

    private bool _turningOnTheSpot;

    /// <summary>
    /// Written by _UpdateAngleToHeading. In world-up mode it is a signed angle between -180 and
    /// 180; in local-up mode it comes from Quaternion.Angle and is between 0 and 180.
    /// </summary>
    protected float _angleToTarget;

    protected float _idleTimer;

    /// <summary>
    /// Range in seconds for the random idle pause before the spider wanders on its own.
    /// </summary>
    protected float _idleTimerMin = 2f;

    protected float _idleTimerMax = 5f;

    protected Vector3 _steering;

    protected Vector3 _velocity;

    protected Animator m_Mecanim;

    protected MecanimEvents m_MecanimEvents;

    protected bool _allowDecoration;

    /// <summary>
    /// Set and cleared by the Walking animator state events. _StateBehaviourWalking does nothing
    /// until the animator has actually entered Walking.
    /// </summary>
    protected bool _inWalkingState;

    protected bool _isSpecialIdling;

    protected bool _isIdle;

    protected SphereCollider m_ColliderAsSpehere;

    /// <summary>
    /// Copy of the inspector threshold taken at awake, before anything can change it.
    /// </summary>
    protected float _defaultTargetDistThreshold;

    protected Material m_DiffuseMaterial;

    protected Material m_HairMaterial;

    protected SkinnedMeshRenderer m_SkinnedMeshRenderer;

    protected Vector3 m_TargetHeading;

    /// <summary>
    /// Counts down by real seconds in CustomUpdate. Its value when the spider is poked picks the
    /// escalation tier.
    /// </summary>
    protected float _tierResponseTimer;

    protected float _aggroTimer;

    protected bool _highAngle;

    /// <summary>
    /// Chooses the aggro behaviour: when true the spider turns toward its target, and when false it
    /// calms down once the target leaves the 50 degree cone.
    /// </summary>
    protected bool _allowAggroTurn;

    private float _idleDecorationMin = 10f;

    private float _idleDecorationMax = 15f;

    private bool _specialAnimRewardable = false;

    /// <summary>
    /// Matched against exact upper-case strings in InitWithBundle to pick speeds. An unknown or
    /// null value leaves the static speeds unchanged.
    /// </summary>
    private string m_SpeciesTemper;

    public float steeringStrength = 0.5f;

    /// <summary>
    /// Inside this distance of the target the spider slows down instead of speeding up. When it
    /// reaches zero speed it goes idle and fires _OnTargetReached.
    /// </summary>
    public float m_TargetDistanceThreshold = 1f;

    /// <summary>
    /// Change in speedPercent per second. At 1, going from standing to full speed or back takes one
    /// second.
    /// </summary>
    public float accelFactor = 1f;

    public bool autoProximChecks = true;

    public bool autoWander = true;

    protected AudioSource[] _audioSources;
    /// <summary>
    /// Sixteen slots filled by SetupFeet. CustomUpdate re-enables each foot's collider every frame.
    /// </summary>
    private SpiderFeet[] _feet;
    /// <summary>
    /// Used first by SetupFeet as the write cursor into _feet, then reset to 0 and reused as the
    /// round-robin index into _audioSources.
    /// </summary>
    private int _audioIdx;
    /// <summary>
    /// The eased speed actually applied to movement. _targetSpeedMod holds the goal that
    /// CustomUpdate moves this value toward.
    /// </summary>
    private float _speedModifier = 1f;

    private float _targetSpeedMod = 1f;

    /// <summary>
    /// Negative means inactive. Set to 0.25 by PerformSpecial and counted down in CustomUpdate,
    /// during which IsCurrentIdleSpecial reports true.
    /// </summary>
    private float _specialIdleDelay = -1f;

    /// <summary>
    /// Hashed animator parameter and state names. Each string must match the animator controller
    /// exactly, or the Set and Get calls affect nothing.
    /// </summary>
    protected int _revealParamBool = Animator.StringToHash("reveal");

    protected int _speedParamFloat = Animator.StringToHash("speed");

    protected int _walkingParamBool = Animator.StringToHash("walking");

    protected int _directionParamFloat = Animator.StringToHash("direction");

    protected int _idleTypeParamFloat = Animator.StringToHash("idleType");

    protected int _idleDecorateParamBool = Animator.StringToHash("decorateIdle");

    protected int _defensiveParamFloat = Animator.StringToHash("defensiveType");

    protected int _aggressiveTypeParamFloat = Animator.StringToHash("aggressiveType");

    protected int _aggressiveParamBool = Animator.StringToHash("aggressive");

    protected int _defensiveParamBool = Animator.StringToHash("defensive");

    protected int _pounceParamBool = Animator.StringToHash("pounce");

    protected int _eatingParamBool = Animator.StringToHash("eating");

    protected int _jumpingDirParamFloat = Animator.StringToHash("jumpDir");

    protected int _moltingParamBool = Animator.StringToHash("Molting");

    protected int _jumpingParamBool = Animator.StringToHash("jumping");

    protected int _twitchParamBool = Animator.StringToHash("Twitch");

    protected int _twitchTypeParamInt = Animator.StringToHash("TwitchType");

    protected int _jumpCurveParamFloat = Animator.StringToHash("JumpCurve");

    protected int _idleStateNameHash = Animator.StringToHash("Base Layer.IdleState");

    protected int _walkingStateNameHash = Animator.StringToHash("Base Layer.Walking");

    protected int _leapParamBool = Animator.StringToHash("Leap");

    protected int _leapCurveFloat = Animator.StringToHash("LeapCurve");

    protected int _dropParamBool = Animator.StringToHash("dropping");

    protected int _specialIdleParamBool = Animator.StringToHash("SpecialIdle");

    protected int _specialIdleTypeParamFloat = Animator.StringToHash("SpecialIdleType");


    /// <summary>
    /// Changed only through SetAgrressionState. None means no aggro response is active.
    /// </summary>
    public AggressionState currentAggroState
    {
        get;
        private set;
    }

    public Transform currentAggroTarget
    {
        get;
        private set;
    }


    public State currentState
    {
        get;
        protected set;
    }

    public Vector3 m_TargetPosition
    {
        get;
        protected set;
    }

    /// <summary>
    /// Normalised forward speed from 0 to 1, ramped by _Accelerate and _Decelerate and zeroed when
    /// a spot turn lines up.
    /// </summary>
    public float speedPercent
    {
        get;
        private set;
    }

    /// <summary>
    /// Raised to at least 1 in CustomAwake, then recomputed in InitWithBundle from the species size
    /// and life stage.
    /// </summary>
    public float m_SpeciesSize
    {
        get;
        protected set;
    }


    #region Property Overrides

    /// <summary>
    /// The setter only stores the goal, and the getter returns the eased current value. Reading
    /// straight after writing therefore returns the old speed until CustomUpdate catches up.
    /// </summary>
    [HideInInspector]
    public float speedModifier
    {
        get
        {
            return _speedModifier;
        }
        set
        {
            _targetSpeedMod = value;
        }
    }

    #endregion //Property Overrides


    #region MonoBehavior Methods

    /// <summary>
    /// Picks normal or fast speed with equal odds, then a point at a random angle around the up
    /// axis and a random radius within wanderRange around m_InitPosition. For example, with world
    /// up, an angle of 90 degrees and a radius of 3, forward (0,0,1) rotates to (1,0,0), giving
    /// m_InitPosition + (3,0,0).
    /// </summary>
    protected virtual void SelfSetWanderTarget()
    {
        speedModifier = UnityEngine.Random.value > 0.5f ? m_NORMAL_SPEED : m_FAST_SPEED;
        SetTarget(m_InitPosition
                  // dont use the object heading for this, use world space
                  + Quaternion.AngleAxis(UnityEngine.Random.value * 360f, UseLocalUpVector ? transform.up : Vector3.up) *
                  // dont use the object heading for this, use world space
                  ((UseLocalUpVector ? transform.forward : Vector3.forward)
                   * UnityEngine.Random.Range(wanderRange.x, wanderRange.y)));
    }

    // Use this for initialization
    protected override void CustomAwake()
    {
        // The Animator must be fetched from m_PrimaryChild before DecorateIdle runs further down,
        // because DecorateIdle writes animator parameters.
        base.CustomAwake();

        m_InitPosition = gameObject.transform.position;

        if (m_Collider == null)
        {
            m_Collider = transform.GetComponent<Collider>();
        }

        m_ColliderAsSpehere = m_Collider as SphereCollider;
        m_Mecanim = m_PrimaryChild.GetComponent<Animator>();
        m_TargetPosition = m_InitPosition;
        m_TargetHeading = transform.forward;
        _defaultTargetDistThreshold = m_TargetDistanceThreshold;
        // A spider with reveal set starts in Reveal, which has no per-frame behaviour, until
        // OnBaseLayerRevealEnd moves it to idle.
        currentState = reveal ? State.Reveal : State.Idle;

        // Takes the first direct child that has a SkinnedMeshRenderer. A serialized
        // overrideRenderer, when assigned, replaces it.
        foreach (Transform childTransform in m_PrimaryChild)
        {
            SkinnedMeshRenderer meshRenderer = childTransform.GetComponent<SkinnedMeshRenderer>();
            if (meshRenderer != null)
            {
                m_SkinnedMeshRenderer = meshRenderer;
                break;
            }
        }

        if (null != overrideRenderer)
            m_SkinnedMeshRenderer = overrideRenderer;

        // Registers the animator states whose start and end events are wanted. The
        // OnBaseLayer…Start and …End handlers below are named after these state paths.
        m_MecanimEvents = gameObject.AddComponent<MecanimEvents>();
        m_MecanimEvents.animator = m_Mecanim;
        m_MecanimEvents.AddStateForEvents("Base Layer.Reveal");
        m_MecanimEvents.AddStateForEvents("Base Layer.Walking");
        m_MecanimEvents.AddStateForEvents("Base Layer.Eating.FeedingChomp");
        m_MecanimEvents.AddStateForEvents("Base Layer.AggressiveState.Pounce");
        m_MecanimEvents.AddStateForEvents("Base Layer.IdleStateMachine.MainIdle");
        m_MecanimEvents.AddStateForEvents("Base Layer.IdleStateMachine.IdleDecoration");
        //We have to manually add these states due to the structure of our animator:
        //http://forum.unity3d.com/threads/mecanim-no-animation-events-while-transitioning.139971/
        m_MecanimEvents.AddStateForEvents("Base Layer.Jump");
        m_MecanimEvents.AddStateForEvents("Base Layer.Shoot");
        //Special Layer Events
        m_MecanimEvents.AddStateForEvents("Base Layer.Specials");
        // Picks a random idle type and arms the 10 to 15 second decoration timer.
        DecorateIdle(-1);

        currentAggroState = AggressionState.None;

        _audioIdx = 0;
        // The array has room for 16 feet. SetupFeet begins writing at index 0 because _audioIdx
        // was just zeroed.
        _feet = new SpiderFeet[8 * 2];
        SetupFeet(m_PrimaryChild);

        // Save Footstep material for audio purposes if our game controller has one
        _audioSources = new AudioSource[m_MAX_FOOTSTEPS];

        // A custom footstep clip from the game controller's bundle replaces the serialized clip.
        // This has to happen before the sources below copy the clip.
        if (SingletonMonoBehaviour<GameController>.Instance.m_Bundle != null && SingletonMonoBehaviour<GameController>.Instance.m_Bundle.m_CustomFootstep != null)
        {
            footstepAudio = SingletonMonoBehaviour<GameController>.Instance.m_Bundle.m_CustomFootstep;
        }

        for (int i = 0; i < m_MAX_FOOTSTEPS; i++)
        {
            _audioSources[i] = gameObject.AddComponent<AudioSource>();
            _audioSources[i].clip = footstepAudio;
            _audioSources[i].playOnAwake = false;
            _audioSources[i].minDistance = 5f;
            _audioSources[i].maxDistance = 64f;
        }

        // Resets the shared index after SetupFeet advanced it, so footstep audio starts at the
        // first source however many feet were found.
        _audioIdx = 0;
        // Floors the size at 1 so a spider that never receives InitWithBundle still moves;
        // movement is multiplied by this size.
        if (m_SpeciesSize < m_MEDIUM_SCALE)
        {
            m_SpeciesSize = m_MEDIUM_SCALE;
        }
    }

    // Update is called once per frame
    protected override void CustomUpdate()
    {
        // While the primary child is inactive, nothing below runs, including all the timers.
        base.CustomUpdate();

        if (!m_PrimaryChild.gameObject.activeInHierarchy)
        {
            return;
        }

        // Eases the speed toward its goal by 12.5% of the gap each frame and snaps once within
        // 0.1. Going from 1 toward 5, it reads 1.5, then 1.9375, and so on.
        if (Mathf.Abs(_speedModifier - _targetSpeedMod) < 0.1f)
        {
            _speedModifier = _targetSpeedMod;
        }
        else
        {
            _speedModifier = Mathf.Lerp(_speedModifier, _targetSpeedMod, 0.125f);
        }
        
        // Falls back to normal speed if the easing ever produces NaN or infinity, so movement and
        // the animator speed stay finite.
        if (float.IsNaN(_speedModifier) || float.IsInfinity(_speedModifier))
        {
            _targetSpeedMod = 1;
            _speedModifier = 1;
        }

        // The decoration countdown runs only while _allowDecoration is set. When it expires,
        // DecorateIdle plays a decoration and rearms the timer.
        if (_idleDecorationTimer > 0 && _allowDecoration)
        {
            _idleDecorationTimer -= Time.deltaTime;
            if (_idleDecorationTimer <= 0)
            {
                DecorateIdle();
            }
        }

        // Reveal, Eating and Other have no case here, so no per-frame behaviour runs in those
        // states.
        switch (currentState)
        {
            case State.Idle:
                _StateBehaviourIdle();
                break;

            case State.Walking:
                _StateBehaviourWalking();
                break;

            case State.Aggro:
                _StateBehaviourAggro();
                break;

            case State.Jumping:
                _StateBehaviourJumping();
                break;
        }

        if (_specialIdleDelay > 0)
        {
            _specialIdleDelay -= Time.deltaTime;
            if (_specialIdleDelay <= 0)
            {
                _specialIdleDelay = -1;
            }
        }

        // Automatic calm-down after a long stretch with no new poke. RespondToUser restarts this
        // timer on each poke.
        if (_responseCalmDownTimer != null && _responseCalmDownTimer.TicksSinceLastReset() > 20 * 1000 * 1000)
        {
            CalmDown();
        }

        if (_tierResponseTimer > 0)
        {
            _tierResponseTimer -= Time.deltaTime;
        }

        // NOTE: enable feet colliders every update because they are disabled when they touch
        //   a surface in SpiderFeet.OnCollisionEnter. Unity3d collider-on-collider physics
        //   are very very bad when applied to feet + ground.
        if (_feet != null && _feet.Length > 0)
        {
            // Empty slots in the 16-entry array, and feet without a collider, are skipped.
            foreach (SpiderFeet foot in _feet)
            {
                if (foot == null || foot.sphereCollider == null)
                {
                    continue;
                }

                if (!foot.sphereCollider.enabled)
                {
                    foot.ForceEnable();
                }
            }
        }
    }
    protected override void CustomLateUpdate()
    {
        base.CustomLateUpdate();
    }

    protected override void DrawDebug()
    {
        base.DrawDebug();

        // Green circle: the slow-down radius around the walk target. Yellow, orange and red
        // circles: the defensive, aggressive and bail radii.
        if (currentState == State.Walking)
        {
            Util.DrawCircle(m_TargetPosition, m_TargetDistanceThreshold, 32, Color.green);
        }

        Util.DrawLine(transform.position, m_TargetHeading * 5, Color.magenta);

        Util.DrawLine(transform.position, Quaternion.AngleAxis(ANGLE_TO_AGGRO_TARGET, Vector3.up) * transform.forward * 3, Color.red);

        Util.DrawLine(transform.position, Quaternion.AngleAxis(-ANGLE_TO_AGGRO_TARGET, Vector3.up) * transform.forward * 3, Color.red);

        Util.DrawCircle(transform.position, defensiveDistance, 32, Color.yellow);

        Util.DrawCircle(transform.position, aggressiveDistance, 32, new Color(1, 0.4f, 0));

        Util.DrawCircle(transform.position, bailDistance, 32, Color.red);
    }

    #endregion //MonoBehavior Methods

    #region Public Methods

    /// <summary>
    /// Needs CustomAwake to have filled _audioSources first.
    /// </summary>
    public void StopAllAudio()
    {
        for (int i = 0; i < _audioSources.Length; i++)
        {
            _audioSources[i].Stop();
        }
    }

    /// <summary>
    /// Prevent overriding idles until this one has completed.
    /// </summary>
    /// <returns><c>true</c> if this instance is current idle special; otherwise, <c>false</c>.</returns>
    public bool IsCurrentIdleSpecial()
    {
        // Also true during the 0.25 second lead-in that PerformSpecial sets, before the animator
        // flag has been consumed.
        return _isSpecialIdling || _specialIdleDelay > 0;
    }

    /// <summary>
    /// Forces Idle without calling _ChangeState, so _previousState is left as it was.
    /// OnBaseLayerSpecialsStart clears the SpecialIdle flag, and OnBaseLayerSpecialsEnd clears
    /// _isSpecialIdling and may grant the reward.
    /// </summary>
    public void PerformSpecial(SpecialIdleAnims anim, bool rewardable = false)
    {
        _isSpecialIdling = true;
        _isIdle = true;

        currentState = State.Idle;
        // The enum's declaration order gives the float value the animator sees: MexicanWave is 0
        // and TRUSpin is 6.
        m_Mecanim.SetFloat(_specialIdleTypeParamFloat, (int)anim);
        m_Mecanim.SetBool(_specialIdleParamBool, true);
        m_Mecanim.SetBool(_walkingParamBool, false);
        // We add a delay before setting the animator, to avoid clipping
        // between walking-idle anims
        _specialIdleDelay = 0.25f;
        _specialAnimRewardable = rewardable;

        // Backflips and forward rolls increment a cloud counter, and the new total is passed to
        // the matching 100-count challenge.
        switch (anim)
        {
            case SpecialIdleAnims.Backflip:
                int bfCount = (int)SingletonMonoBehaviour<User>.Instance.IncrementSettingCloud("Backflips", 1);
                SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.Backflip_100, bfCount);
                break;
            case SpecialIdleAnims.FrontRoll:
                int frCount = (int)SingletonMonoBehaviour<User>.Instance.IncrementSettingCloud("ForwardRolls", 1);
                SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.ForwardRoll_100, frCount);
                break;
        }
    }

    public void SkipReveal()
    {
        m_Mecanim.SetBool(_revealParamBool, false);
    }

    public virtual void InitWithBundle(SpiderDataBundle lBundle)
    {
        Debug.Log("Init with bundle started.");
        // The bundle is stored even when it is null. Nothing after this point runs in that case.
        m_ActiveDataBundle = lBundle;

        if (lBundle == null)
        {
            Debug.Log("Unable to intialize spider with null bundle.");
            return;
        }

        m_DiffuseMaterial = lBundle.m_BodyMaterialOverride;
        m_HairMaterial = lBundle.m_HairMaterialOverride;

        // Generic materials are used only when the bundle supplies neither override. Because these
        // loaded materials are not cloned, the textures set below are written into the loaded
        // Material objects themselves.
        if (m_DiffuseMaterial == null && m_HairMaterial == null)
        {
            // Don't clone the materials, since that's what was causing memory allocations
            m_DiffuseMaterial = Resources.Load<Material>("Spiders/Generic/SpiderDiffuse");
            m_HairMaterial = Resources.Load<Material>("Spiders/Generic/SpiderHair");

            if (m_DiffuseMaterial == null || m_HairMaterial == null)
            {
                Debug.Log("Spider materials missing");
            }

            // With no spider data, the adult texture is used. Otherwise life stages 1, 2 and 3
            // pick the sling, juvenile or adult texture, and any other stage leaves the texture
            // unchanged.
            if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData == null)
            {
                m_DiffuseMaterial.mainTexture = lBundle.m_SpiderTexture;
                m_HairMaterial.mainTexture = lBundle.m_SpiderTexture;
            }
            else
            {
                int lifeStage = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage;

                switch (lifeStage)
                {
                    case 1:
                        m_DiffuseMaterial.mainTexture = lBundle.m_SlingTexture;
                        m_HairMaterial.mainTexture = lBundle.m_SlingTexture;
                        break;
                    case 2:
                        m_DiffuseMaterial.mainTexture = lBundle.m_JuvenileTexture;
                        m_HairMaterial.mainTexture = lBundle.m_JuvenileTexture;
                        break;
                    case 3:
                        m_DiffuseMaterial.mainTexture = lBundle.m_SpiderTexture;
                        m_HairMaterial.mainTexture = lBundle.m_SpiderTexture;
                        break;
                }
            }
            // The normal map is applied only to the body material.
            if (lBundle.m_NormalOverride != null)
            {
                m_DiffuseMaterial.SetTexture("_BumpMap", lBundle.m_NormalOverride);
            }
        }

        if (m_SkinnedMeshRenderer != null)
        {
            // The mesh and materials are replaced only when present. A hair material with no body
            // material is not applied.
            if (lBundle.m_SpiderMesh != null)
            {
                m_SkinnedMeshRenderer.sharedMesh = lBundle.m_SpiderMesh;
            }
            if (m_DiffuseMaterial != null && m_HairMaterial != null)
            {
                m_SkinnedMeshRenderer.sharedMaterials = new[] { m_DiffuseMaterial, m_HairMaterial };
                m_SkinnedMeshRenderer.materials = new[] { m_DiffuseMaterial, m_HairMaterial };
            }
            else if (m_DiffuseMaterial != null)
            {
                m_SkinnedMeshRenderer.sharedMaterials = new[] { m_DiffuseMaterial };
                m_SkinnedMeshRenderer.materials = new[] { m_DiffuseMaterial };
            }
        }
        else
        {
            Debug.Log("No Skinned mesh renderer found!");
        }

        // Get actual full data from SpiderDataController (since the data bundle is sometimes not updated accurately)
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo != null)
        {
            // Size strings are matched exactly. An unmatched value keeps whatever m_SpeciesSize
            // held before, such as the 1 set in CustomAwake.
            var size = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.sizeMain;

            switch (size)
            {
                case "SMALL":
                    m_SpeciesSize = m_SMALL_SCALE;
                    break;

                case "MEDIUM":
                    m_SpeciesSize = m_MEDIUM_SCALE;
                    break;

                case "LARGE":
                    m_SpeciesSize = m_LARGE_SCALE;
                    break;
            }
        }

        // Multiplies the current size, so a LARGE size at life stage 1 gives 1.25 * 0.7 = 0.875.
        // If the size string did not match, the multiplier compounds on the previous value.
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData != null)
        {
            int lifeStage = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage;
            switch (lifeStage)
            {
                case 1:
                    m_SpeciesSize *= m_SLING_SCALE;
                    break;
                case 2:
                    m_SpeciesSize *= m_JUVENILE_SCALE;
                    break;
                case 3:
                    m_SpeciesSize *= m_ADULT_SCALE;
                    break;
            }
        }
        else
        {
            m_SpeciesSize *= m_ADULT_SCALE;
        }

        // Get actual full data from SpiderDataController (since the data bundle is sometimes not updated accurately)
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo != null)
        {
            m_SpeciesTemper = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperamentMain;
        }

        // Sets the shared static speeds from the temperament. For example, an AGGRESSIVE spider
        // walks at 2 and runs at 3.5.
        switch (m_SpeciesTemper)
        {
            case "DOCILE":
            case "DOCILE, SLOW":
                m_NORMAL_SPEED = 1f;
                m_FAST_SPEED = 2.5f;
                break;

            case "AGGRESSIVE":
                m_NORMAL_SPEED = 2f;
                m_FAST_SPEED = 3.5f;
                break;

            case "VERY AGGRESSIVE":
            case "FAST":
            case "FAST AGGRESSIVE":
                m_NORMAL_SPEED = 3f;
                m_FAST_SPEED = 5.5f;
                break;
        }

        Debug.Log("Spider data bundle init complete.");
    }

    /// <summary>
    /// Clears aggro animator flags, makes the current position the target so walking has nowhere to
    /// go, and starts a new random idle pause before wandering.
    /// </summary>
    public virtual void EnterIdle()
    {
        ResetAggroAnimParams();

        m_TargetPosition = transform.position;
        m_TargetHeading = transform.forward;

        _idleTimer = UnityEngine.Random.Range(_idleTimerMin, _idleTimerMax);
        _ChangeState(State.Idle);

        speedModifier = m_NORMAL_SPEED;
 
        m_Mecanim.SetBool(_walkingParamBool, false);
    }

    /// <summary>
    /// Stores the target and a flattened, normalised heading toward it. It then starts walking, or
    /// jumps first when the turn is 90 degrees or more.
    /// </summary>
    public virtual void SetTarget(Vector3 position)
    {
        m_TargetPosition = position;

        // Local-up mode converts the direction with TransformDirection, zeroes y, then converts
        // back with InverseTransformDirection.
        if (UseLocalUpVector)
        {
            m_TargetHeading = transform.TransformDirection(Vector3.Normalize(m_TargetPosition - transform.position));
            m_TargetHeading.y = 0;
            m_TargetHeading = transform.InverseTransformDirection(m_TargetHeading);
        }
        else
        {
            m_TargetHeading = Vector3.Normalize(m_TargetPosition - transform.position);
            m_TargetHeading.y = 0;
        }

        m_TargetHeading.Normalize();

        // Snap mode: the spider faces the heading immediately and starts walking. In local-up
        // mode, the second LookRotation uses the up vector produced by the first.
        if (AllowAutoSnap)
        {
            transform.rotation
                = Quaternion.LookRotation(m_TargetHeading, UseLocalUpVector ? transform.up : Vector3.up);

            transform.rotation
                = Quaternion.LookRotation(m_TargetHeading, UseLocalUpVector ? transform.up : Vector3.up);

            _velocity = transform.forward;

            _ChangeState(State.Walking);
            ResetAggroAnimParams();
            m_Mecanim.SetBool(_walkingParamBool, true);

        }
        else
        {
            _UpdateAngleToHeading(m_TargetHeading);
            _velocity = transform.forward;
            // A turn of 90 degrees or more in either direction jumps. WalkAfterJump then calls
            // SetTarget again with the same target, so walking resumes once the jump ends.
            if (Mathf.Abs(_angleToTarget) >= ANGLE_JUMP_THRESHOLD)
            {
                OnJumpEnd = WalkAfterJump;
                Debug.Log("Jumping for target set.");
                TriggerJump(m_TargetHeading); // heading is set first
            }
            else
            {
                _ChangeState(State.Walking);
                ResetAggroAnimParams();
                m_Mecanim.SetBool(_walkingParamBool, true);
            }
        }
    }

    public virtual void SetHeadingTarget(Vector3 newHeading)
    {
        // Only the heading changes; m_TargetPosition stays where it was.
        m_TargetHeading = newHeading;
        if (AllowAutoSnap)
        {
            transform.rotation
                = Quaternion.LookRotation(newHeading, UseLocalUpVector ? transform.up : Vector3.up);

            _velocity = transform.forward;
        }
        else
        {
            _UpdateAngleToHeading(m_TargetHeading);
            // The signed angle is compared here without Abs. Otherwise the spider walks with
            // _turningOnTheSpot set, which keeps _StateBehaviourWalking from ending in idle while
            // it turns.
            if (_angleToTarget >= ANGLE_JUMP_THRESHOLD)
            {
                OnJumpEnd = null;
                DebugLog("Jumping for heading set.");
                TriggerJump(m_TargetHeading);
            }
            else
            {
                _ChangeState(State.Walking);
                m_Mecanim.SetBool(_walkingParamBool, true);
                _turningOnTheSpot = true;
            }
        }

    }

    public virtual void TriggerReveal()
    {
        // Only acts on an inactive spider. It re-activates the object and shows the mesh.
        if (!this.gameObject.activeInHierarchy)
        {
            this.gameObject.SetActive(true);
            m_SkinnedMeshRenderer.enabled = true;

        }
    }

    /// <summary>
    /// None resets the aggro animator flags. Any other state with a non-null target acts on it
    /// straight away; with a null target, the state is only stored.
    /// </summary>
    public void SetAgrressionState(AggressionState state, Transform aggroTarget)
    {
        DebugLog("Setting aggression: " + state);

        currentAggroState = state;
        currentAggroTarget = aggroTarget;

        if (currentAggroState == AggressionState.None)
        {
            ResetAggroAnimParams();
        }
        else if (currentAggroTarget != null)
        {
            _ActOnAggressionResponse();
        }
    }

    public void PounceNearby(Transform target)
    {
        // Setting the timer to 10 guarantees the Pounce branch in RespondToUser (10 > 5), which
        // then raises the timer to 15.
        _tierResponseTimer = TIER_3_RESPONSE_TIME * 2;
        RespondToUser(true, target);
    }

    /// <summary>
    /// Escalates on repeated pokes. With the timer at 0 the spider turns Defensive and the timer
    /// becomes 5. A poke while it reads 3 gives Aggressive and 10. A poke while it reads 8 gives
    /// Pounce and 13.
    /// </summary>
    public void RespondToUser(bool wasPoked, Transform userTransform)
    {

        if (wasPoked)
        {

            if (_tierResponseTimer > TIER_3_RESPONSE_TIME)
            {
                _tierResponseTimer += TIER_3_RESPONSE_TIME;
                SetAgrressionState(AggressionState.Pounce, userTransform);
            }
            else if (_tierResponseTimer > 0)
            {
                SetAgrressionState(AggressionState.Aggressive, userTransform);
                _tierResponseTimer = TIER_3_RESPONSE_TIME * 2;
            }
            else
            {
                SetAgrressionState(AggressionState.Deffensive, userTransform);
                _tierResponseTimer = TIER_3_RESPONSE_TIME;
            }

            // calm down if being aggrod on too long
            if (_responseCalmDownTimer == null)
            {
                _responseCalmDownTimer = new TickTimer();
            }
            else
            {
                _responseCalmDownTimer.Reset();
            }
        }
        else
        {
            // A call that is not a poke cancels the pending automatic calm-down.
            _responseCalmDownTimer = null;
        }
    }

    /// <summary>
    /// Ends the aggro state and enter idle.
    /// </summary>
    public virtual void CalmDown()
    {
        DebugLog("Calm Down Called");
        SetAgrressionState(AggressionState.None, null);

        _aggroTimer = 0;
        _responseCalmDownTimer = null;
        m_Mecanim.SetBool(_defensiveParamBool, false);
        m_Mecanim.SetBool(_aggressiveParamBool, false);
        EnterIdle();

        DebugLog("Leaving calm down.");
    }

    /// <summary>
    /// Jumps only when the heading is more than about 41 degrees from up, since the dot product
    /// must be below 0.75. A flattened heading with y zero always passes in world-up mode. When the
    /// check fails, the state is left unchanged.
    /// </summary>
    public void TriggerJump(Vector3 targetHeading)
    {
        if (Vector3.Dot(Vector3.Normalize(targetHeading), UseLocalUpVector ? transform.up : Vector3.up) < m_SMALL_SCALE)
        {

            m_TargetHeading = targetHeading;
            _UpdateAngleToHeading(m_TargetHeading);

            _initJumpHeading = transform.forward;

            // The jump direction is -1 when the target lies to the spider's left, otherwise 1.
            float dir = 1;
            if (Vector3.Dot(-transform.right, m_TargetHeading) > 0)
            {
                dir = -1;
            }
            m_Mecanim.SetBool(_jumpingParamBool, true);
            m_Mecanim.SetFloat(_jumpingDirParamFloat, dir);

            if (currentState == State.Walking)
            {
                m_Mecanim.SetBool(_walkingParamBool, false);
            }

            _jumping = true;
            _ChangeState(State.Jumping);
            // The coroutine turns the spider over ANIM_LERP seconds and then runs OnJumpEnd or
            // EnterIdle.
            StartCoroutine(_ActAfterJump(ANIM_LERP));

            DebugLog("TARGET SPEED MOD AT JUMP: " + _targetSpeedMod);

        }
    }

    /// <summary>
    /// Restarts the next pooled source with a random pitch from 0.85 to 1.15 and a random volume
    /// from 0.8 to 1.0, then moves the index on and wraps it after eight.
    /// </summary>
    public void TriggerFootstep()
    {
        if (_audioSources != null && playAudio)
        {
            if (_audioSources[_audioIdx].isPlaying)
            {
                _audioSources[_audioIdx].Stop();
            }

            _audioSources[_audioIdx].Play();
            _audioSources[_audioIdx].pitch = UnityEngine.Random.Range(0.85f, 1.15f);
            _audioSources[_audioIdx].volume = UnityEngine.Random.Range(0.8f, 1.0f);

            _audioIdx++;
            if (_audioIdx == m_MAX_FOOTSTEPS)
            {
                _audioIdx = 0;
            }
        }
    }

    #endregion //Public Methods

    #region SubClass Methods

    /// <summary>
    /// Subclass hooks called from _ActOnAggressionResponse, one for each non-None aggression state.
    /// </summary>
    protected virtual void _OnAggressiveResponse()
    {
    }

    protected virtual void _OnDefensiveResponse()
    {
    }

    protected virtual void _OnJumpAttackResponse()
    {
    }

    // recursively finding spider feet here because they may be not
    // immediate children, but parts of the armature, etc
    private void SetupFeet(Transform root)
    {
        if (root == null)
        {
            return;
        }

        if (root.CompareTag("SpiderFeet"))
        {
            _feet[_audioIdx] = root.gameObject.AddComponent<SpiderFeet>();
            _feet[_audioIdx].owner = this;
            ++_audioIdx;
        }

        foreach (Transform child in root)
        {
            if (child == null)
            {
                return;
            }

            SetupFeet(child);
        }
    }
    
    /// <summary>
    /// Puts the signed angle between heading and forward into _angleToTarget. In world mode, a
    /// forward of (0,0,1) is 90 degrees and a heading of (1,0,0) is 0 degrees, so DeltaAngle gives
    /// 90. Local mode overwrites its first result with an unsigned Quaternion.Angle against
    /// m_TargetHeading, which every call here passes.
    /// </summary>
    protected void _UpdateAngleToHeading(Vector3 heading)
    {
        if(UseLocalUpVector)
        {
            Vector3 angleToHeading = transform.TransformDirection(heading);
            float angle_to_target = (float)(Mathf.Atan2(angleToHeading.z, angleToHeading.x) * Mathf.Rad2Deg);
            float forward_angle = (float)(Mathf.Atan2(1, 0) * Mathf.Rad2Deg);

            _angleToTarget = Mathf.DeltaAngle(angle_to_target, forward_angle);

            // once we rotate with up vector, the above logic become skewed since they are supposed
            // to be global space quantities - we dont have atan2 vector retrieval..
            var targetrot = Quaternion.LookRotation(m_TargetHeading, transform.up);
            _angleToTarget = Quaternion.Angle(transform.rotation, targetrot);
        }
        else
        {
            float angle_to_target = (float)(Mathf.Atan2(heading.z, heading.x) * Mathf.Rad2Deg);
            float forward_angle = (float)(Mathf.Atan2(transform.forward.z, transform.forward.x) * Mathf.Rad2Deg);

            _angleToTarget = Mathf.DeltaAngle(angle_to_target, forward_angle);
        }
    }

    /// <summary>
    /// With -1, a random decoration type is chosen; otherwise the given type is used. The
    /// decoration timer is rearmed even when the child is inactive.
    /// </summary>
    protected void DecorateIdle(int anim = -1)
    {
        if (m_PrimaryChild.gameObject.activeInHierarchy)
        {
            if (anim == -1)
            {
                anim = SelectIdleDecoration();
                if (anim != -1)
                {
                    m_Mecanim.SetFloat(_idleTypeParamFloat, SelectIdleDecoration());
                }
            }
            else
            {
                m_Mecanim.SetFloat(_idleTypeParamFloat, anim);
            }

            // If the animator is in eating mode, the chomp sound is scheduled to match the
            // decoration.
            if (m_Mecanim.GetBool(_eatingParamBool))
            {
                StartCoroutine(_ChompDelay());
            }

            m_Mecanim.SetBool(_idleDecorateParamBool, true);
        }

        _idleDecorationTimer = UnityEngine.Random.Range(_idleDecorationMin, _idleDecorationMax);
    }

    IEnumerator _ChompDelay()
    {
        // Waits 0.75 seconds, the value of m_SMALL_SCALE, before playing the pooled chomp sound.
        yield return new WaitForSeconds(m_SMALL_SCALE);
        SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("SpiderSounds", "Chomp", null);
    }

    protected virtual int SelectIdleDecoration()
    {
        // The integer Range excludes its upper bound, so this returns 0 or 1.
        return UnityEngine.Random.Range(0, 2);
    }

    protected void _Accelerate()
    {
        // At accelFactor 1 and 60 frames per second, speedPercent rises about 0.0167 per frame and
        // is clamped to 1.
        speedPercent = Mathf.Clamp01(speedPercent + (accelFactor * Time.deltaTime));
    }

    protected void _Decelerate()
    {
        speedPercent = Mathf.Clamp01(speedPercent - (accelFactor * Time.deltaTime));
    }

    /// <summary>
    /// Rotates _velocity around up toward the heading; _UpdateRotation then turns the body. For
    /// example, maxTurn 180, speed 1 and a 0.02 second frame give 3.6 degrees per frame. Within 2.5
    /// degrees, the speed is zeroed and the velocity points straight ahead.
    /// </summary>
    protected void _TurnOnSpot()
    {

        float dir = 1;
        if (UseLocalUpVector)
        {
            if (Vector3.Dot(-Vector3.right, transform.TransformDirection(m_TargetHeading)) > 0)
            {
                dir = -1;
            }
        }
        else
        {
            if (Vector3.Dot(-transform.right, m_TargetHeading) > 0)
            {
                dir = -1;
            }
        }

        Vector3 forward_turn = transform.forward;
        forward_turn.y = 0;

        if (UseLocalUpVector)
        {
            forward_turn = transform.TransformDirection(Vector3.forward);
        }

        _velocity = Quaternion.AngleAxis(maxTurn * _speedModifier * dir * Time.deltaTime, UseLocalUpVector ? transform.up : Vector3.up) * forward_turn;

        // Eases the animator direction toward plus or minus _speedModifier so the turn animation
        // matches the side and the pace.
        m_Mecanim.SetFloat(_directionParamFloat, Mathf.Lerp(m_Mecanim.GetFloat(_directionParamFloat), (float)((int)dir * _speedModifier), DIRECTION_ANIM_LERP));

        _UpdateAngleToHeading(m_TargetHeading);
        if (Mathf.Abs(_angleToTarget) <= ANGLE_TO_TARGET_THRESHOLD)
        {
            speedPercent = 0;
            _velocity = transform.forward * maxSpeed;
        }

        _Decelerate();

    }

    protected void _UpdateRotation()
    {
        // Faces the velocity, flattened to the horizontal unless ignoreAngles is set.
        if (_velocity.magnitude > m_MIN_ACTIONABLE_VELOCITY)
        {
            Vector3 determinantVelocity = _velocity;
            if (!ignoreAngles) determinantVelocity.y = 0.0f;

            transform.rotation
                = Quaternion.LookRotation(determinantVelocity, UseLocalUpVector ? transform.up : Vector3.up);
        }
    }

    private void EnterAggroState()
    {
        // Sets exactly one of the pounce, defensive and aggressive animator flags. With aggression
        // None, the state changes to Aggro but no flag changes.
        _ChangeState(State.Aggro);

        if (currentAggroState == AggressionState.Pounce)
        {
            m_Mecanim.SetBool(_aggressiveParamBool, false);
            m_Mecanim.SetBool(_defensiveParamBool, false);
            m_Mecanim.SetBool(_pounceParamBool, true);
        }
        else if (currentAggroState == AggressionState.Deffensive)
        {
            m_Mecanim.SetBool(_aggressiveParamBool, false);
            m_Mecanim.SetBool(_pounceParamBool, false);
            m_Mecanim.SetBool(_defensiveParamBool, true);
        }
        else if (currentAggroState == AggressionState.Aggressive)
        {
            m_Mecanim.SetBool(_aggressiveParamBool, true);
            m_Mecanim.SetBool(_defensiveParamBool, false);
            m_Mecanim.SetBool(_pounceParamBool, false);
        }
    }

    /// <summary>
    /// Also clears the jumping flag, so entering walk or idle cancels a jump that the animator has
    /// not yet consumed.
    /// </summary>
    protected void ResetAggroAnimParams()
    {
        m_Mecanim.SetBool(_aggressiveParamBool, false);
        m_Mecanim.SetBool(_defensiveParamBool, false);
        m_Mecanim.SetBool(_pounceParamBool, false);
        m_Mecanim.SetBool(_jumpingParamBool, false);
    }

    /// <summary>
    /// Aims at the aggro target. If it is more than 2.5 degrees off, the spider walks or jumps
    /// toward it at fast speed, and the Walking behaviour enters aggro once aligned because
    /// currentAggroTarget is set. The subclass hook runs either way.
    /// </summary>
    private void _ActOnAggressionResponse()
    {
        if (UseLocalUpVector)
        {
            m_TargetHeading = transform.TransformDirection(Vector3.Normalize(currentAggroTarget.position - transform.position));
            m_TargetHeading.y = 0;
            m_TargetHeading = transform.InverseTransformDirection(m_TargetHeading);
        }
        else
        {
            m_TargetHeading = Vector3.Normalize(currentAggroTarget.position - transform.position);
            m_TargetHeading.y = 0;
        }

        m_TargetHeading.Normalize();
        _UpdateAngleToHeading(m_TargetHeading);

        if (Mathf.Abs(_angleToTarget) > ANGLE_TO_TARGET_THRESHOLD)
        {
            SetTarget(currentAggroTarget.position);
            speedModifier = m_FAST_SPEED;
        }
        else
        {
            EnterAggroState();
        }

        switch (currentAggroState)
        {
            case AggressionState.Aggressive:
                _OnAggressiveResponse();
                break;
            case AggressionState.Deffensive:
                _OnDefensiveResponse();
                break;
            case AggressionState.Pounce:
                _OnJumpAttackResponse();
                break;
        }
    }

    private void _ChangeState(State newState)
    {
        _previousState = currentState;
        currentState = newState;
    }

    /// <summary>
    /// Keeps the speed goal set before the jump in effect, even if the SetTarget in use changes it.
    /// </summary>
    private void WalkAfterJump()
    {
        float newSpeedMod = _targetSpeedMod;
        SetTarget(m_TargetPosition);
        _targetSpeedMod = newSpeedMod;
    }

    private void _AttackAfterJump()
    {
        EnterAggroState();
    }

    /// <summary>
    /// World-space version of the angle calculation that ignores UseLocalUpVector: the signed XZ
    /// angle from heading to forward.
    /// </summary>
    protected float _GetAngleToHeading(Vector3 heading)
    {
        heading.Normalize();
        float angleToHeading = (float)(Mathf.Atan2(heading.z, heading.x) * Mathf.Rad2Deg);
        float forward = (float)(Mathf.Atan2(transform.forward.z, transform.forward.x) * Mathf.Rad2Deg);
        return Mathf.DeltaAngle(angleToHeading, forward);
    }

    private Vector3 ComponentMultiplication(Vector3 a, Vector3 b)
    {
        // Used with (1,0,1) to drop height, so the behind-the-spider check measures horizontal
        // distance only.
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    private void _CheckForProximConditions()
    {
        // Without an aggro target, the main camera's transform is treated as the user.
        Transform targetTransform = 
            currentAggroTarget == null ? Camera.main.transform : currentAggroTarget;

        Vector3 toTarget = targetTransform.position - transform.position;

        float dotProduct 
            = Vector3.Dot(Vector3.Normalize(toTarget), UseLocalUpVector ? transform.up : Vector3.up);

        // High angle means the target is within about 13 degrees of straight up.
        _highAngle = dotProduct > 0.975f;

        switch (currentState)
        {
            case State.Idle:

                // A target within 90 degrees in front turns the spider defensive inside
                // defensiveDistance. A target behind, within the horizontal aggressive radius,
                // triggers a poke response instead.
                if (Mathf.Abs(_GetAngleToHeading(toTarget)) <= ANGLE_JUMP_THRESHOLD)
                {
                    if (toTarget.magnitude <= defensiveDistance)
                    {
                        SetAgrressionState(AggressionState.Deffensive, targetTransform);
                    }
                }
                else if (ComponentMultiplication(toTarget, new Vector3(1, 0, 1)).magnitude <= aggressiveDistance)
                {
                    // A timer of 5 makes RespondToUser pick Aggressive, and a timer of 10 makes it
                    // pick Pounce, so a spider approached from behind escalates with equal odds.
                    if (UnityEngine.Random.value > 0.5f)
                    {
                        _tierResponseTimer = TIER_3_RESPONSE_TIME;
                        RespondToUser(true, targetTransform);
                    }
                    else
                    {
                        _tierResponseTimer = TIER_3_RESPONSE_TIME * 2;
                        RespondToUser(true, targetTransform);
                    }
                }

                break;

            case State.Aggro:
                // Defensive escalates when the target comes closer than aggressiveDistance and
                // calms down beyond defensiveDistance. Between the two, it stays as it is.
                if (currentAggroState == AggressionState.Deffensive)
                {
                    if (toTarget.magnitude <= aggressiveDistance)
                    {
                        SetAgrressionState(AggressionState.Aggressive, currentAggroTarget);
                    }
                    else if(toTarget.magnitude > defensiveDistance)
                    {
                        CalmDown();
                    }
                }
                else if(currentAggroState == AggressionState.Aggressive)
                {
                    if (toTarget.magnitude > aggressiveDistance)
                    {
                        SetAgrressionState(AggressionState.Deffensive, currentAggroTarget);
                    }
                    else if (toTarget.magnitude <= bailDistance)
                    {
                        SetTarget(m_InitPosition 
                                + Quaternion.AngleAxis((float)UnityEngine.Random.value * 360, 
                                    UseLocalUpVector ? transform.up : Vector3.up) 
                                * ((UseLocalUpVector ? transform.forward : Vector3.forward) * wanderRange.y));
                        speedModifier = m_FAST_SPEED;
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Order each frame: update the angle and rotation, then go idle at the target, or turn, or
    /// enter aggro, or steer and move. Nothing happens until the animator reports the Walking
    /// state.
    /// </summary>
    protected virtual void _StateBehaviourWalking()
    {
        if (_inWalkingState)
        {
            if (!ignoreAngles)
            {
                _UpdateAngleToHeading(m_TargetHeading);
            }
            if (!ignoreAngles)
            {
                _UpdateRotation();
            }

            float distance = Vector3.Distance(transform.position, m_TargetPosition);
            if (distance <= SNAP_THRESHOLD && !_turningOnTheSpot)
            {
                EnterIdle();
            }
            else if (!ignoreAngles && Mathf.Abs(_angleToTarget) > ANGLE_TO_TARGET_THRESHOLD)
            {
                _TurnOnSpot();
            }
            else
            {
                _turningOnTheSpot = false;

                if (currentAggroTarget != null)
                {
                    EnterAggroState();
                }
                else
                {
                    // Inside the slow-down radius, speed ramps toward zero and the speed goal
                    // returns to 1. Outside it, speed ramps toward full.
                    if (distance <= m_TargetDistanceThreshold)
                    {

                        _Decelerate();

                        speedModifier = 1f;

                    }
                    else
                    {
                        _Accelerate();
                    }

                    // Steering is the desired velocity minus the current one, scaled by strength
                    // and frame time. A 0.5 strength and a 0.02 second frame close 1% of the gap
                    // per frame.
                    _steering = ((Vector3.Normalize(m_TargetPosition - transform.position)
                                  * maxSpeed) - (_velocity)) * steeringStrength
                                * Time.deltaTime;

                    _velocity = Vector3.Normalize(_velocity + _steering) * maxSpeed;

                    // For example, maxSpeed 2, speedPercent 0.5, a 0.02 second frame, speed 1,
                    // size 1 and scale 1 move the spider 0.02 units.
                    transform.position
                        += _velocity * speedPercent * Time.deltaTime * _speedModifier * m_SpeciesSize * transform.localScale.x;

                    // Reaching zero speed inside the slow-down radius ends the walk, even if the
                    // spider stopped short of SNAP_THRESHOLD.
                    if (speedPercent == 0)
                    {
                        EnterIdle();
                        _OnTargetReached();
                    }

                    m_Mecanim.SetFloat(_directionParamFloat, Mathf.Lerp(m_Mecanim.GetFloat(_directionParamFloat), 0, DIRECTION_ANIM_LERP));
                }
            }

            // Because ANIM_LERP is 1, this sets the animator speed to speedPercent times
            // _speedModifier.
            m_Mecanim.SetFloat(_speedParamFloat, Mathf.Lerp(m_Mecanim.GetFloat(_speedParamFloat), speedPercent, ANIM_LERP) * _speedModifier);
        }
    }

    protected virtual void _StateBehaviourAggro()
    {
        if (currentAggroState != AggressionState.None && currentAggroTarget != null)
        {

            // The heading is flattened in world space here whatever UseLocalUpVector says.
            m_TargetHeading = Vector3.Normalize(currentAggroTarget.position - transform.position);
            m_TargetHeading.y = 0;

            m_TargetHeading.Normalize();

            _UpdateAngleToHeading(m_TargetHeading);

            if (_allowAggroTurn)
            {
                if (Mathf.Abs(_angleToTarget) > ANGLE_TO_TARGET_THRESHOLD)
                {
                    _TurnOnSpot();
                }
                else
                {
                    m_Mecanim.SetFloat(_directionParamFloat, Mathf.Lerp(m_Mecanim.GetFloat(_directionParamFloat), 0, DIRECTION_ANIM_LERP));
                }
            }
            else if (Mathf.Abs(_angleToTarget) > ANGLE_TO_AGGRO_TARGET)
            {
                CalmDown();
            }

        }

        // Rotation runs even with no target, following whatever _velocity holds.
        _UpdateRotation();

        if (autoProximChecks)
        {
            _CheckForProximConditions();
        }
    }

    protected virtual void _StateBehaviourIdle()
    {
        if (autoProximChecks)
        {
            _CheckForProximConditions();
        }

        m_Mecanim.SetFloat(_speedParamFloat, Mathf.Lerp(m_Mecanim.GetFloat(_speedParamFloat), 0, ANIM_LERP));
        m_Mecanim.SetFloat(_directionParamFloat, Mathf.Lerp(m_Mecanim.GetFloat(_directionParamFloat), 0, DIRECTION_ANIM_LERP));

        // Wandering starts only once, when the pause runs out. EnterIdle arms the next pause.
        if (autoWander && _idleTimer > 0)
        {
            _idleTimer -= Time.deltaTime;
            if (_idleTimer <= 0)
            {
                SelfSetWanderTarget();
            }
        }
    }

    protected virtual void _StateBehaviourJumping()
    {
    }

    private System.Collections.IEnumerator _ActAfterJump(float delaySeconds)
    {
        float elapsed = 0;
        float jumpTurnValue = 0;

        while (elapsed < delaySeconds)
        {

            // The curve value only ever grows, so the spider never turns back during the jump even
            // if the animator curve dips.
            jumpTurnValue = Mathf.Max(jumpTurnValue, m_Mecanim.GetFloat(_jumpCurveParamFloat));

            transform.rotation = Quaternion.Lerp(Quaternion.LookRotation(_initJumpHeading, UseLocalUpVector ? transform.up : Vector3.up), Quaternion.LookRotation(m_TargetHeading, UseLocalUpVector ? transform.up : Vector3.up), jumpTurnValue);

            elapsed += Time.deltaTime;

            yield return null;
        }

        // Snaps to the exact heading at the end, covering any curve that stops short of 1.
        transform.rotation = Quaternion.LookRotation(m_TargetHeading, UseLocalUpVector ? transform.up : Vector3.up);

        _jumping = false;

        if (OnJumpEnd != null)
        {
            OnJumpEnd.Invoke();
        }
        else
        {
            EnterIdle();
        }

        // Cleared after the call, which also discards any OnJumpEnd that the callback itself
        // assigned.
        OnJumpEnd = null;
    }

    protected virtual void _OnTargetReached()
    {

    }

    #endregion //SubClass Methods

    #region Mecanim hooks

    /// <summary>
    /// Mecanim anim reveal end callback -- handles setting spider to idle instead of waiting for user touch response.
    /// </summary>
    protected virtual void OnBaseLayerRevealEnd()
    {
        // Only the first reveal end acts. It clears the flag and enters idle, so the spider does
        // not stay in Reveal.
        if (reveal)
        {
            reveal = false;
            EnterIdle();
        }
    }

    protected virtual void OnBaseLayerJumpStart()
    {
        // Clears the request flag once the jump state starts, so the animator does not jump again.
        m_Mecanim.SetBool(_jumpingParamBool, false);
    }

    protected virtual void OnBaseLayerAggressiveStatePounceStart()
    {
        // Same one-shot clearing for the pounce request.
        m_Mecanim.SetBool(_pounceParamBool, false);
    }

    protected virtual void OnBaseLayerIdleStateMachineMainIdleStart()
    {
        _isIdle = true;
        // Sets Idle only when the position equals the target under Vector3's approximate equality.
        if (transform.position == m_TargetPosition)
        {
            currentState = State.Idle;
        }

        _isSpecialIdling = false;
        // Retrigger aggro responses after idle-decorations are done.
        if (currentAggroState != AggressionState.None && currentAggroTarget != null)
        {
            _ActOnAggressionResponse();
        }
    }

    protected virtual void OnBaseLayerIdleStateMachineMainIdleEnd()
    {
        _isIdle = false;
    }

    protected virtual void OnBaseLayerIdleStateMachineIdleDecorationStart()
    {
        // Consumes the decoration request so the decoration plays once per DecorateIdle call.
        if (m_Mecanim.GetBool(_idleDecorateParamBool))
        {
            m_Mecanim.SetBool(_idleDecorateParamBool, false);
        }
    }

    protected virtual void OnBaseLayerIdleStateMachineIdleDecorationEnd()
    {
    }

    protected virtual void OnBaseLayerWalkingStart()
    {
        _inWalkingState = true;
    }

    protected virtual void OnBaseLayerWalkingEnd()
    {
        _inWalkingState = false;
    }

    protected virtual void OnBaseLayerEatingFeedingChompStart()
    {
        m_Mecanim.SetBool(_idleDecorateParamBool, false);
        // Eating restarts the idle pause, which postpones wandering.
        _idleTimer = UnityEngine.Random.Range(_idleTimerMin, _idleTimerMax);
    }

    protected virtual void OnBaseLayerShootStart()
    {
        m_Mecanim.SetBool("SpecialShoot", false);
    }

    protected virtual void OnBaseLayerShootEnd()
    {
    }

    // Special animations event - Each anim should reflect itself when playing, and send its own events.

    protected virtual void OnBaseLayerSpecialsStart()
    {
        // Consumes the special idle request once its state starts.
        m_Mecanim.SetBool(_specialIdleParamBool, false);
    }
    protected virtual void OnBaseLayerSpecialsEnd()
    {
        _isSpecialIdling = false;

        // The reward is given only for specials marked rewardable, and never when the played type
        // is Refusal.
        if (_specialAnimRewardable
            && m_Mecanim.GetFloat(_specialIdleTypeParamFloat) != (int)SpecialIdleAnims.Refusal)
        {
            SingletonMonoBehaviour<SpiderDataController>.Instance.AwardForInteraction(transform.position);
        }
    }

    #endregion //Mecanim Hooks

    /// <summary>
    /// Empty bodies, so the DebugLog calls throughout this class produce no output.
    /// </summary>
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
