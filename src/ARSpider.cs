/*
 * AR version of the spider. Start registers it as mainSpider, aims the PointToSpider indicator at
 * it and collects the target markers. Each frame the indicator is shown while the spider is off
 * screen and hidden while it is on screen or paused. The bundle's mesh is also put back on the
 * skinned renderer whenever it has been changed. Wandering is leashed to the start point, floor
 * taps become movement targets once TriggerReveal has set isOutOfCrate, and swipes play special
 * idle animations that raise mood by 2.
 */
using UnityEngine;

public class ARSpider : BaseSpider
{
    /// <summary>
    /// Set only by TriggerReveal; RespondToFloorTap ignores taps until it is true.
    /// </summary>
    public bool isOutOfCrate { get; private set; }

    public static ARSpider mainSpider;

    public GameObject crateGroup;
    public bool revealOnStart;

    private PointToSpider _pointer;

    private TargetMarker[] _markers;

    /// <summary>
    /// When false, both touches on the spider and floor taps are ignored, though a touch on the
    /// spider is still consumed.
    /// </summary>
    public bool canInteract = true;

    protected override void CustomStart()
    {
        base.CustomStart();

        Debug.Log("ARSpider.Start() called.");

        mainSpider = this;
        _pointer = FindObjectOfType(typeof(PointToSpider)) as PointToSpider;
        _pointer.targetTransform = transform;

        Debug.Log("Main and pointer set.");

        // Hidden together in EnterIdle, so the markers disappear once the spider stops.
        _markers = FindObjectsOfType(typeof(TargetMarker)) as TargetMarker[];

        if (revealOnStart)
        {
            gameObject.SetActive(true);
            TriggerReveal();
        }


        AllowAutoSnap = false;
        ignoreAngles = false;

        Debug.Log("ARSpider.Start() complete.");
    }

    protected override void CustomUpdate()
    {
        base.CustomUpdate();

        if (_pointer != null)
        {
            Vector3 spiderScreenPosition = Camera.main.WorldToScreenPoint(transform.position);
            // WorldToScreenPoint counts y from the bottom, and it is flipped to count from the
            // top. The bounds test treats a point such as x = -20 as off screen and turns the
            // indicator on.
            spiderScreenPosition.y = Screen.height - spiderScreenPosition.y;
            if (spiderScreenPosition.y < 0 || spiderScreenPosition.y > Screen.height || spiderScreenPosition.x < 0 || spiderScreenPosition.x > Screen.width)
            {
                if (!_pointer.enabled)
                {
                    _pointer.Activate(transform);
                }
            }
            else
            {
                if (_pointer.enabled)
                {
                    _pointer.Deactivate();
                }
            }

            // This runs after the on-screen check, so a paused spider ends each frame with the
            // indicator off.
            if (paused)
            {
                if (_pointer.enabled)
                {
                    _pointer.Deactivate();
                }
            }
        }

        // Reapplies the bundle's mesh stored by InitWithBundle whenever something else has put
        // another mesh on the renderer.
        if (m_SkinnedMeshRenderer.sharedMesh != _fixerMesh)
        {
            m_SkinnedMeshRenderer.sharedMesh = _fixerMesh;
        }
    }

    protected override void DrawDebug()
    {
        base.DrawDebug();

        // Cyan marks the inner wander radius and blue the outer one. The small circle turns red
        // when _highAngle is set, and the two red circles show bailDistance in two vertical
        // planes.
        Util.DrawCircle(m_InitPosition, wanderRange.x, 32, Color.cyan);
        Util.DrawCircle(m_InitPosition, wanderRange.y, 64, Color.blue);

        Util.DrawCircle(transform.position, 2f, 4, (_highAngle ? Color.red : Color.yellow));

        Util.DrawCircle(transform.position, bailDistance, 64, Color.red, Quaternion.AngleAxis(90f, Vector3.right));
        Util.DrawCircle(transform.position, bailDistance, 64, Color.red, Quaternion.AngleAxis(90f, Vector3.forward));
    }

    protected override void SelfSetWanderTarget()
    {
        // This is the leash: with wanderRange.y = 5, a spider more than 6 units from its start
        // point runs back there at fast speed instead of picking a new wander target.
        if ((transform.position - m_InitPosition).magnitude > wanderRange.y * 1.2f)
        {
            speedModifier = BaseSpider.m_FAST_SPEED;
            SetTarget(m_InitPosition);
        }
        else
        {
            base.SelfSetWanderTarget();
        }
    }

    public override void ReactToTouch(RaycastHit touch, Ray sourceRay)
    {
        if (canInteract)
        {
            base.ReactToTouch(touch, sourceRay);
            RespondToUser(true, Camera.main.transform);
        }

        ARTestController.instance.ConsumeTapEvent();
    }

