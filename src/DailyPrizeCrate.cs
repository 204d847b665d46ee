using UnityEngine;

public class DailyPrizeCrate : TouchableObject
{
  public System.Action RevealSpiderCallback;

  public string
    ANIM_ENTER = "animEnter",
    ANIM_IDLE = "animIdle",
    ANIM_REVEAL = "animReveal";

  public float
    _idleTriggerTime;

  private float
    _enterIdleBlendTime = 0.25f,
    _rTimer = -1;

  public AudioClip
    fallAudio, idleAudio, swellAudio;

  public GameObject[]
    disableOnSlowDevice;

  public GameObject
    stage2Crate;

  public AnimationClip
    enterAnimation,
    idleAnimation,
    revealAnimation;

  enum State
  {
    PreTrigger,
    Enter,
    Idle,
    Reveal
  }
  State
    _currState;

  Animation
    _anim;

  DailyPrizeRibbon
    _ribbon;

  AudioSource
    _audio;

  protected override void CustomAwake()
  {
    base.CustomAwake();

    _anim = GetComponent<Animation>();
    _anim.AddClip(enterAnimation, ANIM_ENTER);
    _anim.AddClip(idleAnimation, ANIM_IDLE);
    _anim.AddClip(revealAnimation, ANIM_REVEAL);

    // The idle state starts 0.25s before the entry clip ends, so the crossfade covers the clip's
    // last quarter second.
    _idleTriggerTime = _anim[ANIM_ENTER].length - _enterIdleBlendTime;
    _currState = State.PreTrigger;
    stage2Crate.gameObject.SetActive(false);

    _audio = GetComponent<AudioSource>();
  }

  protected override void CustomUpdate()
  {
    base.CustomUpdate();

    //  after the first part of the entrance animation, blend into a slightly slower playing, looping version, so that the crate
    //    appears/pops into existence, rather than entering using a snap/cut (and never moving)
    if (_currState == State.Enter &&
        _anim[ANIM_ENTER].time >= _idleTriggerTime)
    {
      // The fade length is the time left in the entry clip, so the idle clip takes over exactly as
      // the entry ends.
      _anim.CrossFade(ANIM_IDLE, _anim[ANIM_ENTER].length - _anim[ANIM_ENTER].time);
      _anim[ANIM_IDLE].wrapMode = WrapMode.Loop;
      _currState = State.Idle;

      if (_ribbon != null)
      {
        _ribbon.Idle(_anim[ANIM_ENTER].length - _anim[ANIM_ENTER].time);
      }
    }

    //  if we are finished the reveal, mshow screen to select spider
    if (_rTimer != -1)
    {
      _rTimer -= Time.deltaTime;
      if (_rTimer <= 0)
      {
        //Reveal spider
        TriggerReveal();
        _rTimer = -1;
      }
    }
  }

  void TriggerReveal()
  {
    stage2Crate.SetActive(true);
    gameObject.SetActive(false);

    // Only the selected crate opens prize selection; the others just show their own prize.
    if (this == DailyPrizeCrateGame.selectedCrate)
    {
      DailyPrizeCrateGame.instance.TriggerPrizeSelection();
    }
    else
    {
      DailyPrizeCrateGame.instance.TriggerPrizeUIForCrate(this);
    }
  }

  public void Drop()
  {
    _currState = State.Enter;
    _anim.Play(ANIM_ENTER);

    _ribbon = GetComponentInChildren<DailyPrizeRibbon>();
    if (_ribbon != null)
    {
      _ribbon.Drop();
    }

    if (_audio != null)
    {
      _audio.clip = fallAudio;
      _audio.Play();
    }

  }

  public void ResumeIdle()
  {
    //  set to idle playback
    _anim.Play(ANIM_IDLE);
    _anim.wrapMode = WrapMode.Loop;
    _currState = State.Idle;
    _anim[ANIM_IDLE].speed = 1;
  }

  public void ReactToTouch()
  {
    //  increase to reveal playback speed
    _anim.CrossFade(ANIM_REVEAL);
    _anim[ANIM_REVEAL].wrapMode = WrapMode.Once;
    _currState = State.Reveal;

    if (_ribbon != null)
    {
      _ribbon.Swell();
    }

    // The countdown matches the reveal clip's length, so the stage-2 crate swaps in as the
    // animation ends.
    _rTimer = revealAnimation.length;

    //  stop other triggers on this tap
    if (TouchableObjectController.instance != null)
    {
      TouchableObjectController.instance.ConsumeTapEvent();
    }

    if (_audio != null)
    {
      _audio.clip = swellAudio;
      _audio.Play();
    }
  }

  //  used in timeline
  private void _PlayIdleSound()
  {
    if (_audio != null)
    {
      _audio.clip = idleAudio;
      _audio.Play();
    }
  }

  //  used in timeline
  private void _TriggerSmallDust()
  {
  }

  //  used in timeline
  private void _TriggerBigDust()
  {
  }

}
