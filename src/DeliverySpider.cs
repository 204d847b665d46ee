/*
 * Drives the spider in the crate delivery scene: it roams the floor, walks off either screen edge,
 * crawls across the screen glass, stalks and leaps at food, eats, rolls over to prepare for a
 * molt, and walks to the centre before the AR transition. Work reaches it from three directions:
 * taps and swipes from outside, polling in CustomUpdate, and animator state callbacks. When a walk
 * ends, _OnTargetReached decides the next step from roamState and onTargetReachedAction together,
 * usually by scheduling a private method with Invoke. Leaps and drops run as coroutines that move
 * the transform by sampling animator curve parameters. Most of this shares _foodTarget2,
 * _isOnGlass and _staticOnGlass, and so many paths call CancelInvoke first that any pending
 * scheduled action is lost.
 */
using System.Collections;
using System.Collections.Generic;
using FFPooledAudio;
using UnityEngine;

/// <summary>
/// The one active spider of the delivery scene, reachable through the static instance property,
/// which CustomAwake sets and OnDestroy clears. Movement, steering, arrival detection and the
/// aggression and eating animator parameters come from BaseSpider.
/// </summary>
public class DeliverySpider : BaseSpider
{
    public const float CAM_WALK_DIST = 5f;

    public const int SPECIAL_EATING_CHANCE = 2;

    public const int SLOW_MO_CHANCE = 3;

    /// <summary>
    /// Used in StopEating as a fraction of _ranger.range to keep food remains near the centre. With
    /// a range of 10, remains are pulled in to at most 6 units from the origin.
    /// </summary>
    private const float MIN_RESPONSE_HAPPINESS = 0.6f;

    private const float RAND_ACTION_MIN = 3f;

    private const float RAND_ACTION_MAX = 10f;

    private const float FR_SWIPE_DELAY = 2f;

    private const float LEAP_DURATION = 0.2f;

    private const float STALK_DURATION_MIN = 2.5f;

    public const float STALK_DURATION_MAX = 4f;

    private const float FOOD_THEFT_REACH = 3f;

    private const float THEFT_DIST_TRIGGER = 4f;

    /// <summary>
    /// Goal text passed to GoalSystem to check whether the tap tutorial is done. EnterGlassRight
    /// repeats this text as a literal, so both places must change together.
    /// </summary>
    private const string TAP_GOAL = "Use the touch screen to play with your spider by tapping and dragging.";

    private const bool ENABLE_SATURATION_DISPLAY = true;

    /// <summary>
    /// Tells _OnTargetReached and _JumpToFloor what to do when the current walk or leap ends.
    /// RandomTimed falls through to the roam-state handling, which schedules the next idle action.
    /// PrepForMolt, MoveToFood, CenterForAR and ExitForAR each have their own branch.
    /// </summary>
    public enum ActionOnTarget
    {
        None = 0,
        RandomTimed = 1,
        EnterGlass = 2,
        ExitGlass = 3,
        MoveToMiddle = 4,
        MoveToPickup = 5,
        MoveToFood = 6,
        CenterForAR = 7,
        ExitForAR = 8,
        PrepForMolt = 9
    }

    /// <summary>
    /// Where the spider is and which way it is going. Leaving* states walk the floor toward an
    /// off-screen x, Static* states wait off screen, OnGlass* states crawl on the screen glass, and
    /// LeavingGlass* states crawl off it. _OnTargetReached switches on this value.
    /// </summary>
    public enum FreeRoamState
    {
        None = 0,
        Locked = 1,
        Roaming = 2,
        LeavingLeft = 3,
        LeavingRight = 4,
        StaticLeft = 5,
        StaticRight = 6,
        OnGlassLeft = 7,
        OnGlassRight = 8,
        OnGlassAnywhere = 9,
        LeavingGlassRight = 10,
        LeavingGlassLeft = 11,
        LeavingGlassAnywhere = 12
    }

    /// <summary>
    /// Which special feeding animation CustomUpdate is keeping in step with the animator's
    /// SpecialCurve parameter.
    /// </summary>
    private enum SpecialFeedingType
    {
        None = 0,
        Spit = 1,
        Shoot = 2,
        Sword = 3
    }

    public Transform mouthAnchor;

    public AudioSource m_SpiderEatingAudio;

    public Transform eyes;

    public SpecialSpitParticles spitParticles;

    public Transform m_AbdomenAnchor;

    public Transform masterNull;

    private AudioSource _eatingAudioSource;

    /// <summary>
    /// Started or restarted by _ResetResponseTimer whenever a tap makes the spider rear or pounce.
    /// CustomUpdate calls CalmDown once the timer passes its threshold, then sets this field back
    /// to null, so each tap gives one calm-down.
    /// </summary>
    private TickTimer _responseTimer;

    private FeedbackParticles _feedbackParticles;

    [FFCurve]
    public AnimationCurve saturationCurve;

    [FFCurve]
    public AnimationCurve arScaleCurve;

    /// <summary>
    /// The food the spider is chasing or eating. Null means there is no food. The stalk, theft,
    /// leap, eating and glass-exit branches all test this field, and StopEating destroys its
    /// GameObject.
    /// </summary>
    private DropableFood _foodTarget2;

    /// <summary>
    /// Food parked by OnFoodLanded2 until _DelayedFoodResponse copies it into _foodTarget2 and
    /// clears this field.
    /// </summary>
    private DropableFood _delayedFood;

    [HideInInspector]
    public bool m_PlayTutorial;

    private Vector3 _twitchOffset;

    private float _swipeTimer;

    /// <summary>
    /// Set when the spider leaves the glass from the left or right state. It controls whether
    /// TriggerReveal schedules a main-area action, and while it is false a spider that is
    /// responding to a swipe refuses interaction.
    /// </summary>
    private bool _moveTutorialComplete;

    /// <summary>
    /// Found once in CustomAwake. Its position is treated as the centre of the floor area and its
    /// range as the radius for random walk targets, drops, resume positions and the clamp on food
    /// remains.
    /// </summary>
    private RangeMarker _ranger;

    /// <summary>
    /// True while the spider is on the screen glass. It blocks tap interaction, makes IsThreat
    /// return false, and sends food and AR requests through a jump down to the floor.
    /// </summary>
    public bool _isOnGlass;

    [HideInInspector]
    public bool allowInteraction = true;

    /// <summary>
    /// Points past the bottom-left and top-right corners of the viewport, 5 units in front of the
    /// camera. Both are computed once in CustomAwake, so later camera moves do not update them. The
    /// glass crawls start at one point and face toward the other.
    /// </summary>
    private Vector3 _glassLeftOffPos;

    private Vector3 _glassRightOffPos;

    private FreeRoamState _prevStateForTutorial;

    /// <summary>
    /// Chooses between the two glass-exit routes in _LeaveGlass, PrepForAR and FoodDropped. In the
    /// code shown, only EnterGlassRight writes it, and always to false.
    /// </summary>
    private bool _isUsingOldGlassAnims;

    /// <summary>
    /// Set while a swipe walk toward a screen edge is in progress. When it is set, _OnTargetReached
    /// puts the spider on the glass on the side it reached instead of running the normal arrival
    /// handling.
    /// </summary>
    public bool _respondingToSwipe;

    /// <summary>
    /// True when the spider is on the glass but not crawling. _LeaveGlass returns at once unless
    /// this is set, which is why several callers set it to true just before calling _LeaveGlass.
    /// </summary>
    private bool _staticOnGlass;

    /// <summary>
    /// True from the start of _StalkFood until the leap that follows it lands. It stops
    /// CustomUpdate from starting a second stalk and stops _OnTargetReached from scheduling a
    /// main-area action.
    /// </summary>
    private bool _stalking;

    /// <summary>
    /// Set by _TriggerStealFromHand just before its leap. In _LeapTo it selects the aggressive leap
    /// animation and enables the mid-air grab of food the user is still dragging. It is cleared
    /// when the leap ends.
    /// </summary>
    private bool _attemptingFoodTheft;

    /// <summary>
    /// Countdown in seconds, where -1 means disarmed. When special eating is allowed, reaching zero
    /// fires a shoot or spit attack. Otherwise, once the spider has targeted food being dragged
    /// nearby, reaching zero fires the theft leap.
    /// </summary>
    private float _theftTriggerTimer;

    /// <summary>
    /// Set by _SpecialFeedingCommon and cleared by the shoot-end and sword-end animator callbacks.
    /// While it is set, CustomUpdate syncs the special effects and skips the handling of food held
    /// in the air.
    /// </summary>
    private bool _specialFeeding;

    private SpecialFeedingType _specialFeedingAnim;

    /// <summary>
    /// A coin flip made each time SetFoodTarget2 runs. It is cleared once a special attack fires,
    /// so each food gets at most one special attack.
    /// </summary>
    private bool _allowSpecialEating;

    /// <summary>
    /// Cleared for each new food, so the first laser shot at it is fired with false and later shots
    /// with true.
    /// </summary>
    private bool _killNextShot;

    /// <summary>
    /// Set when a tap makes the spider rear or pounce. It is cleared when the animator reaches
    /// MainIdle, and until then _CanInteract refuses further input.
    /// </summary>
    private bool _reactingToTap;

    public Transform testTarget;

    /// <summary>
    /// The SpecialCurve value from the previous frame. Shoot and spit fire only when the curve goes
    /// from at most 0 to above 0, which gives one shot per rise of the curve instead of one per
    /// frame.
    /// </summary>
    private float _prevSpecialCurve;

    /// <summary>
    /// Created only for the species "Pirate" in InitWithBundle. For every other species it stays
    /// null, so the sword paths assume a Pirate spider.
    /// </summary>
    private Animation m_SwordAnim;

    /// <summary>
    /// Local pose of the sword under m_AbdomenAnchor, saved when it is created and restored after
    /// each sword attack.
    /// </summary>
    private Vector3 m_SwordResetPos;

    private Quaternion m_SwordResetRot;

    /// <summary>
    /// Set by NamingDance and read by OnBaseLayerSpecialsEnd to start the rename once the dance
    /// animation finishes.
    /// </summary>
    private bool _renameOnDanceComplete;

    private bool testIdle;

    /// <summary>
    /// Static, so it is shared by all instances. _RefuseAction sets it after showing the refusal
    /// popup and skips the popup while it is set. Nothing in this class clears it.
    /// </summary>
    public static bool refusalMessageActive = false;
    
    private bool _needToSetDelivery = true;

    public static DeliverySpider instance { get; private set; }

    /// <summary>
    /// Once true, RespondToMoltReadiness returns early and _CanInteract refuses taps and swipes.
    /// TriggerReveal sets it back to false.
    /// </summary>
    [HideInInspector]
    public bool informedOfMoltPrep { get; private set; }

    public FreeRoamState roamState { get; private set; }

    public ActionOnTarget onTargetReachedAction { get; private set; }

    /// <summary>
    /// Distance along x used for off-screen floor targets and spawn points. CustomAwake replaces
    /// the default with 13 on screens whose width-to-height ratio is within 0.01 of 4/3, and with
    /// 16 on all other screens.
    /// </summary>
    private float _offScreenDistance = 20f;

    /// <summary>
    /// Height of the arc peak for the leap that ends a stalk.
    /// </summary>
    private float _standardLeapHeight = 0.5f;

    /// <summary>
    /// False while a leap coroutine is moving the spider. The CustomUpdate food triggers wait until
    /// it is true again.
    /// </summary>
    private bool _leapComplete = true;

    /// <summary>
    /// Lets _LeapTo and _JumpToScreen pick slow motion. Both set it back to true when they finish,
    /// and _JumpToFloor does not read it.
    /// </summary>
    private bool _allowSlowMo = true;

    /// <summary>
    /// Seconds left before _DelayedFoodResponse runs. Any negative value means no response is
    /// pending.
    /// </summary>
    private float _delayedFoodTimer = -1f;

