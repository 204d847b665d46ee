/*
 * Drives one AR delivery target from its intro to its hand-off. Once ARTestController reports a
 * taken target, Init scales the spider, crates and target from the bundle's species size, stops
 * every other target, wires the crate reveal to the controller and plays the intro animation and
 * audio. Each frame the spiral renderers are forced to match spiralVisible, and the particles are
 * swung around their start point toward the camera. TargetLost stops a target that is not yet
 * complete and marks it for restart, and TargetFound reruns Init. TriggerHide needs _parentAnim
 * from Init, plays the parent's shrink clip, updates tutorial goals and unlocks the crate after a
 * delay.
 */
using UnityEngine;

public class ARDeliveryTarget : BaseObject
{
    public MeshRenderer spiral, spiralWall;
    public ARCrateSwapper crateGroup;

    public ARSpider spider;
    public ParticleSystem particles;
    /// <summary>
    /// Horizontal distance from the starting particle position at which the particles sit on the
    /// side facing the camera.
    /// </summary>
    public float partRadius;

	public SpiderDataBundle testBundle;

    private Animation _parentAnim;
    private string _parentHide = "AR_TargetContainerShrink";

    private Vector3 _initPartPos;

    /// <summary>
    /// Not read by any code in this class.
    /// </summary>
    private static Vector3 DEFAULT_SPIDER_SCALE = new Vector3(0.0625f, 0.0625f, 0.0625f);

    /// <summary>
    /// Desired spiral state; CustomUpdate enforces it on both renderers each frame.
    /// </summary>
    private bool spiralVisible = false;

    private AudioSource _audio;
    private Animation _anim;

    protected override void CustomAwake()
    {
        base.CustomAwake();

        _audio = GetComponent<AudioSource>();
        _anim = GetComponent<Animation>();
    }

    protected override void CustomStart()
    {
        base.CustomStart();

        HideSpiral();
        spider.gameObject.SetActive(false);
        // Captured in world space once, so the particles' offset is always measured from where
        // they began.
        _initPartPos = particles.transform.position;

        // Covers a target created after the controller has already taken one. The CustomUpdate
        // path covers a target that is taken later.
        if (ARTestController.instance.hasTakenTarget && !_complete)
        {
            Init();
        }
    }

    protected override void CustomUpdate()
    {
        base.CustomUpdate();

        if (ARTestController.instance != null)
        {
            if(ARTestController.instance.hasTakenTarget)
            {
                // Init sets _started and nothing here clears it, so this path starts each instance
                // at most once; DEV_TRU_MODE suppresses it.
                if(!_started && !ARTestController.DEV_TRU_MODE)
                {
					Init();
                }
            }
        }

        // Only spiral.enabled is checked, and spiralWall is switched along with it, so outside
        // changes to either renderer are undone on the next frame.
        if(spiral.enabled && !spiralVisible)
        {
            spiral.enabled = false;
            spiralWall.enabled = false;
        }
        else if(!spiral.enabled && spiralVisible)
        {
            spiral.enabled = true;
            spiralWall.enabled = true;
        }

        // With y zeroed, the particles move only horizontally. For example, a camera straight
        // along +x with partRadius 0.2 puts them at _initPartPos + (0.2, 0, 0). A camera directly
        // overhead gives a zero vector, which normalizes to zero and leaves them at the start
        // point.
        Vector3 target = (Camera.main.transform.position - transform.position);
        target.y = 0;
        particles.transform.position = _initPartPos + Vector3.Normalize(target) * partRadius;
    }

    public void ShowSpiral()
    {
        spiral.enabled = true;
        spiralWall.enabled = true;
        spiralVisible = true;
    }

    public void HideSpiral()
    {
        spiral.enabled = false;
        spiralWall.enabled = false;
        spiralVisible = false;
    }

    public void ShowCrate()
    {
        crateGroup.crate1.TriggerReveal();
    }

    /// <summary>
    /// Called by name through Invoke in TriggerHide, so renaming it breaks the delayed unlock.
    /// </summary>
    void _UnlockCrate()
    {
        crateGroup.crate1.enableBraking = true;
    }


    /// <summary>
    /// _complete is set by TriggerHide and cleared by Init. TargetLost checks it to decide whether
    /// to stop the target. _needRestart marks a target stopped by tracking loss for TargetFound to
    /// restart.
    /// </summary>
    private bool _complete = false;
    private bool _needRestart = false;
    private bool _started = false;
    private bool _useLongDelay = false;