    public void RespondToFloorTap(Vector3 position, bool doubleTap)
    {
        if (isOutOfCrate && canInteract)
        {
            if (GoalSystem.instance != null)
            {
                if (!doubleTap)
                {
                    // Tutorial progress counts only single taps made while the tutorial is at the
                    // AR tap step.
                    if (SingletonMonoBehaviour<TutorialUI>.Instance.GetTutorialTag().Equals("SpiderTutorial_ARTap"))
                    {
                        if (!SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete"))
                        {
                            if (GoalSystem.instance.GoalIsComplete("Tap screen to interact with your spider in the real world."))
                            {
                                UI.Instance.TutorialPopup.InstantSkip();
                            }
                        }

                        // Raises the AR_TAP objective by 1 on each such tap, whether or not the
                        // tutorial is already complete.
                        GoalSystem.instance.ModifyObjectiveValue("AR_TAP", 1, true, true);

                        if (!SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete"))
                        {
                            UI.Instance.TutorialPopup.HideTutorial();
                        }
                    }
                }
            }

            // A double tap moves at fast speed and a single tap at normal speed.
            speedModifier = doubleTap ? BaseSpider.m_FAST_SPEED : BaseSpider.m_NORMAL_SPEED;
            SetTarget(position);
        }
    }

    public override void InitWithBundle(SpiderDataBundle bundle)
    {
        Debug.Log("ARSpider bundle init");
        base.InitWithBundle(bundle);

        // Halves the distance from 1, so a raw size of 3 becomes 2 and 0.5 becomes 0.75, keeping
        // AR sizes closer together.
        m_SpeciesSize = 1f + (m_SpeciesSize - 1f) * 0.5f;

        _fixerMesh = bundle.m_SpiderMesh;

        Debug.Log("ARSpider bundle complete");
    }


    Mesh _fixerMesh;
    public override void TriggerReveal()
    {
        base.TriggerReveal();

        // With y zeroed, the spider turns only about the vertical axis to face the camera.
        Vector3 target = (Camera.main.transform.position - transform.position);
        target.y = 0;
        transform.rotation = Quaternion.LookRotation(target, Vector3.up);
        isOutOfCrate = true;
    }

    public override void EnterIdle()
    {
        base.EnterIdle();

        foreach (TargetMarker tm in _markers)
        {
            tm.Hide(false);
        }
    }

    bool _needToSetDelivery = true;
    protected override void _OnAggressiveResponse()
    {
        Debug.Log("ARSpider._OnAggressiceResponse()");
        base._OnAggressiveResponse();
    }
    protected override void _OnDefensiveResponse()
    {
        Debug.Log("ARSpider._OnDefensiveResponse()");
        base._OnDefensiveResponse();
    }

    protected override void _OnJumpAttackResponse()
    {
        Debug.Log("ARSpider._OnJumpAttackResponse()");
        base._OnJumpAttackResponse();
    }

    /// <summary>
    /// Called on tracking loss. It hides one TargetMarker and makes the spider's own position its
    /// target so that it stops where it is.
    /// </summary>
    public void FullStop()
    {
        TargetMarker tm = FindObjectOfType(typeof(TargetMarker)) as TargetMarker;
        if (tm != null)
        {
            tm.Hide(true);
        }
        SetTarget(transform.position);
    }

    /// <summary>
    /// Each swipe direction maps to its own special idle, and none starts while a special idle is
    /// already playing. Mood is raised by 2 through a ref to the stored spider data, and only when
    /// that data exists.
    /// </summary>
    public void OnSwipeLeft(float strength)
    {
        if (!IsCurrentIdleSpecial())
        {
            PerformSpecial(SpecialIdleAnims.DanceSpin, true);

            if (SpiderDataController.Instance.m_SpiderData != null)
            {
                SpiderDataController.Instance.IncreaseAttributeValue(ref SpiderDataController.Instance.m_SpiderData.m_Mood, 2f);
            }
        }
    }

    public void OnSwipeRight(float strength)
    {
        if (!IsCurrentIdleSpecial())
        {
            PerformSpecial(SpecialIdleAnims.MexicanWave, true);

            if (SpiderDataController.Instance.m_SpiderData != null)
            {
                SpiderDataController.Instance.IncreaseAttributeValue(ref SpiderDataController.Instance.m_SpiderData.m_Mood, 2f);
            }
        }
    }

    public void OnSwipeUp(float strength)
    {
        if (!IsCurrentIdleSpecial())
        {
            PerformSpecial(SpecialIdleAnims.Backflip, true);

            if (SpiderDataController.Instance.m_SpiderData != null)
            {
                SpiderDataController.Instance.IncreaseAttributeValue(ref SpiderDataController.Instance.m_SpiderData.m_Mood, 2f);
            }
        }
    }

    public void OnSwipeDown(float strength)
    {
        if (!IsCurrentIdleSpecial())
        {
            PerformSpecial(SpecialIdleAnims.FrontRoll, true);

            if (SpiderDataController.Instance.m_SpiderData != null)
            {
                SpiderDataController.Instance.IncreaseAttributeValue(ref SpiderDataController.Instance.m_SpiderData.m_Mood, 2f);
            }
        }
    }
}