    /// <summary>
    /// Keeps the spider hidden until TriggerReveal: the collider is disabled, the spider is parked
    /// at x = 100, and the animator is disabled.
    /// </summary>
    protected override void CustomAwake()
    {
        base.CustomAwake();
        m_Collider.enabled = false;
        base.transform.position = Vector3.right * 100f;
        m_Mecanim.enabled = false;
        autoWander = false;
        _allowAggroTurn = true;
        // Registers these animator state paths with m_MecanimEvents. The OnBaseLayer... handlers
        // further down are named after the same paths.
        m_MecanimEvents.AddStateForEvents("Base Layer.Eating.FeedingLoop");
        m_MecanimEvents.AddStateForEvents("Base Layer.LeftScreenTwitch.DSTLExit");
        m_MecanimEvents.AddStateForEvents("Base Layer.LeftScreenTwitch.DSTLExitFreeRoam");
        m_MecanimEvents.AddStateForEvents("Base Layer.RightScreenTwitch.DSTRExitFreeRoam");
        m_MecanimEvents.AddStateForEvents("Base Layer.LeftScreenTwitch.DSTLEnterFreeRoam");
        m_MecanimEvents.AddStateForEvents("Base Layer.RightScreenTwitch.DSTREnterFreeRoam");
        m_MecanimEvents.AddStateForEvents("Base Layer.Leap");
        m_MecanimEvents.AddStateForEvents("Base Layer.LeftScreenTwitch.DSTLEnter");
        m_MecanimEvents.AddStateForEvents("Base Layer.RightScreenTwitch.DSTREnter");
        m_MecanimEvents.AddStateForEvents("Base Layer.LeftScreenTwitch.DSTLScreenCrawlIdle");
        m_MecanimEvents.AddStateForEvents("Base Layer.RightScreenTwitch.DSTRScreenCrawlIdle");
        m_MecanimEvents.AddStateForEvents("Base Layer.PirateSwordAttack");
        _twitchOffset = Vector3.forward * 0f;
        _ranger = FindObjectOfType<RangeMarker>();
        // Runs for the whole life of the object, pushing mood into the animator once a second.
        StartCoroutine(UpdateWalkingMood());
        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 1.3333334f) < 0.01f)
        {
            _offScreenDistance = 13f;
        }
        else
        {
            _offScreenDistance = 16f;
        }

        // A z of 5 places each point 5 units in front of the camera. Viewport values below 0 or
        // above 1 put the point outside the visible screen.
        _glassLeftOffPos = Camera.main.ViewportToWorldPoint(new Vector3(-0.5f, -0.5f, 5f));
        _glassRightOffPos = Camera.main.ViewportToWorldPoint(new Vector3(1.6f, 1.6f, 5f));
        instance = this;
        // If the saved data says the spider was eating when the scene loaded, the eating sound
        // starts right away.
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding)
        {
            m_SpiderEatingAudio = SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("SpiderSounds", "SpiderEating");
        }
    }

    protected override void CustomStart()
    {
        base.CustomStart();
        playAudio = true;
    }

    /// <summary>
    /// Runs the per-frame checks in a fixed order: saturation, tap calm-down, food in the air, the
    /// delayed food response, food on the floor, arrival on the glass, special feeding sync, and
    /// off-screen arrival. Several blocks start coroutines, so the flags they test (_leapComplete,
    /// _stalking, _specialFeeding) are what stop them from firing again on the next frame.
    /// </summary>
    protected override void CustomUpdate()
    {
        base.CustomUpdate();
        if (m_Mecanim.enabled && _needToSetDelivery && m_PrimaryChild.gameObject.activeInHierarchy)
        {
            _needToSetDelivery = false;
        }

        // Except at life stage 3, saturation follows saturationCurve sampled at experience times
        // 0.01, closing 12.5% of the gap each frame. If the current value is 0.2 and the target is
        // 1, the next frame sets 0.3.
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage != 3 && m_DiffuseMaterial != null)
        {
            float t = saturationCurve.Evaluate(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp * 0.01f);
            m_DiffuseMaterial.SetFloat("_Saturation", Mathf.Lerp(m_DiffuseMaterial.GetFloat("_Saturation"), t, 0.125f));
        }

        if (_responseTimer != null && _responseTimer.TicksSinceLastReset() > 1.5e+007f)
        {
            CalmDown();
            _responseTimer = null;
        }

        if (_swipeTimer > 0f)
        {
            _swipeTimer -= Time.deltaTime;
        }

        // Handles food that is not on the floor, such as food held by the user, while the spider
        // stands on the floor and is not already stalking, leaping or doing a special attack.
        if (_foodTarget2 != null && !_foodTarget2.onFloor && !_isOnGlass && !_stalking && _foodTarget2.isAlive &&
            _leapComplete && !_specialFeeding)
        {
            // Special path: when the timer runs out, a Shoot or Spit bundle fires its attack. For
            // any other feed type, including Sword, no attack plays, but special eating is still
            // switched off, so the floor sword attack cannot happen for this food.
            if (_allowSpecialEating)
            {
                if (_theftTriggerTimer > 0f)
                {
                    _theftTriggerTimer -= Time.deltaTime;
                    if (_theftTriggerTimer <= 0f)
                    {
                        _theftTriggerTimer = -1f;
                        if (m_ActiveDataBundle != null)
                        {
                            switch (m_ActiveDataBundle.m_SpecialFeeding)
                            {
                                case SpiderDataBundle.SpecialFeedType.Shoot:
                                    _SpecialFeedShoot(_foodTarget2.transform);
                                    break;
                                case SpiderDataBundle.SpecialFeedType.Spit:
                                    _SpecialFeedSpit(_foodTarget2.transform);
                                    break;
                            }
                            DebugLog("Disabled special eating");
                            _allowSpecialEating = false;
                        }
                    }
                }
            }
            else if (Mathf.Abs(base.transform.position.x - _foodTarget2.transform.position.x) <= 4f && _foodTarget2.beingDragged)
            {
                if (currentAggroTarget == null)
                {
                    SetAgrressionState(AggressionState.Aggressive, _foodTarget2.transform);
                    _theftTriggerTimer = Random.Range(1f, 3f);
                }
                else if (_theftTriggerTimer > 0f)
                {
                    _theftTriggerTimer -= Time.deltaTime;
                    if (_theftTriggerTimer <= 0f)
                    {
                        _TriggerStealFromHand();
                    }
                }
            }
            else if (_theftTriggerTimer > 0f)
            {
                _CancelFoodTheft();
            }
        }

        // CancelInvoke runs every frame while the countdown is active, so no scheduled action can
        // fire before the spider goes after the landed food.
        if (_delayedFoodTimer >= 0f)
        {
            CancelInvoke();
            _delayedFoodTimer -= Time.deltaTime;
            if (_delayedFoodTimer <= 0f)
            {
                _delayedFoodTimer = -1f;
                _DelayedFoodResponse();
            }
        }

        // Food on the floor within its spookRange starts a stalk or sword attack. A flying food
        // qualifies only when it is stunned, and waiting for _leapComplete stops this from firing
        // again during the leap.
        if (!_stalking && _foodTarget2 != null && _foodTarget2.onFloor && _foodTarget2.isAlive && Vector3.Distance(base.transform.position, _foodTarget2.transform.position) <= _foodTarget2.spookRange && _leapComplete)
        {
            FlyingFood flyingFood = _foodTarget2 as FlyingFood;
            if (!(flyingFood != null) || flyingFood.isStunned)
            {
                DebugLog("Triggering ground eating. special type: " + ((m_ActiveDataBundle == null) ? string.Empty : m_ActiveDataBundle.m_SpecialFeeding.ToString()) + "   allow special: " + _allowSpecialEating);
                // A Pirate-style sword attack waits until the spider is within 4 units. Until then
                // it only blocks idle decoration and does not stalk.
                if (m_ActiveDataBundle != null && m_ActiveDataBundle.m_SpecialFeeding == SpiderDataBundle.SpecialFeedType.Sword && _allowSpecialEating)
                {
                    _allowDecoration = false;
                    if (Vector3.Distance(base.transform.position, _foodTarget2.transform.position) <= 4f)
                    {
                        _foodTarget2.Spook();
                        _allowSpecialEating = false;
                        _leapComplete = false;
                        DebugLog("PIRATE SPECIAL!");
                        _SpecialFeedSword(_foodTarget2.transform);
                    }
                }
                else
                {
                    // A stalk lasts a random 2.5 to 4 seconds before the leap.
                    _foodTarget2.Spook();
                    onTargetReachedAction = ActionOnTarget.RandomTimed;
                    CancelInvoke();
                    DebugLog("Triggering Stalk.");
                    StartCoroutine(_StalkFood(Random.Range(2.5f, 4f)));
                }
            }
        }

        // Arrival on the glass while crawling in from the left or right. It fires once, because
        // _staticOnGlass becomes true and the check then fails.
        if ((roamState == FreeRoamState.OnGlassLeft || roamState == FreeRoamState.OnGlassRight) && m_Mecanim.GetBool(_walkingParamBool) && Vector3.Distance(base.transform.position, m_TargetPosition) < m_TargetDistanceThreshold && !_staticOnGlass)
        {
            _OnTargetReached();
            m_Mecanim.SetBool(_walkingParamBool, false);
            _staticOnGlass = true;
        }

        // Special effects run only when the spider data is marked special. Each frame reads the
        // SpecialCurve value from the animator.
        if (_specialFeeding && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsSpecial)
        {
            float @float = m_Mecanim.GetFloat("SpecialCurve");
            if (@float > 0f)
            {
                switch (_specialFeedingAnim)
                {
                    case SpecialFeedingType.Shoot:
                        if (_prevSpecialCurve <= 0f)
                        {
                            _SpecialFoodLookAtBackup();
                            RobotLaser robotLaser = FindObjectOfType(typeof(RobotLaser)) as RobotLaser;
                            if (robotLaser != null && _foodTarget2 != null)
                            {
                                // Fires from the eyes position. The first shot at a food passes
                                // false and every later shot passes true.
                                robotLaser.Shoot(eyes.position, _foodTarget2, 64f, _killNextShot);
                                _killNextShot = true;
                            }
                        }
                        break;
                    case SpecialFeedingType.Spit:
                        if (_prevSpecialCurve <= 0f)
                        {
                            _SpecialFoodLookAtBackup();
                            spitParticles.Trigger((m_ActiveDataBundle == null) ? string.Empty : m_ActiveDataBundle.m_ParticleType);
                            m_Mecanim.SetBool("SpecialSpit", false);
                            // The spit hit is applied 0.5 seconds later by _DelayedSpitResponse.
                            Invoke("_DelayedSpitResponse", 0.5f);
                        }
                        break;
                    // Sets the separate sword Animation to the animator state's normalizedTime
                    // each frame, so the sword swing stays in step with the spider's attack
                    // animation.
                    case SpecialFeedingType.Sword:
                        {
                            AnimatorStateInfo currentAnimatorStateInfo = m_Mecanim.GetCurrentAnimatorStateInfo(0);
                            if (!m_SwordAnim.isPlaying)
                            {
                                m_SwordAnim.Play();
                            }
                            m_SwordAnim["PirateSwordAttackWithEvents"].normalizedTime = currentAnimatorStateInfo.normalizedTime;
                            m_Mecanim.SetBool("SpecialSword", false);
                            m_SwordAnim.transform.localEulerAngles = Vector3.zero;
                            m_SwordAnim.transform.localPosition = Vector3.zero;
                            _SpecialFoodLookAtBackup();
                            break;
                        }
                }
            }
            // Keeps the spit particles pointed at the food for as long as the special lasts.
            if (_specialFeedingAnim == SpecialFeedingType.Spit && _foodTarget2 != null)
            {
                spitParticles.transform.rotation = Quaternion.LookRotation(_foodTarget2.transform.position - spitParticles.transform.position, Vector3.up);
            }
            _prevSpecialCurve = @float;
        }

        // Counts the floor walk toward an edge as arrived once x is within the threshold of the
        // off-screen distance. With 16 and a threshold of 1, the walk to the right ends at x >=
        // 15.
        if (roamState == FreeRoamState.LeavingRight && base.transform.position.x >= _offScreenDistance - m_TargetDistanceThreshold || roamState == FreeRoamState.LeavingLeft && base.transform.position.x <= 0f - _offScreenDistance + m_TargetDistanceThreshold)
        {
            _OnTargetReached();
        }
    }

    /// <summary>
    /// A tap on the spider. If _CanInteract allows it, the spider reacts, gives mood and XP or
    /// moves the tutorial on, and the tap is consumed. Otherwise, a tap on a spider resting on the
    /// glass plays a random trick.
    /// </summary>
    public override void ReactToTouch(RaycastHit touch, Ray sourceRay)
    {
        if (_CanInteract())
        {
            base.ReactToTouch(touch, sourceRay);
            _respondingToSwipe = false;
            currentState = State.Other;
            CancelInvoke("DoTheHappyDance");
            GoalSystem.instance.ModifyObjectiveValue("TAP_SCREEN");
            if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
            {
                // After the tutorial, each accepted tap adds 2 mood and 1 XP.
                SingletonMonoBehaviour<SpiderDataController>.Instance.IncreaseAttributeValue(ref SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood, 2f);
                SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.AddXP(1);
            }
            else if (!GoalSystem.instance.GoalIsComplete(TAP_GOAL) && m_PlayTutorial)
            {
                _moveTutorialComplete = false;
                SingletonMonoBehaviour<UI>.Instance.TutorialPopup.ResetRightHand();
                SingletonMonoBehaviour<UI>.Instance.TutorialPopup.ActivateSwipeRightHand();
                m_PlayTutorial = false;
            }

            if (!informedOfMoltPrep)
            {
                // The first roll is overwritten. Health sets the upper bound, which Random.Range
                // excludes. At 100 health the bound is 4, so all four reactions can happen. At 60
                // it is floor(2.4) = 2, which allows only rearing or pouncing. Below 25 the range
                // is (0,0), which returns 0, so the spider always rears aggressively.
                int num = Random.Range(0, 4);
                num = Random.Range(0, Mathf.FloorToInt(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health / 100f * 4f));

                // Turns the spider to face the camera on the floor plane before the rear or
                // pounce.
                Vector3 vector3 = Camera.main.transform.position - transform.position;
                vector3.y = 0f;
                switch (num)
                {
                    case 0:
                        ForcePosition(transform.position, vector3);
                        _RearAggressive();
                        _reactingToTap = true;
                        break;
                    case 1:
                        ForcePosition(transform.position, vector3);
                        _PounceOnSpot();
                        _reactingToTap = true;
                        break;
                    case 2:
                        ForcePosition(transform.position, vector3);
                        _RearDeffensive();
                        _reactingToTap = true;
                        break;
                    case 3:
                        _MoveToRandomTarget(BaseSpider.m_FAST_SPEED);
                        break;
                }
            }
            if (RSPCore.useAnalytics)
            {
                string eventName = "TappedSpiderDelivery";
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    {
                        "Spider",
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species
                    }
                };
                SpidersMetrics.LogEventWithParameters(eventName, parameters);
            }
            CrateDeliveryController.instance.ConsumeTapEvent();
        }
        else if (allowInteraction && _staticOnGlass && !_isUsingOldGlassAnims && !_isSpecialIdling)
        {
            Debug.Log("Tapping on glass");
            // The upper bound is exclusive, so this picks 1 to 4, one value per trick.
            switch (Random.Range(1, 5))
            {
                case 1:
                    PerformSpecial(SpecialIdleAnims.Backflip);
                    break;
                case 2:
                    PerformSpecial(SpecialIdleAnims.DanceSpin);
                    break;
                case 3:
                    PerformSpecial(SpecialIdleAnims.FrontRoll);
                    break;
                case 4:
                    PerformSpecial(SpecialIdleAnims.MexicanWave);
                    break;
            }
            CrateDeliveryController.instance.ConsumeTapEvent();
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Besides the base setup, it sets top speed from species size and builds the pirate sword. A
    /// size of 0.5 gives 1.75 / 0.5 = 3.5.
    /// </summary>
    public override void InitWithBundle(SpiderDataBundle bundle)
    {
        base.InitWithBundle(bundle);
        if (!SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsSpecial && m_DiffuseMaterial != null)
        {
            m_DiffuseMaterial.SetFloat("_Saturation", 1f);
        }
        maxSpeed = 1.75f;
        maxSpeed *= 1f / m_SpeciesSize;
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species == "Pirate")
        {
            // The sword matches the spider's position and scale, is turned 180 degrees about the
            // spider's up axis, and is then parented to the abdomen. The local pose after
            // parenting is saved as the rest pose.
            m_SwordAnim = Instantiate(Resources.Load<GameObject>("Sword")).GetComponent<Animation>();
            m_SwordAnim.transform.position = base.transform.position;
            m_SwordAnim.transform.localScale = base.transform.localScale;
            m_SwordAnim.transform.rotation = base.transform.rotation * Quaternion.AngleAxis(180, base.transform.up);
            m_SwordAnim.transform.parent = m_AbdomenAnchor;
            m_SwordResetPos = m_SwordAnim.transform.localPosition;
            m_SwordResetRot = m_SwordAnim.transform.localRotation;
        }
    }

    /// <summary>
    /// Moves the spider to m_InitPosition facing -Z, enables collision and the animator, and starts
    /// roaming. The first main-area action is scheduled only once the move tutorial is complete.
    /// </summary>
    public override void TriggerReveal()
    {
        base.TriggerReveal();
        informedOfMoltPrep = false;
        CancelInvoke();
        m_Collider.enabled = true;
        m_TargetHeading = -Vector3.forward;
        transform.rotation = Quaternion.LookRotation(m_TargetHeading, Vector3.up);
        _velocity = m_TargetHeading;
        DebugLog("Pos Set Reveal");
        transform.position = m_InitPosition;
        m_TargetPosition = transform.position;
        m_Mecanim.enabled = true;
        m_Mecanim.SetBool(_moltingParamBool, false);
        _needToSetDelivery = true;
        SetFreeRoamState(FreeRoamState.Roaming);
        onTargetReachedAction = ActionOnTarget.RandomTimed;
        m_Mecanim.SetBool("AllowFreeRoam", CrateDeliveryController.AllowFreeRoam);
        m_Mecanim.SetBool("PrepForMolt", false);
        if (_moveTutorialComplete)
        {
            // Waits 3 to 10 seconds scaled by 1.5, so 4.5 to 15 seconds.
            Invoke("_ChooseMainAreaAction", Random.Range(3f, 10f) * 1.5f);
        }
        if (m_DiffuseMaterial.HasProperty("_Saturation"))
        {
            m_DiffuseMaterial.SetFloat("_Saturation", 1f);
        }
    }

    protected override void _OnAggressiveResponse()
    {
        base._OnAggressiveResponse();
    }

    protected override void _OnDefensiveResponse()
    {
        base._OnDefensiveResponse();
    }

    protected override void _OnJumpAttackResponse()
    {
        base._OnJumpAttackResponse();
    }

    /// <summary>
    /// On the floor, a target above the ground is flattened to y = 0, while a target below the
    /// ground is kept. Calling this cancels every pending Invoke, which is why later steps are
    /// scheduled only after the target is set.
    /// </summary>
    public override void SetTarget(Vector3 position)
    {
        if (!_isOnGlass && position.y > 0f)
        {
            position.y = 0;
        }

        CancelInvoke();
        base.SetTarget(position);
        if (!_isOnGlass)
        {
            ignoreAngles = false;
        }
    }

    /// <summary>
    /// Main arrival handler. It cancels pending invokes, then either goes onto the glass after a
    /// swipe, rolls over for a molt, or acts on roamState, often by scheduling the next step 3 to
    /// 10 seconds later.
    /// </summary>
    protected override void _OnTargetReached()
    {
        base._OnTargetReached();
        CancelInvoke();
        if (onTargetReachedAction != ActionOnTarget.CenterForAR && onTargetReachedAction != ActionOnTarget.ExitForAR
            && onTargetReachedAction != ActionOnTarget.MoveToFood)
        {
            // Idle decoration stays off during AR moves and food pursuit, and is turned back on
            // for any other arrival.
            _allowDecoration = true;
        }
        _staticOnGlass = _isOnGlass;
        // After a swipe, the sign of x picks the glass side. Arriving at x = -16 enters from the
        // left.
        if (_respondingToSwipe)
        {
            if (base.transform.position.x > 0f)
            {
                EnterGlassRight();
            }
            else
            {
                EnterGlassLeft();
            }
        }
        else
        {
            if (onTargetReachedAction == ActionOnTarget.PrepForMolt)
            {
                RollOntoBackForMolt();
                return;
            }
            float num = Random.Range(3f, 10f);
            switch (roamState)
            {
                case FreeRoamState.Roaming:
                    // On arrival for AR, spawns a teleporter at the spider's feet, 0.1 above the
                    // floor and scaled to 4 times the species size. Nothing else is scheduled
                    // here.
                    if (onTargetReachedAction == ActionOnTarget.CenterForAR || onTargetReachedAction == ActionOnTarget.ExitForAR)
                    {
                        Debug.Log("TELEPORT TO AUGMENTED REALITY");
                        GameObject gameObject = Instantiate(Resources.Load("Teleporter", typeof(GameObject))) as GameObject;
                        gameObject.transform.parent = GameObject.FindWithTag("MainGame").transform;
                        Vector3 position = base.transform.position;
                        position.y = 0.1f;
                        gameObject.transform.position = position;
                        gameObject.transform.localScale = Vector3.one * 4f * m_SpeciesSize;
                    }
                    else if (onTargetReachedAction == ActionOnTarget.MoveToFood)
                    {
                        FlyingFood lFFood = _foodTarget2 as FlyingFood;
                        // Food that is still flying makes the spider jump onto the screen after
                        // 0.5 to 4 seconds. Any other food is walked to directly. If _foodTarget2
                        // is null, the exception is caught and logged.
                        if (lFFood != null && !lFFood.isStunned)
                        {
                            Invoke("_CatchFlyingOnScreen", Random.Range(0.5f, 4f));
                        }
                        else
                        {
                            try
                            {
                                SetTarget(_foodTarget2.transform.position);
                            }
                            catch
                            {
                                Debug.LogError("Couldn't set target for action.");
                            }
                        }
                    }
                    else if (!_stalking)
                    {
                        Invoke("_ChooseMainAreaAction", num);
                        Debug.Log("Setting invoke for main area action.");
                    }
                    break;
                // Reached the left edge and now waits off screen. If food exists the spider walks
                // back to the origin. Otherwise it enters the glass from the left after 3 to 10
                // seconds.
                case FreeRoamState.LeavingLeft:
                    SetFreeRoamState(FreeRoamState.StaticLeft);
                    if (_foodTarget2 != null)
                    {
                        Debug.Log("Food in scene, returning to center.");
                        SetTarget(Vector3.zero);
                    }
                    else
                    {
                        Invoke("_ChooseLeftAction", num);
                        Debug.Log("Setting invoke for left action.");
                    }
                    break;
                case FreeRoamState.LeavingRight:
                    SetFreeRoamState(FreeRoamState.StaticRight);
                    if (_foodTarget2 != null)
                    {
                        Debug.Log("Food in scene, returning to center.");
                        SetTarget(Vector3.zero);
                    }
                    else
                    {
                        Invoke("_ChooseRightAction", num);
                        Debug.Log("Setting invoke for right action.");
                    }
                    break;
                case FreeRoamState.LeavingGlassAnywhere:
                    StartCoroutine(DropIn());
                    break;
                case FreeRoamState.LeavingGlassLeft:
                    _ContinueFromGlassLeft();
                    break;
                case FreeRoamState.LeavingGlassRight:
                    _ContinueFromGlassRight();
                    break;
            }
        }
    }

    /// <summary>
    /// When mood divided by 100 is above m_SMALL_SCALE, picks any decoration from 0 to 5. Otherwise
    /// it defers to the base choice.
    /// </summary>
    protected override int SelectIdleDecoration()
    {
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood / 100f > m_SMALL_SCALE)
        {
            return Random.Range(0, 6);
        }
        return base.SelectIdleDecoration();
    }

    /// <summary>
    /// Schedules itself again every 12 seconds. It stops after an accepted tap or any call to
    /// CancelInvoke().
    /// </summary>
    public void DoTheHappyDance()
    {
        if (Random.value >= 0.5f)
        {
            PerformSpecial(SpecialIdleAnims.DanceSpin);
        }
        else
        {
            PerformSpecial(SpecialIdleAnims.MexicanWave);
        }
        Invoke("DoTheHappyDance", 12f);
    }

    public void NamingDance()
    {
        _renameOnDanceComplete = true;
        PerformSpecial(SpecialIdleAnims.DanceSpin);
    }

    public void ReactToSpray()
    {
        if (!_isOnGlass)
        {
            PerformSpecial(SpecialIdleAnims.WetShake);
        }
    }

    public void KillFoodIfNotDead()
    {
        if (_foodTarget2 != null && _foodTarget2.isAlive)
        {
            _foodTarget2.Capture();
        }
    }

    /// <summary>
    /// Plays a backflip and shrinks the spider to nothing over one second.
    /// </summary>
    public void HideForAR()
    {
        _allowDecoration = true;
        PerformSpecial(SpecialIdleAnims.Backflip);
        StartCoroutine(_SlowScale());
    }

    /// <summary>
    /// From the glass, the spider jumps down toward the origin with CenterForAR, and _JumpToFloor
    /// calls _OnTargetReached on landing. From the floor, it walks to the origin with ExitForAR, or
    /// counts as arrived at once if it is already within the threshold.
    /// </summary>
    public void PrepForAR()
    {
        DebugLog("PREP FOR AR");
        CancelInvoke();
        _respondingToSwipe = false;
        _allowDecoration = false;
        if (_isOnGlass)
        {
            _staticOnGlass = true;
            if (_isUsingOldGlassAnims)
            {
                _LeaveGlass();
                onTargetReachedAction = ActionOnTarget.CenterForAR;
            }
            else
            {
                onTargetReachedAction = ActionOnTarget.CenterForAR;
                StartCoroutine(_JumpToFloor(Vector3.zero, false));
            }
        }
        else
        {
            onTargetReachedAction = ActionOnTarget.ExitForAR;
            SetFreeRoamState(FreeRoamState.Roaming);
            if (base.transform.position.magnitude <= m_TargetDistanceThreshold)
            {
                m_TargetPosition = base.transform.position;
                m_TargetHeading = base.transform.forward;
                _OnTargetReached();
            }
            else
            {
                SetTarget(Vector3.zero);
            }
        }
    }

    /// <summary>
    /// Runs only once until TriggerReveal clears the flag. The spider moves to the middle by
    /// walking or by jumping off the glass, unless it is roaming within 2 units of the origin, in
    /// which case it rolls over at once.
    /// </summary>
    public void RespondToMoltReadiness()
    {
        if (informedOfMoltPrep)
        {
            return;
        }
        informedOfMoltPrep = true;
        CancelInvoke();
        DebugLog("Responding to molt readiness");
        switch (roamState)
        {
            case FreeRoamState.Roaming:
                if (base.transform.position.magnitude > 2f)
                {
                    DebugLog("Need to move to the middle, setting target action as prep for molt");
                    onTargetReachedAction = ActionOnTarget.PrepForMolt;
                    SetTarget(Vector3.zero);
                }
                else
                {
                    DebugLog("Near enough to middle, triggering back roll.");
                    RollOntoBackForMolt();
                }
                break;
            case FreeRoamState.StaticRight:
            case FreeRoamState.StaticLeft:
            case FreeRoamState.LeavingLeft:
            case FreeRoamState.LeavingRight:
                DebugLog("Need to move to the middle, setting target action as prep for molt");
                onTargetReachedAction = ActionOnTarget.PrepForMolt;
                SetTarget(Vector3.zero);
                break;
            case FreeRoamState.OnGlassLeft:
            case FreeRoamState.OnGlassRight:
            case FreeRoamState.OnGlassAnywhere:
            case FreeRoamState.LeavingGlassLeft:
            case FreeRoamState.LeavingGlassRight:
            case FreeRoamState.LeavingGlassAnywhere:
                DebugLog("Need to move to the middle, setting target action as prep for molt");
                onTargetReachedAction = ActionOnTarget.PrepForMolt;
                StartCoroutine(_JumpToFloor(Vector3.zero, false));
                break;
        }
        // Sets PrepForMolt for every state, including the immediate roll.
        onTargetReachedAction = ActionOnTarget.PrepForMolt;
    }

    public void RollOntoBackForMolt()
    {
        m_Mecanim.SetBool("PrepForMolt", true);
    }

    public void FlyingFoodStunned()
    {
        CancelInvoke();
    }

    /// <summary>
    /// Called when the user lets go of food, and first drops any pending theft. Flying food
    /// released while the spider is on the glass is slowed and sent to a point in front of the
    /// origin while the spider jumps down. In every other case the spider forgets the food.
    /// </summary>
    public void FoodDropped(DropableFood food)
    {
        _CancelFoodTheft();
        DebugLog("FOOD DROPPED");
        FlyingFood flyingFood = food as FlyingFood;
        if (_isOnGlass && flyingFood != null)
        {
            DebugLog("SPIDER IS ON GLASS");
            if (_isUsingOldGlassAnims)
            {
                _LeaveGlass();
                onTargetReachedAction = ActionOnTarget.MoveToFood;
                return;
            }
            DebugLog("Launch to food.");
            onTargetReachedAction = ActionOnTarget.MoveToFood;
            // Quarter speed, aimed 2 units toward -Z and 1 unit up.
            food.moveSpeed *= 0.25f;
            (food as FlyingFood).SetTarget(Vector3.forward * -2f + Vector3.up, false);
            StartCoroutine(_JumpToFloor(Vector3.zero, false));
        }
        else
        {
            ForgetFood();
        }
    }

    public bool IsThreat()
    {
        return !_isOnGlass;
    }

    /// <summary>
    /// Sets m_TargetHeading as well as the rotation, so the stored heading matches the new facing.
    /// </summary>
    public void ForcePosition(Vector3 position, Vector3 lookDirection)
    {
        DebugLog("ForcePosition() Called: pos = " + position.ToString() + "   direction = " + lookDirection.ToString());
        base.transform.position = position;
        m_TargetHeading = lookDirection;
        base.transform.rotation = Quaternion.LookRotation(lookDirection, Vector3.up);
    }

    /// <summary>
    /// Deactivating the GameObject also stops every coroutine running on this behaviour.
    /// </summary>
    public void HideForMolt()
    {
        m_Mecanim.SetBool(_moltingParamBool, true);
        m_Mecanim.SetBool("PrepForMolt", false);
        transform.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Makes this food the target. On the glass the spider leaves it to go after the food, and on
    /// the floor pending invokes are cancelled. A coin flip decides whether a special attack is
    /// allowed, which arms its 1 to 3 second timer, and the first laser shot will not kill.
    /// </summary>
    public void SetFoodTarget2(DropableFood food, bool triggerRearing)
    {
        DebugLog("Spider food target set: " + food.name);
        _foodTarget2 = food;
        if (_isOnGlass)
        {
            _staticOnGlass = true;
            _LeaveGlass();
            onTargetReachedAction = ActionOnTarget.MoveToFood;
        }
        else
        {
            CancelInvoke();
        }
        _allowSpecialEating = Random.Range(0, 2) == 0;
        if (_allowSpecialEating)
        {
            _theftTriggerTimer = Random.Range(1f, 3f);
        }
        _killNextShot = false;
        _allowDecoration = false;
    }

    /// <summary>
    /// Creates the feedback particles only once. Later calls do nothing while the object still
    /// exists.
    /// </summary>
    public void ParticleResponse()
    {
        if (_feedbackParticles == null)
        {
            _feedbackParticles = Instantiate(Resources.Load("FeedbackParticles", typeof(FeedbackParticles))) as FeedbackParticles;
            _feedbackParticles.transform.parent = base.transform;
            _feedbackParticles.transform.localPosition = Vector3.up * 1f;
            _feedbackParticles.TriggerHealth();
        }
    }

    public void StopParticles()
    {
        if (_feedbackParticles != null)
        {
            _feedbackParticles.Stop();
        }
    }

    public void ForgetFood()
    {
        _foodTarget2 = null;
    }

    /// <summary>
    /// Flying food gets a response at once. Other food waits 2 to 4 seconds scaled by health / 100:
    /// at 50 health with a roll of 3 the wait is 1.5 seconds, and at 0 health it runs on the next
    /// frame.
    /// </summary>
    public void OnFoodLanded2(DropableFood food)
    {
        _delayedFood = food;
        if (food is FlyingFood)
        {
            _DelayedFoodResponse();
        }
        else
        {
            float num = 1f;
            num = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health / 100f;
            _delayedFoodTimer = Random.Range(2f, 4f) * num;
            DebugLog("Health: " + num + "   setting delay timer: " + _delayedFoodTimer);
        }
    }

    /// <summary>
    /// Ends eating. The spider returns to idle, or leaves the glass if it is higher than 0.5. The
    /// feed goal advances, the remains are created and the food object is destroyed.
    /// </summary>
    public void StopEating()
    {
        StopParticles();
        ResetAggroAnimParams();
        m_Mecanim.SetBool(_eatingParamBool, false);
        m_Mecanim.SetBool(_specialIdleParamBool, false);
        m_Mecanim.SetBool(_idleDecorateParamBool, false);
        if (base.transform.position.y > 0.5f)
        {
            _isOnGlass = true;
        }

        if (_isOnGlass)
        {
            DebugLog("Stopping eating, need to leave glass.");
            currentState = State.Idle;
            SetFreeRoamState(FreeRoamState.OnGlassAnywhere);
            _staticOnGlass = true;
            Invoke("_LeaveGlass", 1f);
        }
        else
        {
            DebugLog("Stopping  eating, on floor, can go straight to idle.");
            EnterIdle();
        }
        if (GoalSystem.instance != null)
        {
            DebugLog("Modifying objective value for eating");
            GoalSystem.instance.ModifyObjectiveValue("FEED_SPIDER");
        }
        if (_foodTarget2 != null)
        {
            DebugLog("Testing food drop viability.");
            FlyingFood flyingFood = _foodTarget2 as FlyingFood;
            if (flyingFood == null || flyingFood.isStunned)
            {
                DebugLog("Food viable.");
                Vector3 position = _foodTarget2.transform.position;
                position.y = 0f;
                // Remains farther than 0.6 of the range from the origin are pulled in along the
                // same direction. With a range of 10, remains at (9,0,0) end up at (6,0,0).
                if (position.magnitude > _ranger.range * MIN_RESPONSE_HAPPINESS)
                {
                    position = Vector3.Normalize(position) * _ranger.range * MIN_RESPONSE_HAPPINESS;
                }
                DeliveryFoodController.instance.CreateFoodRemains(_foodTarget2.name, position);
            }
            else
            {
                DebugLog("Food not viable.");
                DeliveryFoodController.instance.CreateFoodRemains(_foodTarget2.name);
            }

            Destroy(_foodTarget2.gameObject);
        }
    }

    /// <summary>
    /// If the eating timer ran out while the user was away, it goes straight to the finished state.
    /// Otherwise it restores the food at the mouth and the eating animation.
    /// </summary>
    public void ResumeEating()
    {
        DebugLog("EATING: We were eating last time you were here.");
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_TimerCountdown <= 0f)
        {
            DebugLog("EATING: we finished eating when you were gone: (food was " + SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodName + ")");
            if (GoalSystem.instance != null)
            {
                GoalSystem.instance.ModifyObjectiveValue("FEED_SPIDER");
            }
            DeliveryFoodController.instance.CreateFoodRemains(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodName);
        }
        else
        {
            DebugLog("Resuming eating process with food: " + SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodName);
            _foodTarget2 = DeliveryFoodController.instance.GetFoodToResumeEating(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodName);
            if (_foodTarget2 != null)
            {
                m_Mecanim.SetBool(_revealParamBool, false);
                m_Mecanim.SetBool(_eatingParamBool, true);
                _foodTarget2.ResumeAsDead(mouthAnchor.position);
            }
            // Always moves the spider to the range centre facing -Z, even when no food was found
            // to resume.
            ForcePosition(_ranger.transform.position, -Vector3.forward);
        }
    }

    public void ResetAllEating()
    {
        _foodTarget2 = null;
        CancelInvoke();
        m_Mecanim.SetBool(_eatingParamBool, false);
        m_Mecanim.SetBool(_pounceParamBool, false);
        m_Mecanim.SetBool(_aggressiveParamBool, false);
    }

    /// <summary>
    /// Reveals the spider, then moves it to the left or right off-screen point at random and
    /// schedules that side's glass entry after 3 to 10 seconds.
    /// </summary>
    public void StartOffScreen()
    {
        TriggerReveal();
        DebugLog("Starting spider off screen.");
        SetFreeRoamState((Random.value >= 0.5f) ? FreeRoamState.StaticLeft : FreeRoamState.StaticRight);
        base.transform.position = Vector3.right * _offScreenDistance * (float)((roamState == FreeRoamState.StaticRight) ? 1 : (-1));
        if (roamState == FreeRoamState.StaticLeft)
        {
            Invoke("_ChooseLeftAction", Random.Range(3f, 10f));
        }
        else if (roamState == FreeRoamState.StaticRight)
        {
            Invoke("_ChooseRightAction", Random.Range(3f, 10f));
        }
    }

    /// <summary>
    /// Targets can always be set when free roam is off. With free roam on, they can be set only
    /// while there is no food.
    /// </summary>
    public bool CanSetTarget()
    {
        if (!CrateDeliveryController.AllowFreeRoam)
        {
            return true;
        }
        return _foodTarget2 == null;
    }

    /// <summary>
    /// Sets _staticOnGlass first, because _LeaveGlass does nothing unless it is set.
    /// </summary>
    public void EnsureOffGlass()
    {
        DebugLog("Leave glass requested, is on glass? " + _isOnGlass);
        if (_isOnGlass)
        {
            _staticOnGlass = true;
            _LeaveGlass();
        }
    }

    public bool RespondingToSwipe()
    {
        return _respondingToSwipe;
    }

    /// <summary>
    /// Turns to face the food on the floor plane. It dereferences _foodTarget2, so the food must
    /// still exist.
    /// </summary>
    private void _SpecialFoodLookAtBackup()
    {
        Vector3 vector = _foodTarget2.transform.position - base.transform.position;
        vector.y = 0f;
        m_TargetHeading = vector.normalized;
        base.transform.rotation = Quaternion.LookRotation(m_TargetHeading, Vector3.up);
    }

    private void _DelayedSpitResponse()
    {
        if (_foodTarget2 != null)
        {
            _foodTarget2.GetShot();
        }
    }

    /// <summary>
    /// Adopts the parked food. On the floor the spider walks to it, or runs the flying-food logic.
    /// On the glass it only leaves the glass.
    /// </summary>
    private void _DelayedFoodResponse()
    {
        _foodTarget2 = _delayedFood;
        _delayedFood = null;
        if (!_isOnGlass)
        {
            DebugLog("SPIDER: Notified of food hitting floor.");
            ignoreAngles = false;
            _respondingToSwipe = false;
            SetFreeRoamState(FreeRoamState.Roaming);
            speedModifier = m_NORMAL_SPEED;
            onTargetReachedAction = ActionOnTarget.MoveToFood;
            if (_foodTarget2 is FlyingFood)
            {
                _FlyingFoodDropped(_foodTarget2 as FlyingFood);
            }
            else
            {
                SetTarget(_foodTarget2.transform.position);
            }
        }
        else
        {
            _staticOnGlass = true;
            _LeaveGlass();
        }
    }

    /// <summary>
    /// Scales between zero and the starting scale using arScaleCurve over one second, then forces
    /// the scale to zero whatever the curve's last value was.
    /// </summary>
    private IEnumerator _SlowScale()
    {
        float elapsed = 0f;
        float duration = 1.0f;
        Vector3 initScale = transform.localScale;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            transform.localScale = Vector3.Lerp(Vector3.zero, initScale, arScaleCurve.Evaluate(elapsed / duration));
            yield return null;
        }
        transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Disarms the theft timer. If the spider had an aggression target, it also cancels invokes,
    /// goes idle and clears the aggression state.
    /// </summary>
    private void _CancelFoodTheft()
    {
        _theftTriggerTimer = -1f;
        if (currentAggroTarget != null)
        {
            CancelInvoke();
            EnterIdle();
            SetAgrressionState(AggressionState.None, null);
        }
    }

    /// <summary>
    /// Puts the spider on the floor at the left off-screen point facing +X. Then it either runs in
    /// fast to the range centre for AR, goes after the food, or walks to a random target after 0.25
    /// seconds.
    /// </summary>
    private void _ContinueFromGlassLeft()
    {
        DebugLog("Leaving left action on target = " + onTargetReachedAction);
        _isOnGlass = false;
        ForcePosition(Vector3.right * (-_offScreenDistance), Vector3.right);
        ignoreAngles = false;
        SetFreeRoamState(FreeRoamState.Roaming);
        if (onTargetReachedAction == ActionOnTarget.CenterForAR || onTargetReachedAction == ActionOnTarget.ExitForAR)
        {
            SetTarget(_ranger.transform.position);
            speedModifier = m_FAST_SPEED;
            onTargetReachedAction = ActionOnTarget.ExitForAR;
        }
        else if (onTargetReachedAction == ActionOnTarget.MoveToFood && _foodTarget2 != null)
        {
            _ChooseMainAreaAction();
        }
        else
        {
            Invoke("_DelayedSetTarget", 0.25f);
        }
    }

    /// <summary>
    /// Mirror of the left case, starting at +X and facing -X. Only CenterForAR leads to the AR run.
    /// </summary>
    private void _ContinueFromGlassRight()
    {
        DebugLog("Leaving right action on target = " + onTargetReachedAction);
        ForcePosition(Vector3.right * _offScreenDistance, -Vector3.right);
        _isOnGlass = false;
        ignoreAngles = false;
        SetFreeRoamState(FreeRoamState.Roaming);
        if (onTargetReachedAction == ActionOnTarget.CenterForAR)
        {
            SetTarget(_ranger.transform.position);
            speedModifier = m_FAST_SPEED;
            onTargetReachedAction = ActionOnTarget.ExitForAR;
        }
        else if (onTargetReachedAction == ActionOnTarget.MoveToFood && _foodTarget2 != null)
        {
            _ChooseMainAreaAction();
        }
        else
        {
            Invoke("_DelayedSetTarget", 0.25f);
        }
    }

    /// <summary>
    /// Leaps toward the dragged food. The height argument is the food's height above the spider
    /// minus 1.5, and the horizontal offset is passed through _ranger.MinToRange.
    /// </summary>
    private void _TriggerStealFromHand()
    {
        if (_foodTarget2 != null && _foodTarget2.beingDragged && _foodTarget2.beingDragged)
        {
            DebugLog("TRIGGERING THEFT ATTEMPT");
            Vector3 vector = _foodTarget2.transform.position - base.transform.position;
            float lTargetYDelta = vector.y - 1.5f;
            vector.y = 0f;
            _attemptingFoodTheft = true;
            StartCoroutine(_LeapTo(_ranger.MinToRange(vector), lTargetYDelta));
        }
    }

    /// <summary>
    /// Maps mood from 0 to 100 onto -1 to 1 once a second. A mood of 75 gives 0.5.
    /// </summary>
    private IEnumerator UpdateWalkingMood()
    {
        while (true)
        {
            float val = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood / 100f * 2f - 1f;
            m_Mecanim.SetFloat("WalkingMood", val);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Reaching MainIdle clears the tap lock. Interaction is refused while the spider is on the
    /// glass, any FlyingFood exists, the spider must molt, is feeding, is molting or has no
    /// nickname, molt prep is under way, the glass is being cleaned, the sprayer is active, an AR
    /// move is running, a swipe runs before the move tutorial is complete, a special idle is
    /// playing, or a tap reaction is still going.
    /// </summary>
    private bool _CanInteract()
    {
        if (m_Mecanim.GetCurrentAnimatorStateInfo(0).IsName("MainIdle"))
        {
            _isIdle = true;
            _reactingToTap = false;
        }

        DebugLog("Interaciton check: \nisIdle > " + _isIdle + "\nis special idle > " + _isSpecialIdling + "\nTap Reacting > " + _reactingToTap + "\nIsOnGlass > " + _isOnGlass + "\nAllowInteraction > " + allowInteraction);
        if (!allowInteraction || _isOnGlass 
            || FindObjectOfType(typeof(FlyingFood)) != null
            || (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData != null && (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt 
            || SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding 
            || SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting 
            || string.IsNullOrEmpty(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname))) 
            || informedOfMoltPrep || (SingletonMonoBehaviour<DirtyGlass>.Instance != null && SingletonMonoBehaviour<DirtyGlass>.Instance.m_IsCleaning) 
            || (!(HumiditySprayer.instance == null) && HumiditySprayer.instance.isActive) || onTargetReachedAction == ActionOnTarget.ExitForAR || onTargetReachedAction == ActionOnTarget.CenterForAR 
            || (_respondingToSwipe && !_moveTutorialComplete) || _isSpecialIdling || _reactingToTap)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Offsets the range centre along x and z by the range times a Mathfx.RandomUnitScalar value
    /// for each axis, then passes the result through _ranger.MinToRange.
    /// </summary>
    private Vector3 _GetRandomPosition()
    {
        Vector3 a = _ranger.transform.position + Vector3.right * _ranger.range
                    * Mathfx.RandomUnitScalar() + Vector3.forward * _ranger.range * Mathfx.RandomUnitScalar();
        return _ranger.MinToRange(a);
    }

    private void _DelayedSetTarget()
    {
        // Scales the whole position toward the world origin, not the range centre: (8,0,4) becomes
        // (2,0,1).
        SetTarget(_GetRandomPosition() * 0.25f);
        _respondingToSwipe = false;
        SetFreeRoamState(FreeRoamState.Roaming);
        speedModifier = m_FAST_SPEED;
    }

    /// <summary>
    /// For food on the glass, a spider within range of the centre acts at once. A farther spider
    /// first walks to half the range from the centre on its own side: from x = 12 with centre 0 and
    /// range 6, it walks to x = 3. Stunned food on the floor is walked to directly.
    /// </summary>
    private void _FlyingFoodDropped(FlyingFood foodAsFlying)
    {
        if (foodAsFlying.isOnGlass)
        {
            DebugLog("Flying food is on the glass, plan a jump to it.");
            Vector3 vector = _ranger.transform.position - base.transform.position;
            if (vector.magnitude <= _ranger.range)
            {
                DebugLog("In range of center, Trigger action response now.");
                _OnTargetReached();
            }
            else
            {
                DebugLog("Too far from main area, set target first.");
                SetTarget(_ranger.transform.position + Vector3.right
                                                    * _ranger.range * ((!(vector.x < 0f)) ? (-0.5f) : 0.5f));
            }
        }
        else if (foodAsFlying.onFloor && foodAsFlying.isStunned)
        {
            SetTarget(foodAsFlying.transform.position);
        }
    }

    /// <summary>
    /// Every roamState change goes through here so that the previous state is saved first.
    /// </summary>
    protected void SetFreeRoamState(FreeRoamState newState)
    {
        _prevStateForTutorial = roamState;
        roamState = newState;
    }

    /// <summary>
    /// A null target is ignored. Resetting the previous curve to 0 lets the first rise of
    /// SpecialCurve fire the shot.
    /// </summary>
    private void _SpecialFeedShoot(Transform target)
    {
        if (!(target == null))
        {
            _SpecialFeedingCommon(target);
            m_Mecanim.SetBool("SpecialShoot", true);
            _specialFeedingAnim = SpecialFeedingType.Shoot;
            _prevSpecialCurve = 0f;
        }
    }

    private void _SpecialFeedSpit(Transform target)
    {
        if (!(target == null))
        {
            _SpecialFeedingCommon(target);
            m_Mecanim.SetBool("SpecialSpit", true);
            _specialFeedingAnim = SpecialFeedingType.Spit;
            _prevSpecialCurve = 0f;
        }
    }

    /// <summary>
    /// Moves the sword to masterNull with a zeroed pose before setting the animator bool.
    /// CustomUpdate then drives the sword animation until the sword-end callback puts it back.
    /// </summary>
    private void _SpecialFeedSword(Transform target)
    {
        if (!(target == null))
        {
            DebugLog("Sword attack with target: " + target.name);
            _SpecialFeedingCommon(target);
            _specialFeedingAnim = SpecialFeedingType.Sword;
            _prevSpecialCurve = 1f;
            m_SwordAnim.transform.parent = masterNull;
            m_SwordAnim.transform.localEulerAngles = Vector3.zero;
            m_SwordAnim.transform.localPosition = Vector3.zero;
            m_Mecanim.SetBool("SpecialSword", true);
        }
    }

    /// <summary>
    /// Cancels pending invokes, turns to face the target on the floor plane, and sets the target
    /// position to the current position so the spider stands still.
    /// </summary>
    private void _SpecialFeedingCommon(Transform target)
    {
        CancelInvoke();
        _specialFeeding = true;
        Vector3 vector = target.position - base.transform.position;
        vector.y = 0f;
        m_TargetHeading = vector;
        base.transform.rotation = Quaternion.LookRotation(m_TargetHeading, Vector3.up);
        m_TargetPosition = base.transform.position;
    }

    /// <summary>
    /// Starts 10 units above the range centre and eases down as the DropCurve parameter rises. At a
    /// curve of 0.5 it has covered 1 - cos(π/4), about 29% of the drop. The loop ends only when the
    /// animator reaches 1.
    /// </summary>
    private IEnumerator DropIn()
    {
        m_Mecanim.SetBool(_walkingParamBool, false);
        m_Mecanim.SetBool(_dropParamBool, true);
        base.transform.position = _ranger.transform.position + Vector3.up * 10f;
        base.transform.rotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
        Vector3 initDropPos = base.transform.position;
        Vector3 targetPosition = _ranger.transform.position;
        float curveVal = 0f;
        while (curveVal < 1f)
        {
            // Max keeps the progress from going backward if the animator value drops.
            curveVal = Mathf.Max(curveVal, m_Mecanim.GetFloat("DropCurve"));
            base.transform.position = Vector3.Lerp(initDropPos, targetPosition, 1f - Mathf.Cos(curveVal * (Mathf.PI / 2f)));
            yield return null;
        }
        _isOnGlass = false;
        _staticOnGlass = false;
        m_Mecanim.SetBool(_dropParamBool, false);
        base.transform.position = targetPosition;
        EnterIdle();
        // After landing the spider is on the floor and idle, and it schedules its next action in 3
        // to 10 seconds.
        Invoke("_ChooseMainAreaAction", Random.Range(3f, 10f));
    }

    public void _CatchFlyingOnScreen()
    {
        DebugLog("_CatchFlyingOnScreen() Called");
        if (_foodTarget2 != null)
        {
            // Aims one camera-up unit below the food, then converts that point to viewport
            // coordinates with Util.ScreenToViewport for the jump.
            Vector3 vector = _foodTarget2.transform.position - Camera.main.transform.up;
            vector = Util.ScreenToViewport(Camera.main.WorldToScreenPoint(vector));
            StartCoroutine(_JumpToScreen(new Vector3(vector.x, vector.y, 5f)));
        }
    }

    /// <summary>
    /// A tap on the floor. A spider resting on the glass leaves it and heads to the middle. An
    /// interactive spider walks to the touched point at normal speed, or fast on a double tap,
    /// unless the point is within 1.15 times the arrival threshold.
    /// </summary>
    public void RespondToFloorTouch(Vector3 position, bool doubleTap)
    {
        DebugLog("RespondToFloorTouch() Called");
        if (_isOnGlass && _staticOnGlass)
        {
            _LeaveGlass();
            onTargetReachedAction = ActionOnTarget.MoveToMiddle;
        }
        else if (_CanInteract())
        {
            if (Vector3.Distance(base.transform.position, position) <= m_TargetDistanceThreshold * 1.15f)
            {
                return;
            }
            ignoreAngles = false;
            SetTarget(position);
            _respondingToSwipe = false;
            SetFreeRoamState(FreeRoamState.Roaming);
            speedModifier = (doubleTap ? m_FAST_SPEED : m_NORMAL_SPEED);
            onTargetReachedAction = ActionOnTarget.RandomTimed;
        }
    }

    /// <summary>
    /// Freezes the spider facing the food and starts the camera's action shot for the stalk, then
    /// leaps once the time is up. It reads _foodTarget2 at both ends, so the food must exist at the
    /// start and the end.
    /// </summary>
    private IEnumerator _StalkFood(float duration)
    {
        DebugLog("_StalkFood() Called");
        float elapsed = 0f;
        _stalking = true;
        m_Mecanim.SetBool(_walkingParamBool, false);
        m_TargetPosition = base.transform.position;
        Vector3 toTarget = _foodTarget2.transform.position - base.transform.position;
        toTarget.y = 0f;
        m_TargetHeading = Vector3.Normalize(toTarget);
        SetHeadingTarget(m_TargetHeading);
        CrateDeliveryCamera.instance.TriggerActionShot(_foodTarget2, duration);
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            yield return null;
        }
        DebugLog("Stalk over, leaping.");
        CrateDeliveryCamera.instance.ShiftFocusToFood(0.2f);
        StartCoroutine(_LeapTo(_foodTarget2.transform.position, _standardLeapHeight));
    }

    /// <summary>
    /// Arcing floor leap. Progress comes from the leap curve in the animator and only goes forward.
    /// The landing point is pulled back 1 unit along the approach and flattened to y = 0, and the
    /// height is leapHeight × sin(π × progress), which peaks at progress 0.5.
    /// </summary>
    private IEnumerator _LeapTo(Vector3 position, float leapHeight, bool resetCamOnComplete = true)
    {
        DebugLog("Starting leap.");
        m_Mecanim.SetBool(_walkingParamBool, false);
        m_Mecanim.SetBool(_leapParamBool, true);
        position.y = base.transform.position.y;
        Vector3 toTarget = position - base.transform.position;
        toTarget.y = 0f;
        _leapComplete = false;
        position -= Vector3.Normalize(toTarget);
        position.y = 0f;
        if (_attemptingFoodTheft)
        {
            DebugLog("USING AGGRO LEAP");
            m_Mecanim.SetFloat(_idleTypeParamFloat, 2f);
        }
        else
        {
            m_Mecanim.SetFloat(_idleTypeParamFloat, 1f);
        }
        base.transform.rotation = Quaternion.LookRotation(toTarget, Vector3.up);
        _velocity = base.transform.forward * 0.1f;
        m_TargetHeading = base.transform.forward;
        float lCurveVal = 0f;
        Vector3 leapStartPos = base.transform.position;
        bool _theftSuccessful = false;
        int rand = Random.Range(0, 3);
        DebugLog("Calculate SlowMo: (allow = " + _allowSlowMo + ") + (rand = " + rand + ")");
        // Slow motion happens on one leap in three when allowed. Time.timeScale eases toward 0.05
        // between progress 0.1 and 0.8 and back toward 1 after that. It is reset to 1 when the
        // leap ends.
        bool slowMo = _allowSlowMo && rand == 0;
        while (lCurveVal < 1f)
        {
            if (slowMo)
            {
                if (lCurveVal > 0.8f)
                {
                    Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, 0.25f);
                }
                else if (lCurveVal > 0.1f)
                {
                    Time.timeScale = Mathf.Lerp(Time.timeScale, 0.05f, 0.25f);
                }
            }
            // A theft succeeds if, from progress 0.4 on, the food comes within 3 units of the
            // mouth. The food is captured mid-air and the feeding timer, sound and rewards start.
            if (_foodTarget2 != null && _attemptingFoodTheft && !_theftSuccessful && lCurveVal >= 0.4f && Vector3.Distance(_foodTarget2.transform.position, mouthAnchor.transform.position) <= 3f)
            {
                _theftSuccessful = true;
                _foodTarget2.Capture();
                _foodTarget2.LockToSpider(mouthAnchor);
                SingletonMonoBehaviour<GameUI>.Instance.TimerPopup.StartPopup(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_TimerDuration, SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Feeding));
                m_SpiderEatingAudio = SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("SpiderSounds", "SpiderEating");
                if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
                {
                    // After the tutorial, a catch adds 20 to screen condition, capped at 100.
                    // During the tutorial it moves the tutorial on instead.
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition = Mathf.Min(100f, SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition + 20f);
                }
                else
                {
                    StartCoroutine(SingletonMonoBehaviour<UI>.Instance.TutorialPopup.SkipToNext(false));
                }
                DeliveryFoodController.instance.FoodStolen();
                SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.HandFeed);
            }
            lCurveVal = Mathf.Max(lCurveVal, m_Mecanim.GetFloat(_leapCurveFloat));
            base.transform.position = Vector3.Lerp(leapStartPos, position, lCurveVal) + Vector3.up * leapHeight * Mathf.Sin(lCurveVal * (Mathf.PI));
            // At progress 0.95 the leap counts as landed. A normal leap grabs the food now. A
            // theft that did not succeed skips the grab and eating.
            if (lCurveVal >= 0.95f && !_leapComplete)
            {
                if (!_attemptingFoodTheft || _theftSuccessful)
                {
                    if (_foodTarget2 != null)
                    {
                        CrateDeliveryCamera.instance.ShakeIt();
                        GooSplatter.instance.Trigger(_foodTarget2.transform.position + Vector3.up * 0.1f, Vector3.Normalize(Camera.main.transform.position - _foodTarget2.transform.position), true);
                        if (!_theftSuccessful)
                        {
                            _foodTarget2.LockToSpider(mouthAnchor);
                            SingletonMonoBehaviour<GameUI>.Instance.TimerPopup.StartPopup(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_TimerDuration, SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Feeding));
                            m_SpiderEatingAudio = SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("SpiderSounds", "SpiderEating");
                            if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
                            {
                                SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition = Mathf.Min(100f, SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition + 20f);
                            }
                            else
                            {
                                StartCoroutine(SingletonMonoBehaviour<UI>.Instance.TutorialPopup.SkipToNext(false));
                            }
                            _foodTarget2.Capture();
                            if (resetCamOnComplete)
                            {
                                Invoke("_TellCameraToEndFraming", 1f);
                            }
                        }
                    }
                    if (!m_Mecanim.GetBool(_eatingParamBool))
                    {
                        m_Mecanim.SetBool(_aggressiveParamBool, false);
                        m_Mecanim.SetBool(_eatingParamBool, true);
                        m_Mecanim.SetBool(_leapParamBool, false);
                    }
                }
                _allowDecoration = true;
                _leapComplete = true;
                _stalking = false;
                SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("SpiderSounds", "SpiderGlassLand");
                // Breaking out here skips the yield, so the cleanup below runs in the same frame.
                break;
            }
            yield return null;
        }
        Time.timeScale = 1f;
        if (_attemptingFoodTheft && !_theftSuccessful)
        {
            // A theft leap that missed looks for a new main-area action 0.25 seconds later.
            Invoke("_ChooseMainAreaAction", 0.25f);
        }
        m_Mecanim.SetFloat(_idleTypeParamFloat, 0f);
        _attemptingFoodTheft = false;
        m_TargetPosition = position;
        base.transform.position = position;
        _allowSlowMo = true;
    }

    /// <summary>
    /// Jumps in a straight line onto the screen glass at a viewport point 5 units from the camera,
    /// ending facing the camera's up with its own up along the camera's forward. At progress 0.9 it
    /// shakes the camera and grabs any food, then it ends in OnGlassAnywhere.
    /// </summary>
    private IEnumerator _JumpToScreen(Vector3 viewportPosition)
    {
        DebugLog("_JumpToScreen() Called");
        CancelInvoke();
        if (_foodTarget2 is FlyingFood)
        {
            (_foodTarget2 as FlyingFood).DisableTapResponse();
            (_foodTarget2 as FlyingFood).LockPosition();
        }
        onTargetReachedAction = ActionOnTarget.RandomTimed;
        float lCurveVal = 0f;
        m_TargetPosition = Camera.main.ViewportToWorldPoint(new Vector3(viewportPosition.x, viewportPosition.y, 5f));
        base.transform.rotation = Quaternion.LookRotation(Util.ComponentMultiplication(m_TargetPosition, new Vector3(1f, 0f, 1f)), Vector3.up);
        Quaternion lTargetRotation = Quaternion.LookRotation(Camera.main.transform.up, Camera.main.transform.forward);
        Vector3 _initLeapPos = base.transform.position;
        Quaternion _initLeapRot = base.transform.rotation;
        ignoreAngles = true;
        m_Mecanim.SetBool(_walkingParamBool, false);
        m_Mecanim.SetBool(_leapParamBool, true);
        m_Mecanim.SetFloat(_idleTypeParamFloat, 1f);
        // The animator runs at 1.5 times speed during the jump and is set back to 1 at the end.
        m_Mecanim.speed = 1.5f;
        _leapComplete = false;
        bool needsShake = true;
        int rand = Random.Range(0, 3);
        DebugLog("Calculate SlowMo: (allow = " + _allowSlowMo + ") + (rand = " + rand + ")");
        bool slowMo = _allowSlowMo && rand == 0;
        while (lCurveVal < 1f)
        {
            lCurveVal = Mathf.Max(lCurveVal, m_Mecanim.GetFloat(_leapCurveFloat));
            base.transform.position = Vector3.Lerp(_initLeapPos, m_TargetPosition, lCurveVal);
            base.transform.rotation = Quaternion.Lerp(_initLeapRot, lTargetRotation, lCurveVal);
            if (slowMo)
            {
                if (lCurveVal > 0.8f)
                {
                    Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, 0.25f);
                }
                else if (lCurveVal > 0.1f)
                {
                    Time.timeScale = Mathf.Lerp(Time.timeScale, 0.05f, 0.25f);
                }
            }
            if (lCurveVal >= 0.9f && needsShake)
            {
                needsShake = false;
                CrateDeliveryCamera.instance.ShakeIt();
                SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("SpiderSounds", "SpiderGlassLand");
                if (_foodTarget2 != null)
                {
                    DeliveryFoodController.instance.FoodStolen();
                    SingletonMonoBehaviour<DirtyGlass>.Instance.SplatterWithGoo(true);
                    _foodTarget2.LockToSpider(mouthAnchor);
                    SingletonMonoBehaviour<GameUI>.Instance.TimerPopup.StartPopup(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_TimerDuration, SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Feeding));
                    m_SpiderEatingAudio = SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("SpiderSounds", "SpiderEating");
                    if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
                    {
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition = Mathf.Min(100f, SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition + 20f);
                    }
                    else
                    {
                        StartCoroutine(SingletonMonoBehaviour<UI>.Instance.TutorialPopup.SkipToNext(false));
                    }
                    _foodTarget2.Capture();
                    m_Mecanim.SetBool(_aggressiveParamBool, false);
                    m_Mecanim.SetBool(_eatingParamBool, true);
                    m_Mecanim.SetBool(_leapParamBool, false);
                }
                break;
            }
            yield return null;
        }
        Time.timeScale = 1f;
        m_Mecanim.speed = 1f;
        _isOnGlass = true;
        _staticOnGlass = true;
        SetFreeRoamState(FreeRoamState.OnGlassAnywhere);
        m_Mecanim.SetBool(_leapParamBool, false);
        base.transform.position = m_TargetPosition;
        base.transform.rotation = lTargetRotation;
        _leapComplete = true;
        _allowSlowMo = true;
    }

    /// <summary>
    /// Leaps from the glass to the floor with an arc peak of 3. If castThroughToFloor is set, a
    /// 200-unit raycast replaces pos with the first hit tagged Floor. Slow motion is never used
    /// during AR moves.
    /// </summary>
    private IEnumerator _JumpToFloor(Vector3 pos, bool castThroughToFloor)
    {
        DebugLog("_JumpToFloor() Called");
        CancelInvoke();
        if (castThroughToFloor)
        {
            RaycastHit[] array = Physics.RaycastAll(new Ray(base.transform.position, pos - base.transform.position), 200f);
            foreach (RaycastHit lHitInfo in array)
            {
                if (lHitInfo.transform.CompareTag("Floor"))
                {
                    pos = lHitInfo.point;
                    DebugLog("Floor target: " + pos);
                    break;
                }
            }
        }
        _isOnGlass = false;
        _staticOnGlass = false;
        float lCurveVal = 0f;
        pos.y = 0f;
        m_TargetPosition = pos;
        SetFreeRoamState(FreeRoamState.Roaming);
        Vector3 newHeading = pos - base.transform.position;
        newHeading.y = 0f;
        Quaternion lTargetRotation = Quaternion.LookRotation(newHeading, Vector3.up);
        Vector3 _initLeapPos = base.transform.position;
        Quaternion _initLeapRot = base.transform.rotation;
        ignoreAngles = true;
        m_Mecanim.SetBool(_walkingParamBool, false);
        m_Mecanim.SetBool(_leapParamBool, true);
        m_Mecanim.SetFloat(_idleTypeParamFloat, 1f);
        m_Mecanim.speed = 1.5f;
        _leapComplete = false;
        bool needsShake = true;
        int rand = Random.Range(0, 3);
        DebugLog("Calculate SlowMo: (allow = " + _allowSlowMo + ") (targetAction = " + onTargetReachedAction + ") (rand = " + rand + ")");
        bool slowMo = onTargetReachedAction != ActionOnTarget.CenterForAR && onTargetReachedAction != ActionOnTarget.ExitForAR && rand == 0;
        while (lCurveVal < 1f)
        {
            lCurveVal = Mathf.Max(lCurveVal, m_Mecanim.GetFloat(_leapCurveFloat));
            base.transform.position = Vector3.Lerp(_initLeapPos, m_TargetPosition, lCurveVal) + Vector3.up * 3f * Mathf.Sin(lCurveVal * (Mathf.PI));
            base.transform.rotation = Quaternion.Lerp(_initLeapRot, lTargetRotation, lCurveVal);
            if (slowMo)
            {
                if (lCurveVal > 0.8f)
                {
                    Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, 0.25f);
                }
                else if (lCurveVal > 0.1f)
                {
                    Time.timeScale = Mathf.Lerp(Time.timeScale, 0.05f, 0.25f);
                }
            }
            if (lCurveVal >= 0.9f && needsShake)
            {
                needsShake = false;
                // Without food the loop keeps going until progress reaches 1. With food it grabs
                // it and stops early.
                if (_foodTarget2 != null)
                {
                    CrateDeliveryCamera.instance.ShakeIt();
                    DeliveryFoodController.instance.FoodStolen();
                    SingletonMonoBehaviour<DirtyGlass>.Instance.SplatterWithGoo(true);
                    _foodTarget2.LockToSpider(mouthAnchor);
                    SingletonMonoBehaviour<GameUI>.Instance.TimerPopup.StartPopup(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_TimerDuration, SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Feeding));
                    m_SpiderEatingAudio = SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("SpiderSounds", "SpiderEating");
                    if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
                    {
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition = Mathf.Min(100f, SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition + 20f);
                    }
                    else
                    {
                        StartCoroutine(SingletonMonoBehaviour<UI>.Instance.TutorialPopup.SkipToNext(false));
                    }
                    _foodTarget2.Capture();
                    m_Mecanim.SetBool(_aggressiveParamBool, false);
                    m_Mecanim.SetBool(_eatingParamBool, true);
                    m_Mecanim.SetBool(_leapParamBool, false);
                    break;
                }
            }
            yield return null;
        }
        Time.timeScale = 1f;
        m_Mecanim.speed = 1f;
        SetFreeRoamState(FreeRoamState.Roaming);
        m_Mecanim.SetBool(_leapParamBool, false);
        // newHeading is not normalised, so the spider lands 10% of the horizontal leap distance
        // past the target: 1 unit past for a 10-unit leap.
        base.transform.position = m_TargetPosition + newHeading * 0.1f;
        base.transform.rotation = lTargetRotation;
        _leapComplete = true;
        _allowSlowMo = true;
        DebugLog("LANDED ON FLOOR: ACTION = " + onTargetReachedAction.ToString());
        // Molt prep and AR moves are handled here because this coroutine places the spider itself
        // instead of ending a walk.
        if (onTargetReachedAction == ActionOnTarget.PrepForMolt)
        {
            RollOntoBackForMolt();
        }
        else if (onTargetReachedAction == ActionOnTarget.CenterForAR || onTargetReachedAction == ActionOnTarget.ExitForAR)
        {
            _OnTargetReached();
        }
    }

    private void _TellCameraToEndFraming()
    {
        CrateDeliveryCamera.instance.EndFramingEvent();
    }

    private void _ChooseLeftAction()
    {
        CancelInvoke();
        EnterGlassLeft();
    }

    private void _ChooseRightAction()
    {
        CancelInvoke();
        EnterGlassRight();
    }

    /// <summary>
    /// Food takes priority: the spider goes after flying food or walks to other food. Without food,
    /// a roll below 0.5 walks to a random point, a roll from 0.5 up to m_SMALL_SCALE walks off a
    /// random edge, and any higher roll schedules nothing.
    /// </summary>
    private void _ChooseMainAreaAction()
    {
        CancelInvoke();
        float num = Random.value;
        if (_foodTarget2 != null)
        {
            FlyingFood flyingFood = _foodTarget2 as FlyingFood;
            if (flyingFood != null)
            {
                SetFreeRoamState(FreeRoamState.Roaming);
                onTargetReachedAction = ActionOnTarget.MoveToFood;
                _FlyingFoodDropped(flyingFood);
            }
            else
            {
                Vector3 position = _foodTarget2.transform.position;
                position.y = 0f;
                SetTarget(position);
            }
        }
        else if (num < 0.5f)
        {
            _MoveToRandomTarget(m_NORMAL_SPEED);
        }
        else if (num < m_SMALL_SCALE)
        {
            SetFreeRoamState((Random.value > 0.5f) ? FreeRoamState.LeavingLeft : FreeRoamState.LeavingRight);
            SetTarget(Vector3.right * _offScreenDistance * ((roamState != FreeRoamState.LeavingLeft) ? 1 : (-1)));
        }
    }

    /// <summary>
    /// Also restores the default arrival threshold, since the glass crawl raises it to 2.
    /// </summary>
    private void _MoveToRandomTarget(float speedMod)
    {
        SetTarget(_GetRandomPosition());
        _respondingToSwipe = false;
        SetFreeRoamState(FreeRoamState.Roaming);
        speedModifier = speedMod;
        m_TargetDistanceThreshold = _defaultTargetDistThreshold;
    }

    private void _RearAggressive()
    {
        SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("SpiderSounds", "SpiderHiss");
        m_Mecanim.SetBool(_aggressiveParamBool, true);
        _ResetResponseTimer();
    }

    private void _RearDeffensive()
    {
        SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("SpiderSounds", "SpiderHiss");
        m_Mecanim.SetBool(_defensiveParamBool, true);
        _ResetResponseTimer();
    }

    private void _PounceOnSpot()
    {
        m_Mecanim.SetBool(_pounceParamBool, true);
        _ResetResponseTimer();
    }

    /// <summary>
    /// Each rear or pounce restarts the countdown to CalmDown in CustomUpdate.
    /// </summary>
    private void _ResetResponseTimer()
    {
        if (_responseTimer == null)
        {
            _responseTimer = new TickTimer();
        }
        else
        {
            _responseTimer.Reset();
        }
    }

    private void _EndTwitch()
    {
        if (_isOnGlass)
        {
            _LeaveGlass();
        }
    }

    /// <summary>
    /// Places the spider at the bottom-left off-screen point, facing the top-right point with its
    /// up along the camera's forward, and crawls toward a spot just inside the bottom-left corner.
    /// CustomUpdate detects the arrival.
    /// </summary>
    private void EnterGlassLeft()
    {
        _respondingToSwipe = false;
        SetFreeRoamState(FreeRoamState.OnGlassLeft);
        base.transform.rotation = Quaternion.LookRotation(_glassRightOffPos - _glassLeftOffPos, Camera.main.transform.forward);
        m_TargetPosition = Camera.main.ViewportToWorldPoint(new Vector3(0.05f, 0.05f, 5f)) + base.transform.forward * 2f;
        base.transform.position = _glassLeftOffPos;
        _GlassWalkKickStart();
    }

    /// <summary>
    /// Mirror of the left entry from the top-right. During the tutorial it also swaps the swipe
    /// hint for the on-glass hint 1.5 seconds later.
    /// </summary>
    private void EnterGlassRight()
    {
        _respondingToSwipe = false;
        SetFreeRoamState(FreeRoamState.OnGlassRight);
        _isUsingOldGlassAnims = false;
        base.transform.rotation = Quaternion.LookRotation(_glassLeftOffPos - _glassRightOffPos, Camera.main.transform.forward);
        m_TargetPosition = Camera.main.ViewportToWorldPoint(new Vector3(0.95f, 0.95f, 5f)) + base.transform.forward * 2f;
        base.transform.position = _glassRightOffPos;
        _GlassWalkKickStart();
        if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && !GoalSystem.instance.GoalIsComplete("Use the touch screen to play with your spider by tapping and dragging."))
        {
            SingletonMonoBehaviour<UI>.Instance.TutorialPopup.DeactivateSwipeRightHand();
            StartCoroutine(ActivateOnGlassHand());
        }
    }

    private IEnumerator ActivateOnGlassHand()
    {
        yield return new WaitForSeconds(1.5f);
        SingletonMonoBehaviour<UI>.Instance.TutorialPopup.ActivateRightHand();
    }

    /// <summary>
    /// Does nothing unless the spider is resting on the glass. With the current animations, a
    /// spider that entered from one side crawls out past the opposite corner. A spider in
    /// OnGlassAnywhere climbs straight up off the top, which leads to DropIn when it arrives.
    /// </summary>
    private void _LeaveGlass()
    {
        CancelInvoke();
        if (!_staticOnGlass)
        {
            return;
        }
        _staticOnGlass = false;
        if (roamState == FreeRoamState.OnGlassLeft)
        {
            if (_isUsingOldGlassAnims)
            {
                SetFreeRoamState(FreeRoamState.LeavingGlassLeft);
                m_TargetPosition = _glassLeftOffPos;
                m_Mecanim.SetBool(_twitchParamBool, false);
            }
            else
            {
                SetFreeRoamState(FreeRoamState.LeavingGlassRight);
                m_TargetPosition = _glassRightOffPos;
            }
            _moveTutorialComplete = true;
        }
        else if (roamState == FreeRoamState.OnGlassRight)
        {
            if (_isUsingOldGlassAnims)
            {
                SetFreeRoamState(FreeRoamState.LeavingGlassRight);
                m_TargetPosition = Camera.main.ViewportToWorldPoint(new Vector3(2f, 2f, 5f));
                m_Mecanim.SetBool(_twitchParamBool, false);
            }
            else
            {
                SetFreeRoamState(FreeRoamState.LeavingGlassLeft);
                m_TargetPosition = Camera.main.ViewportToWorldPoint(new Vector3(-1f, -1f, 5f));
            }
            _moveTutorialComplete = true;
            if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && !GoalSystem.instance.GoalIsComplete(TAP_GOAL))
            {
                SingletonMonoBehaviour<UI>.Instance.TutorialPopup.ResetRightHand();
                SingletonMonoBehaviour<UI>.Instance.TutorialPopup.HideTutorial();
            }
            GoalSystem.instance.ModifyObjectiveValue("SWIPE_RIGHT");
        }
        else if (roamState == FreeRoamState.OnGlassAnywhere)
        {
            SetFreeRoamState(FreeRoamState.LeavingGlassAnywhere);
            onTargetReachedAction = ActionOnTarget.None;
            Vector3 vector = Camera.main.WorldToViewportPoint(base.transform.position);
            m_TargetPosition = Camera.main.ViewportToWorldPoint(new Vector3(vector.x, 2.5f, 5f));
        }
        if (_isUsingOldGlassAnims)
        {
            m_Mecanim.SetBool(_twitchParamBool, false);
            Invoke("_OldGlassAnimExitPosFix", (roamState != FreeRoamState.LeavingGlassLeft) ? m_LARGE_SCALE : 0.95f);
        }
        else
        {
            _GlassWalkKickStart();
        }
    }

    /// <summary>
    /// Shared start of every glass crawl. It marks the spider as on the glass and moving, sets the
    /// arrival threshold to 2, sets the walk animation and gives a small push forward.
    /// </summary>
    private void _GlassWalkKickStart()
    {
        CancelInvoke();
        _isOnGlass = true;
        _staticOnGlass = false;
        ignoreAngles = true;
        m_TargetDistanceThreshold = 2f;
        currentState = State.Walking;
        speedModifier = m_NORMAL_SPEED;
        m_Mecanim.SetBool(_walkingParamBool, true);
        _Accelerate();
        _velocity = base.transform.forward * 0.05f;
    }

    /// <summary>
    /// The first MainIdle after a reveal turns the collider back on. Reaching idle also ends any
    /// tap reaction.
    /// </summary>
    protected override void OnBaseLayerIdleStateMachineMainIdleStart()
    {
        base.OnBaseLayerIdleStateMachineMainIdleStart();
        testIdle = true;
        if (_eatingAudioSource != null && _eatingAudioSource.isPlaying)
        {
            _eatingAudioSource.Stop();
        }
        _reactingToTap = false;
        if (!m_Collider.enabled)
        {
            m_Collider.enabled = true;
        }
    }

    protected override void OnBaseLayerIdleStateMachineMainIdleEnd()
    {
        base.OnBaseLayerIdleStateMachineMainIdleEnd();
        testIdle = false;
    }

    protected override void OnBaseLayerShootEnd()
    {
        base.OnBaseLayerShootEnd();
        _specialFeeding = false;
    }

    protected virtual void OnBaseLayerPirateSwordAttackStart()
    {
    }

    /// <summary>
    /// After the sword swing, the spider leaps onto the food with an arc height of 1 and leaves the
    /// camera framing alone. The sword then goes back to its saved pose on the abdomen.
    /// </summary>
    protected virtual void OnBaseLayerPirateSwordAttackEnd()
    {
        if (_foodTarget2 != null)
        {
            StartCoroutine(_LeapTo(_foodTarget2.transform.position, 1f, false));
        }
        _allowDecoration = true;
        m_SwordAnim.transform.parent = m_AbdomenAnchor;
        m_SwordAnim.transform.localPosition = m_SwordResetPos;
        m_SwordAnim.transform.localRotation = m_SwordResetRot;
        _specialFeeding = false;
        _specialFeedingAnim = SpecialFeedingType.None;
    }

    /// <summary>
    /// Starts the rename after the naming dance, except during the tutorial for store index 1.
    /// </summary>
    protected override void OnBaseLayerSpecialsEnd()
    {
        base.OnBaseLayerSpecialsEnd();
        if (_renameOnDanceComplete && (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") || 
                                       SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex != 1))
        {
            _renameOnDanceComplete = false;
            CrateDeliveryController.instance.TriggerRename();
        }
    }

    protected virtual void OnBaseLayerLeftScreenTwitchDSTLScreenCrawlIdleStart()
    {
        _staticOnGlass = true;
        DecorateIdle(-1);
    }

    protected virtual void OnBaseLayerRightScreenTwitchDSTRScreenCrawlIdleStart()
    {
        _staticOnGlass = true;
        DecorateIdle(-1);
    }

    protected void OnBaseLayerLeapStart()
    {
        m_Mecanim.SetBool("Leap", false);
    }

    /// <summary>
    /// The check on currentState makes this run once per eating session, even if the loop state is
    /// entered again.
    /// </summary>
    protected void OnBaseLayerEatingFeedingLoopStart()
    {
        if (currentState != State.Eating)
        {
            if (_eatingAudioSource != null && !_eatingAudioSource.isPlaying)
            {
                _eatingAudioSource.Play();
            }
            SetAgrressionState(AggressionState.None, null);
            if (_foodTarget2 != null)
            {
                CrateDeliveryController.instance.TriggerFeedingEvent2(_foodTarget2);
            }
            currentState = State.Eating;
            DecorateIdle(-1);
        }
    }

    protected override void OnBaseLayerEatingFeedingChompStart()
    {
        base.OnBaseLayerEatingFeedingChompStart();
        m_Mecanim.SetBool(_pounceParamBool, false);
        // The goo splatter comes 0.5 seconds after the chomp starts.
        StartCoroutine(DelayedChompGoo());
    }

    private IEnumerator DelayedChompGoo()
    {
        yield return new WaitForSeconds(0.5f);
        if (SingletonMonoBehaviour<DirtyGlass>.Instance != null)
        {
            SingletonMonoBehaviour<DirtyGlass>.Instance.SplatterWithGoo(false);
        }
    }

    /// <summary>
    /// When the chomp ends, deals the killing blow to the current food if there is one.
    /// </summary>
    protected void OnBaseLayerEatingFeedingChompEnd()
    {
        base.OnBaseLayerEatingFeedingChompStart();
        if (_foodTarget2 != null)
        {
            _foodTarget2.KillingBlow();
        }
    }

    /// <summary>
    /// Blocked during the tutorial for store index 1. With free roam on, an accepted swipe sends
    /// the spider running off the left edge, and on arrival _OnTargetReached puts it on the glass.
    /// A spider that needs to molt goes into molt prep instead.
    /// </summary>
    public void OnSwipeLeft(float strength)
    {
        if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex == 1)
        {
            return;
        }
        if (CanSetTarget() && _CanInteract())
        {
            _respondingToSwipe = true;
            CancelInvoke();
            if (CrateDeliveryController.AllowFreeRoam)
            {
                if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
                {
                    SingletonMonoBehaviour<SpiderDataController>.Instance.IncreaseAttributeValue(ref SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood, 2f);
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.AddXP(1);
                }
                if (!SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt)
                {
                    SetTarget(Vector3.right * (0f - _offScreenDistance));
                    speedModifier = m_FAST_SPEED;
                    SetFreeRoamState(FreeRoamState.LeavingLeft);
                    onTargetReachedAction = ActionOnTarget.EnterGlass;
                    _swipeTimer = 2f;
                    // Returning here keeps _respondingToSwipe set until the walk ends. Every other
                    // path ends with it cleared.
                    return;
                }
                else if (!informedOfMoltPrep)
                {
                    SetFreeRoamState(FreeRoamState.Roaming);
                    SetTarget(base.transform.position);
                    RespondToMoltReadiness();
                }
            }
        }
        _respondingToSwipe = false;
    }

    /// <summary>
    /// Same as OnSwipeLeft toward the right edge, without the store-index block. During the
    /// tutorial the swipe hint is hidden and shown again after 7 seconds.
    /// </summary>
    public void OnSwipeRight(float strength)
    {
        if (CanSetTarget() && _CanInteract())
        {
            _respondingToSwipe = true;
            CancelInvoke();
            if (CrateDeliveryController.AllowFreeRoam)
            {
                if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
                {
                    SingletonMonoBehaviour<SpiderDataController>.Instance.IncreaseAttributeValue(ref SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood, 2f);
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.AddXP(1);
                }
                else if (!GoalSystem.instance.GoalIsComplete(TAP_GOAL))
                {
                    SingletonMonoBehaviour<UI>.Instance.TutorialPopup.DeactivateSwipeRightHand();
                    StartCoroutine(ReActivateSwipeRightHand());
                }
                if (!SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt)
                {
                    SetTarget(Vector3.right * _offScreenDistance);
                    speedModifier = m_FAST_SPEED;
                    SetFreeRoamState(FreeRoamState.LeavingRight);
                    onTargetReachedAction = ActionOnTarget.EnterGlass;
                    _swipeTimer = 2f;
                    return;
                }
                else if (!informedOfMoltPrep)
                {
                    SetFreeRoamState(FreeRoamState.Roaming);
                    SetTarget(base.transform.position);
                    RespondToMoltReadiness();
                }
            }
        }
        _respondingToSwipe = false;
    }

    private IEnumerator ReActivateSwipeRightHand()
    {
        yield return new WaitForSeconds(7f);
        // The hint comes back only if the spider is not on the right glass or leaving it, and the
        // tap goal is still open.
        if (roamState != FreeRoamState.OnGlassRight && roamState != FreeRoamState.LeavingGlassRight && !GoalSystem.instance.GoalIsComplete(TAP_GOAL))
        {
            SingletonMonoBehaviour<UI>.Instance.TutorialPopup.ActivateSwipeRightHand();
        }
    }

    /// <summary>
    /// Plays a trick only when interaction is allowed, no special idle is playing, no DropableFood
    /// exists, and the spider is strictly inside the viewport. A spider in poor shape refuses.
    /// Otherwise it plays a backflip, or a TRUSpin on a coin flip for ToySpider, and gives 2 mood
    /// and 3 XP after the tutorial.
    /// </summary>
    public void OnSwipeUp(float strength)
    {
        if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex == 1)
        {
            return;
        }
        if (_CanInteract() && !IsCurrentIdleSpecial() && FindObjectOfType(typeof(DropableFood)) == null)
        {
            Vector3 vector = Camera.main.WorldToViewportPoint(base.transform.position);
            if (vector.x > 0f && vector.x < 1f && vector.y > 0f && vector.y < 1f)
            {
                if (RSPCore.useAnalytics)
                {
                    string eventName = "DeliverySceneSwipe";
                    Dictionary<string, string> parameters = new Dictionary<string, string>
                    {
                        {
                            "Type",
                            "Up"
                        }
                    };
                    SpidersMetrics.LogEventWithParameters(eventName, parameters);
                }
                currentState = State.Other;
                if (ShouldRefuseCommand())
                {
                    _RefuseAction();
                }
                else
                {
                    bool flag = false;
                    if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species == "ToySpider")
                    {
                        flag = Random.Range(0, 2) == 0;
                    }
                    // Targets a point one unit ahead and clears walking, so the trick plays in
                    // place.
                    SetTarget(base.transform.position + base.transform.forward);
                    m_Mecanim.SetBool(_walkingParamBool, false);
                    if (flag)
                    {
                        PerformSpecial(SpecialIdleAnims.TRUSpin, true);
                    }
                    else
                    {
                        if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && !GoalSystem.instance.GoalIsComplete("Spend some time playing with $N2."))
                        {
                            SingletonMonoBehaviour<UI>.Instance.TutorialPopup.DeactivateSwipeUpHand();
                            SingletonMonoBehaviour<UI>.Instance.TutorialPopup.HideTutorial();
                        }
                        GoalSystem.instance.ModifyObjectiveValue("SWIPE_UP");
                        PerformSpecial(SpecialIdleAnims.Backflip, true);
                    }
                    if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
                    {
                        SingletonMonoBehaviour<SpiderDataController>.Instance.IncreaseAttributeValue(ref SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood, 2f);
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.AddXP(3);
                    }
                }
            }
        }
        else
        {
            DebugLog("Failed to trigger: Can Interact = " + _CanInteract() + "  SpecialIdle = " + IsCurrentIdleSpecial());
        }
    }

    /// <summary>
    /// Same gates and rewards as OnSwipeUp, with a front roll instead of a backflip.
    /// </summary>
    public void OnSwipeDown(float strength)
    {
        if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex == 1)
        {
            return;
        }
        if (_CanInteract() && !IsCurrentIdleSpecial() && FindObjectOfType(typeof(DropableFood)) == null)
        {
            Vector3 vector = Camera.main.WorldToViewportPoint(base.transform.position);
            if (vector.x > 0f && vector.x < 1f && vector.y > 0f && vector.y < 1f)
            {
                if (RSPCore.useAnalytics)
                {
                    string eventName = "DeliverySceneSwipe";
                    Dictionary<string, string> parameters = new Dictionary<string, string>
                    {
                        {
                            "Type",
                            "Down"
                        }
                    };
                    SpidersMetrics.LogEventWithParameters(eventName, parameters);
                }
                currentState = State.Other;
                if (ShouldRefuseCommand())
                {
                    _RefuseAction();
                }
                else
                {
                    bool flag = false;
                    if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species == "ToySpider")
                    {
                        flag = Random.Range(0, 2) == 0;
                    }
                    SetTarget(base.transform.position + base.transform.forward);
                    m_Mecanim.SetBool(_walkingParamBool, false);
                    if (flag)
                    {
                        PerformSpecial(SpecialIdleAnims.TRUSpin, true);
                    }
                    else
                    {
                        PerformSpecial(SpecialIdleAnims.FrontRoll, true);
                    }
                    if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
                    {
                        SingletonMonoBehaviour<SpiderDataController>.Instance.IncreaseAttributeValue(ref SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood, 2f);
                        SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.AddXP(3);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refuses when health or mood is below 50. Health 80 with mood 40 refuses, while 50 and 50
    /// does not.
    /// </summary>
    public bool ShouldRefuseCommand()
    {
        return SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health < 50f
               || SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood < 50f;
    }

    /// <summary>
    /// Always plays the refusal animation. The popup, with "{0}" replaced by the nickname, is shown
    /// only while refusalMessageActive is false.
    /// </summary>
    private void _RefuseAction()
    {
        PerformSpecial(SpecialIdleAnims.Refusal);
        if (!refusalMessageActive)
        {
            string text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(
                LocalisationEnum.BusyPopup_Refusal).Replace("{0}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname);
            SingletonMonoBehaviour<UI>.Instance.TextAlertPopup.StartPopup(text);
            refusalMessageActive = true;
        }
    }

    /// <summary>
    /// Dereferences _foodTarget2, so the food must still exist when the sword animation sends this
    /// event.
    /// </summary>
    public void PirateSwordEvent()
    {
        _foodTarget2.Capture();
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