    public void TriggerHide()
    {
        _parentAnim.Play(_parentHide);
        _complete = true;

        if (GoalSystem.instance != null)
        {
            // The popup is skipped only while the AR tutorial is unfinished, the teleport goal is
            // done and the tutorial is at the choose-area step.
            if (!SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete"))
            {
                if (GoalSystem.instance.GoalIsComplete("Teleport your bouncing crate in AR.")
                   && SingletonMonoBehaviour<TutorialUI>.Instance.GetTutorialTag().Equals("SpiderTutorial_ARChooseArea"))
                {
                    UI.Instance.TutorialPopup.InstantSkip();
                }
            }

            GoalSystem.instance.ModifyObjectiveValue("AR_CRATE", SetMaxValue: true);
        }

        // The delay comes from Init: 4 seconds if the teleport goal was still open when Init ran,
        // otherwise 0.5 seconds.
        Invoke("_UnlockCrate", _useLongDelay ? 4f : 0.5f);
    }

    public void Init()
    {
        if(GoalSystem.instance != null)
        {
            // No GoalSystem means no tutorial, so the short delay is used.
            _useLongDelay = !GoalSystem.instance.GoalIsComplete("Teleport your bouncing crate in AR.");
        }
        else
        {
            _useLongDelay = false;
        }

        _parentAnim = transform.parent.GetComponent<Animation>();

        _started = true;

        // Every other target in the scene is stopped, so only the one being initialised keeps its
        // audio, animation and crate running.
        ARDeliveryTarget[] list = FindObjectsOfType(typeof(ARDeliveryTarget)) as ARDeliveryTarget[];
        foreach (ARDeliveryTarget target in list)
        {
            if (target != this)
            {
                target.KillItWithFire();
            }
        }

        if (ARTestController.instance != null)
        {
            if (ARTestController.instance.needFlippedTarget)
            {
                // Assigns an absolute rotation of (0, 180, 0), replacing whatever rotation the
                // target had.
                transform.eulerAngles = Vector3.up * 180f;
            }
        }

        if (ARTestController.instance != null)
        {
            ARTestController.instance.activeSpider = spider;
        }

		var spidBundle = GameController.Instance.m_Bundle;
		spider.InitWithBundle(spidBundle);
        // Uses m_SpeciesSize after ARSpider.InitWithBundle has pulled it toward 1. For a raw size
        // of 2 it becomes 1.5, so the crates get 0.45, the spider 1.5 and this target 0.75.
        crateGroup.crate1.transform.localScale = Vector3.one * spider.m_SpeciesSize * 0.3f;
        crateGroup.crate2.transform.localScale = Vector3.one * spider.m_SpeciesSize * 0.3f;

        // Detaching first makes localScale equal to world scale. Reattaching through the parent
        // setter keeps that world scale, so at this point the spider's world size is the species
        // size, whatever its parent's scale.
        Transform tmp = spider.transform.parent;
        spider.transform.parent = null;
        spider.transform.localScale = Vector3.one * spider.m_SpeciesSize;
        spider.transform.parent = tmp;

        if (ARTestController.instance != null)
        {
            ARTestController.instance.tmpSpiderScale = spider.m_SpeciesSize;
        }

        transform.localScale = Vector3.one * .5f * spider.m_SpeciesSize;

        HideSpiral();
        if (ARTestController.instance != null)
        {
            // When the crate reveals, the controller's TriggerSpider runs.
            crateGroup.crate1.RevealSpiderCallback = ARTestController.instance.TriggerSpider;
        }

        if (ARTestController.instance != null)
        {
            ARTestController.instance.ShadowToCrate(crateGroup.crate1.gameObject);
        }

        _anim.Play();
        HideSpiral();
        PlayAudio();

        _complete = false;
        _needRestart = false;
    }

    void _StartParticles()
    {
        particles.EnableEmission(true);
    }
    void ShowParticles()
    {
        particles.EnableEmission(true);
    }
    void _StopParticles()
    {
        particles.EnableEmission(false);
    }
    void HideParticles()
    {
        particles.EnableEmission(false);
    }

    public void PlayAudio()
    {
        _audio.Play();
    }

    /// <summary>
    /// Leaves the state flags unchanged, so a stopped target can still be restarted through Init.
    /// </summary>
    public void KillItWithFire()
    {
        _audio.Stop();
        _anim.Stop();
        HideSpiral();
        crateGroup.crate1.Stop();
    }

    /// <summary>
    /// After completion, tracking loss is ignored, and the finished delivery is not restarted when
    /// tracking returns.
    /// </summary>
    public void TargetLost()
    {
        if (!_complete)
        {
            _needRestart = true;
            KillItWithFire();
        }
    }

    public void TargetFound()
    {
        if (_needRestart)
        {
            Init();
        }
    }
}
