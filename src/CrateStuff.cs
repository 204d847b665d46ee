/*
 * Three crate behaviours take a delivered spider from a closed box to its reveal. DeliveryCrate1
 * moves from PreTrigger to Enter on Drop, then to Idle near the end of the enter clip, and to
 * Reveal on a tap. Once the reveal clip has elapsed it triggers its stage-two crate, fires
 * RevealSpiderCallback and deactivates itself. DeliveryCrate3 starts idle and grows through its
 * container's animation; a tap bursts it in the same way, but only when enableBraking is true.
 * DeliveryCrate2 receives the first crate's FadingMaterial array, awards XP and tutorial progress,
 * bursts pickups, fades those materials and then destroys its parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using FFPooledAudio;

/// <summary>
/// Tap-driven first-stage crate. Its state only moves forward on its own, but ResumeIdle and
/// ResumeMoulting can force Idle from any state.
/// </summary>
public class DeliveryCrate1 : TouchableObject 
{
	/// <summary>
	/// CustomAwake registers the serialized clips under these names, and every Play, CrossFade and
	/// indexer lookup uses the same strings, so they must stay unique per clip.
	/// </summary>
	public string ANIM_ENTER = "animEnter";
	public string ANIM_IDLE = "animIdle";
	public string ANIM_REVEAL = "animReveal";
	
	public System.Action RevealSpiderCallback;
	
	/// <summary>
	/// Time into the enter clip at which CustomUpdate starts blending to idle. CustomAwake computes
	/// it, so any value set in the inspector is overwritten.
	/// </summary>
	public float _idleTriggerTime;
	
	/// <summary>
	/// Optional. When assigned, it is hidden in CustomAwake and triggered at reveal with this
	/// crate's materials so it can fade them.
	/// </summary>
	public DeliveryCrate2 stage2Crate;
	/// <summary>
	/// Shared with the second stage, which drives their alpha towards zero. ForceMaterialReset puts
	/// every entry back to 1.
	/// </summary>
	public FadingMaterial[] materials;
	public Texture2D logoSticker;
	public Texture2D mysterySticker;
	public AudioClip fallAudio;
	public AudioClip idleAudio;
	public AudioClip swellAudio;
	
	public GameObject[] disableOnSlowDevice; // things to disable when low quality
	
	public AnimationClip enterAnimation;
	public AnimationClip idleAnimation;
	public AnimationClip revealAnimation;
	
	private ParticleSystem _smallDust;
	private ParticleSystem _bigDust;
	
	private State _currState;
	private Animation _anim;
	
	private float _enterIdleBlendTime = 0.25f;

	private enum State 
	{
		PreTrigger,
		Enter,
		Idle,
		Reveal
	}
	
	private bool _multiStage;
	
	private CrateRibbon _ribbon;
	
	/// <summary>
	/// Seconds left before TriggerReveal runs. -1 means no reveal is pending; a tap in Idle sets it
	/// to the reveal clip length.
	/// </summary>
	private float _rTimer = -1.0f;
	
	// audio
	private AudioSource _audio;

	
	#region Startup
	
	protected override void CustomAwake() 
	{
		base.CustomAwake();

		_anim = GetComponent<Animation>();
		_anim.AddClip(enterAnimation, ANIM_ENTER);
		_anim.AddClip(idleAnimation, ANIM_IDLE);
		_anim.AddClip(revealAnimation, ANIM_REVEAL);
		
		// Example: a 2.0 s enter clip gives 1.75 s, so the idle cross-fade begins 0.25 s before
		// the enter clip ends.
		_idleTriggerTime = _anim[ANIM_ENTER].length - _enterIdleBlendTime;
		_currState = State.PreTrigger;
		
		// Stage two stays inactive until TriggerReveal, so it neither plays nor shows during the
		// drop.
		_multiStage = stage2Crate != null;
		if (_multiStage) {
			stage2Crate.gameObject.SetActive(false);
		}
		
		_audio = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Looks up the dust systems by tag. Either may stay null if no object carries the tag, and
	/// both dust triggers check for that.
	/// </summary>
	public void FindParticles()
	{
		GameObject go = GameObject.FindGameObjectWithTag("SmallDeliveryParticles");
		if (go != null) {
			_smallDust = go.GetComponent<ParticleSystem>();
		}
		
		go = GameObject.FindGameObjectWithTag("BigDeliveryParticles");
		if (go != null) {
			_bigDust = go.GetComponent<ParticleSystem>();
		}
	}
	#endregion

	#region Update
	protected override void CustomUpdate() 
	{
		base.CustomUpdate();
		
		if (_currState == State.Enter) 
		{
			// The fade length is whatever is left of the enter clip, so idle is fully weighted as
			// enter ends. For example, time 1.76 of a 2.0 s clip gives a 0.24 s fade, and the
			// ribbon gets the same duration to stay in step.
			if (_anim[ANIM_ENTER].time >= _idleTriggerTime) {
				_anim.CrossFade(ANIM_IDLE, _anim[ANIM_ENTER].length - _anim[ANIM_ENTER].time);
				_anim[ANIM_IDLE].wrapMode = WrapMode.Loop;
				_currState = State.Idle;
				
				if (_ribbon != null) {
					_ribbon.Idle(_anim[ANIM_ENTER].length - _anim[ANIM_ENTER].time);
				}
			}
		}
		
		// timer to kick off reveal.
		if (_rTimer != -1.0f) {
			_rTimer -= Time.deltaTime;
			// The reveal fires on the first frame the countdown reaches zero or below. The
			// sentinel is then restored so it cannot fire twice.
			if (_rTimer <= 0.0f) {
				TriggerReveal();
				_rTimer = -1.0f;
			}
		}
	}
	
	#endregion
	
	#region Pickup stuff
	
	/// <summary>
	/// Stage two is triggered and the callback runs before this object is deactivated, so listeners
	/// see stage two already active.
	/// </summary>
	private void TriggerReveal() {
		
		if (_multiStage) {
			// We want to trigger the second crate explosion
			DebugLog("Trigger second crate");
			stage2Crate.Trigger(materials);
		}
		
		if (RevealSpiderCallback != null) {
			RevealSpiderCallback();
		}
		
		// kill ourselves.
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Restores full material alpha, because an earlier stage two may have faded it. It then enters
	/// Enter and caches the child ribbon for the later Idle and Swell calls.
	/// </summary>
	public void Drop() 
	{
		ForceMaterialReset();
		_currState = State.Enter;
		_anim.Play(ANIM_ENTER);
		
		_ribbon = GetComponentInChildren<CrateRibbon>();
		if (_ribbon != null) {
			_ribbon.Drop();
		}
		
		if (_audio != null) {
			_audio.clip = fallAudio;
			_audio.Play();
		}
	}
	
	/// <summary>
	/// Forces Idle from any state. Materials are reset only when coming from another state, and
	/// speed returns to 1 because ResumeMoulting sets it to 0.
	/// </summary>
	public void ResumeIdle()
	{
		if (_currState != State.Idle) {
			ForceMaterialReset();
		}
		
		_anim.Play(ANIM_IDLE);
		_anim.wrapMode = WrapMode.Loop;
		_currState = State.Idle;
		_anim[ANIM_IDLE].speed = 1;
	}

	/// <summary>
	/// Resumes idle while the crates are moulting.
	/// </summary>
	public void ResumeMoulting()
	{
		ForceMaterialReset();
		ResumeIdle();
		// Zero speed holds the idle clip on its current frame while moulting.
		_anim[ANIM_IDLE].speed = 0;
	}
	
	public override void ReactToTouch(RaycastHit touch, Ray sourceRay) 
	{
		base.ReactToTouch(touch, sourceRay);
		
		// Block picking up the egg sac while the timer popup is up.
		if(GameUI.Instance != null && GameUI.Instance.gameObject.activeSelf && !GameUI.Instance.TimerPopup.CheckIsComplete()) {
			SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("UISounds", "FailSpend");
			return;
		}

		// Also block interaction while the screen is covered with a condition popup
		if (GameUI.Instance != null && GameUI.Instance.gameObject.activeSelf &&
			GameUI.Instance.ScreenConditionPopup.gameObject.activeSelf) {
			DebugLog("cleaning active");
			return;
		}

		// Only a tap in Idle starts the reveal; taps in any other state do nothing more here.
		if (_currState == State.Idle) {
			_anim.CrossFade(ANIM_REVEAL);
			_anim[ANIM_REVEAL].wrapMode = WrapMode.Once;
			_currState = State.Reveal;
			
			if (_ribbon != null) {
				_ribbon.Swell();
			}

			// CustomUpdate counts this down in scaled time and calls TriggerReveal once the whole
			// reveal clip has played.
			_rTimer = revealAnimation.length;
			
			// consume the event so we don't get multiple hits.
			if(TouchableObjectController.instance != null) {
				TouchableObjectController.instance.ConsumeTapEvent();
			}

			if (_audio != null) {
				_audio.clip = swellAudio;
				_audio.Play();
			}

			// If the spider is moulting, this tap ends the moult, and Invoke advances the tutorial
			// goals 2.75 s later.
			if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting) {
				SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.StopMolt();
				Invoke("_ProgressTutorial", 2.75f);
			}
		}
	}
	
	/// <summary>
	/// Life stage 3 counts a full moult for the species. Stage 2 counts a juvenile moult and
	/// activates the full-moult goals; for a species code X that means MOLTJUVENILE_X, then
	/// MOLTFULL_X. Other stages change nothing.
	/// </summary>
	private void _ProgressTutorial() 
	{
		if (GoalSystem.instance != null) {
			if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage == 3) {
				GoalSystem.instance.ModifyObjectiveValue("MOLTFULL_"+SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species, 1);
			} else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage == 2) {
				GoalSystem.instance.ModifyObjectiveValue("MOLTJUVENILE_"+SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species, 1);
				GoalSystem.instance.ActivateGoalsWithObjectiveName("MOLTFULL_"+SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species);
			}
		}
	}
	
	/// <summary>
	/// Sets each material's alpha back to 1. Expects materials to be assigned with no null entries.
	/// </summary>
	public void ForceMaterialReset() {
		for (int i = 0; i < materials.Length; i++) {
			materials[i].alpha = 1.0f;
		}
	}
	
	#endregion
	
	private void _TriggerSmallDust() 
	{
		if (_smallDust != null) {
			_smallDust.Play();
		}
	}

	private void _TriggerBigDust() 
	{
		if (_bigDust != null) {
			_bigDust.Play();
		}
	}
	
	private void _PlayIdleSound() {
		if (_audio != null) {
			_audio.clip = idleAudio;
			_audio.Play();
		}
	}

    #region Logging
	public static void DebugLog(string lMessage)
	{
	}
	public static void DebugLogWarning(string lMessage)
	{
	}
	public static void DebugLogError(string lMessage)
	{
	}
    #endregion
}


/// <summary>
/// Stage two plays its reveal clip when activated, fades the materials handed to it, advances goals
/// after GOAL_DELAY and removes its parent.
/// </summary>
public class DeliveryCrate2 : BaseObject
{
	/// <summary>
	/// Most recently triggered instance. Trigger sets it and OnDestroy clears it.
	/// </summary>
	public static DeliveryCrate2 activeCrate2;
	public AnimationClip revealAnimation;
	/// <summary>
	/// Seconds at the end of the reveal clip over which the materials fade. Zero or less skips both
	/// the fade and the parent's removal.
	/// </summary>
	public float fadeDuration;
	public const float GOAL_DELAY = 2.75f;
	
	private LerpValueControl _fadeLerp;
	private Animation _anim;
	private float _fadeTriggerTime;
	private FadingMaterial[] _mats;
	private Color _tmpCol;
	/// <summary>
	/// _ProgressGoal sets this after GOAL_DELAY. The parent is destroyed only once this is true and
	/// the fade has finished.
	/// </summary>
	private bool _canRemove;
	private string ANIM_REVEAL = "animReveal";
	
	// Removes all of the shadows.
	private int _nonShadowLayer = 16;
	
	/// <summary>
	/// Registers the reveal clip and plays it at once. Trigger calls this again after activating
	/// the object so the reveal restarts.
	/// </summary>
	protected override void CustomAwake() 
	{
		base.CustomAwake();
		DebugLog("Custom awake called for exploding crate.");
		_anim = GetComponent<Animation>();
		_anim.AddClip(revealAnimation, ANIM_REVEAL);
		_anim[ANIM_REVEAL].wrapMode = WrapMode.Once;
		_anim.Play(ANIM_REVEAL);
	}
	
	protected override void CustomUpdate() 
	{
		base.CustomUpdate();
		
		if (fadeDuration > 0.0f) {
			if (_fadeLerp == null) {
				// Example: with a 3 s clip and fadeDuration 1, the fade starts at time 2. The lerp
				// runs for the time left in the clip, so it ends with the animation.
				if (_anim[ANIM_REVEAL].time >= _anim[ANIM_REVEAL].length - fadeDuration) {
					_fadeLerp = new LerpValueControl(_anim[ANIM_REVEAL].length - _anim[ANIM_REVEAL].time);
					_fadeLerp.Trigger(0.0f);
				}
			}
			else {
				_fadeLerp.Update(Time.deltaTime);
				
				for (int i = 0; i < _mats.Length; i++) {
					// Alpha is 1 minus the lerp value, so the materials become fully transparent
					// when the value reaches 1.
					_mats[i].alpha = 1.0f - _fadeLerp.value;
				}
				
				// Requires a lerp value of exactly 1 and a finished goal delay; whichever happens
				// last decides when the parent goes.
				if (_fadeLerp.value == 1.0f && _canRemove) {
					Destroy(transform.parent.gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Called by the first-stage crate. Rewards and tutorial updates run first, then activation and
	/// CustomAwake replay the reveal. Only after that is the material array stored for CustomUpdate
	/// to fade, and then layers and pickups are handled.
	/// </summary>
	public void Trigger(FadingMaterial[] materials) 
	{
		activeCrate2 = this; // so star pickups can trigger the event directly
		
		Invoke("_ProgressGoal", GOAL_DELAY);
		
		DebugLog("AR CRATE EXPLOSION TRIGGERED");
		
		if (!SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname.Equals(string.Empty)) {
            if(SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
            {
				// Named spider after the tutorial: XP is 5 per store index, capped at 75. Index 10
				// gives 50; index 20 gives 75.
				int miscExp = Mathf.Min(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex * 5, 75);
				SingletonMonoBehaviour<PlayerDataController>.Instance.AddPlayerXP(miscExp);
			}

			if(!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete")) {
				if (GameUI.Instance != null && GameUI.Instance.gameObject.activeSelf) {
					SingletonMonoBehaviour<UI>.Instance.TutorialPopup.DeleteButton();
					SingletonMonoBehaviour<UI>.Instance.TutorialPopup.HideTutorial();
				}
				else {
					SingletonMonoBehaviour<UI>.Instance.TutorialPopup.HideTutorial();
				}
			}

			// Opening a crate at life stage 3 completes the RaiseSpider challenge.
			if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage == 3) {
				SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.RaiseSpider); 
			}
        }
        else
        {
			if(SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete")) {
				// Unnamed spider after the tutorial: XP is 10 per store index, capped at 200.
				// Index 25 gives 200 instead of 250.
				int miscexp = Mathf.Min(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex * 10, 200);
				SingletonMonoBehaviour<PlayerDataController>.Instance.AddPlayerXP(miscexp);
			}
		}
		
		//hook up all the anims
		gameObject.SetActive(true);
		if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete")) {
			SingletonMonoBehaviour<UI>.Instance.TutorialPopup.ResetRightHand();
			if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex == 1) { // Molting crate
				SingletonMonoBehaviour<UI>.Instance.TutorialPopup.DeleteButton();
				SingletonMonoBehaviour<UI>.Instance.TutorialPopup.HideTutorial();
			}
		}
		 
		
		// Cleared so the crate again waits for _ProgressGoal before it can be removed.
		_canRemove = false;
		CustomAwake();
		_mats = materials;
		_RecursiveLayerChange(_nonShadowLayer, gameObject);
		
		PickupEmitter pe = FindObjectOfType(typeof(PickupEmitter)) as PickupEmitter;
		if (pe != null) {
			if (ARUI.Instance != null && ARUI.Instance.gameObject.activeSelf) {
				// In AR, stars burst only if the spider has crate stars left and an AR target is
				// taken. The burst uses the star count, then one star is spent and today's date is
				// recorded. Outside AR, the burst is made without a count.
				if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ARCrateStars > 0 && ARTestController.instance != null && ARTestController.instance.hasTakenTarget) {
					DebugLog("Triggering pickup burst for crate explosion in AR.");
					pe.Burst(transform.position+Vector3.up*0.5f, Pickup.PickupType.XP, SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ARCrateStars);
					
					SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ARCrateStars--;
					SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.SetRewardDate(DateTime.Today);
				}
			} else {
				DebugLog("Triggering pickup burst for crate explosion.");
				pe.Burst(transform.position+Vector3.up*0.5f, Pickup.PickupType.XP);	
			}
		}
	}
	
	// Put all of the shadowless layers.
	private void _RecursiveLayerChange(int newLayer, GameObject obj) 
	{
		if (obj == null) {
			Util.Log("Cannot set layer of null gameObject.");
			return;
		}
		
		// Assigns the layer, then recurses depth-first so every descendant gets the same layer.
		obj.layer = newLayer;
		foreach (Transform child in obj.transform) 
		{
			if(child == null) continue;
			_RecursiveLayerChange(newLayer, child.gameObject);
		}
	}
	
	/// <summary>
	/// Runs GOAL_DELAY seconds after Trigger. Before the tutorial is complete, any store index
	/// other than 2 counts an opened crate. Otherwise a crate is counted only when an AR controller
	/// exists, after first skipping the AR tap-crate tutorial step if it is showing. In every case
	/// removal is then allowed.
	/// </summary>
	private void _ProgressGoal() 
	{
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex != 2 && !SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete")) {
			GoalSystem.instance.ModifyObjectiveValue("OPEN_CRATE", 1);
		} else if (ARTestController.instance != null) {
			if (!SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete") && GoalSystem.instance.GoalIsComplete("Reveal your spider in the real world.") && SingletonMonoBehaviour<TutorialUI>.Instance.GetTutorialTag().Equals("SpiderTutorial_ARTapCrate")) {
				SingletonMonoBehaviour<UI>.Instance.TutorialPopup.InstantSkip();	
			}
			GoalSystem.instance.ModifyObjectiveValue("OPEN_CRATE", 1);
		}
		
		_canRemove = true;
	}

    #region Logging
    /// <summary>
    /// Called to reset the active crate element.  This is required to ensure that crates
    /// which have exploded already do not accidentally show up on the user's AR table.
    /// </summary>
    private void OnDestroy() 
	{
		activeCrate2 = null;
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
    #endregion
}




/// <summary>
/// Crate with no drop stage. It idles from awake, grows through its container's animation, and
/// bursts after the reveal clip when tapped.
/// </summary>
public class DeliveryCrate3 : TouchableObject {

    public string ANIM_IDLE = "animIdle";
    public string ANIM_REVEAL = "animReveal";

    public System.Action RevealSpiderCallback;

    public DeliveryCrate2 stage2Crate;
    public FadingMaterial[] materials;
    public Texture2D logoSticker;
    public Texture2D mysterySticker;
    public AudioClip idleAudio;
    public AudioClip swellAudio;
    public Animation containerAnim;
    /// <summary>
    /// Gates tap reveals. CustomAwake always sets it to false, so a tap reveals nothing until it is
    /// set to true after awake.
    /// </summary>
    public bool enableBraking;

    public GameObject[] disableOnSlowDevice; 

    public AnimationClip idleAnimation;
	public AnimationClip revealAnimation;
	
	private State _currState;
	private Animation _anim;
	
	private enum State 
	{
		Idle,
		Reveal
	}
	
	private bool _multiStage;
	
	private CrateRibbon _ribbon;
		
	// audio
	private AudioSource _audio;
	
	/// <summary>
	/// Set after the burst so any later _ResumeIdle call does nothing.
	/// </summary>
	private bool _complete;
	
	#region Startup
	
	protected override void CustomAwake() 
	{
		base.CustomAwake();
		
		DebugLog("DeliveryCrate3.Awake() called.");
		enableBraking = false;
		_anim = GetComponent<Animation>();
		_anim.AddClip(idleAnimation, ANIM_IDLE);
		_anim.AddClip(revealAnimation, ANIM_REVEAL);
		_currState = State.Idle;
		
		_multiStage = stage2Crate != null;
		if (_multiStage) {
			stage2Crate.gameObject.SetActive(false);
		}

		_audio = GetComponent<AudioSource>();
		
		// Materials start at full alpha with the logo sticker applied.
		ForceMaterialReset();
		
		_complete = false;
		DebugLog("DeliveryCrate3.Awake() complete.");
	}
	
	#endregion
	
	/// <summary>
	/// Picks the container's grow clip. The ToySpider bundle (any case) uses Crate_Grow_TRU;
	/// otherwise it uses Crate_Grow_ plus the override name if that clip exists, else Crate_Grow.
	/// If no container is assigned, the parent's Animation is used.
	/// </summary>
	public void TriggerReveal() 
	{
		if (containerAnim == null) {
			containerAnim = transform.parent.GetComponent<Animation>();
		}
		
		if (GameController.Instance.m_Bundle != null && GameController.Instance.m_Bundle.name.Equals("ToySpider", StringComparison.OrdinalIgnoreCase)) {
			containerAnim.Play("Crate_Grow_TRU");
		}
		else {
			// grab override name
			string animName = "Crate_Grow_"+ARCrateSwapper.overrideCrate;
			DebugLog("Checking for override growth Anim: "+animName);
			if (containerAnim.GetClip(animName) != null) {
				
				DebugLogWarning("Override animation found for crate: "+animName);
				containerAnim.Play(animName);
			}
			else {
				DebugLogWarning("Playing default growth anim.");
				containerAnim.Play("Crate_Grow");
			}
		}
		_ResumeIdle();
	}

	private void _ResumeIdle()
	{
		if (!_complete) {
			_anim.Play(ANIM_IDLE);
			DebugLog("TriggerIdle");
			_anim.wrapMode = WrapMode.Loop;
			_currState = State.Idle;
			
			// The ribbon is looked up here rather than in awake. Idle(0) starts its idle with no
			// blend time.
			_ribbon = GetComponentInChildren<CrateRibbon>();
			if (_ribbon != null) {
				_ribbon.Idle(0.0f);
			}
		}
	}
	
	/// <summary>
	/// Follows the first stage's order: stage two, then the callback, then removal. Destroy takes
	/// effect at the end of the frame, so the flag below is still set.
	/// </summary>
	private void TriggerBurst() 
	{
		DebugLog("Burst");
		if (_multiStage) {
			// We want to trigger the second crate explosion
			stage2Crate.Trigger(materials);
		}
		
		if (RevealSpiderCallback != null) {
			RevealSpiderCallback();
		}
		
		// kill ourselves.
		Destroy(this.gameObject);
		_complete = true;
	}

	public override void ReactToTouch(RaycastHit touch, Ray sourceRay) 
	{
		base.ReactToTouch(touch, sourceRay);

		// Taps on an inactive crate are ignored, even though the base reaction has already run.
		if (!gameObject.activeInHierarchy) {
			return;
		}

		if (_currState == State.Idle && enableBraking) {
			_anim.CrossFade(ANIM_REVEAL);
			_anim[ANIM_REVEAL].wrapMode = WrapMode.Once;
			_currState = State.Reveal;
			
			if (_ribbon != null) {
				_ribbon.Swell();
			}
			
			// The burst runs through this coroutine once the reveal clip's length has passed,
			// instead of a per-frame timer.
			StartCoroutine(DelayTriggerBurst());
			
			// consume the event so we don't get multiple hits.
			if(TouchableObjectController.instance != null) {
				TouchableObjectController.instance.ConsumeTapEvent();
			}

			if (_audio != null) {
				_audio.clip = swellAudio;
				_audio.Play();
			}
		}
	}
	
	private IEnumerator DelayTriggerBurst() 
	{
		yield return new WaitForSeconds(revealAnimation.length);
		TriggerBurst();
	}

	
	#region Pickup stuff
	
	// used by molting to force materials on crates to have max alpha
	public void ForceMaterialReset() {
		DebugLog("Forcing material reset on delivery crate materials.");
		
		// Skips null slots and slots without a material. Any material whose name contains
		// "sticker", in any letter case, gets the logo texture.
		if (materials != null) {
			for (int i = 0; i < materials.Length; i++) {
				if (materials[i] == null || materials[i].material == null) {
					continue;
				}
					
				materials[i].alpha = 1.0f;
				
				if (materials[i].material.name.ToLower().Contains("sticker")) {
					materials[i].material.mainTexture = logoSticker;
				}
			}
		}
		DebugLog("Material set complete.");
	}
	
	private void _PlayIdleSound() {
		if (_audio != null) {
			_audio.clip = idleAudio;
			_audio.Play();
		}
	}
	
	/// <summary>
	/// Stops only this crate's own animation and audio; the container's grow clip is left playing.
	/// </summary>
	public void Stop() {
		DebugLog("Stopping crate anim.");
		if (_anim != null) {
			_anim.Stop();
		}
		
		if (_audio != null) {
			_audio.Stop();
		}
	}
	
	#endregion
	
	#region Logging
	public static void DebugLog(string lMessage)
	{
	}
	public static void DebugLogWarning(string lMessage)
	{
	}
	public static void DebugLogError(string lMessage)
	{
	}
	#endregion
}
