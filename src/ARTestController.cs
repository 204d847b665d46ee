/*
 * Runs the AR scene. It scans user-defined image targets with Vuforia, switches between scanning,
 * tracking and camera modes, routes taps, takes screenshots and keeps a shadow under the active
 * spider. MainButtonClicked takes a screenshot in camera mode; otherwise it starts a scan. The
 * scan waits briefly and reads the frame quality reported to OnFrameQualityChanged, then builds a
 * target and enters tracking, or counts a bad attempt and shows a popup. OnNewTrackableSource
 * turns the built target into a copy of the template, and NewTargetFound then activates that
 * copy's children. _EnterScanningMode removes delivery targets, stars, pickups and target children
 * so a fresh scan can start.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using System.Linq;

using Vuforia;

public class ARTestController : TouchableObjectController, IUserDefinedTargetEventHandler
{
    public enum Mode {
        Tracking,
        Scanning,
        Cam,
        /// <summary>
        /// Area has the same underlying value as Tracking, so a mode compared against Area also
        /// matches Tracking.
        /// </summary>
        Area = Tracking
    };

    /// <summary>
    /// Set in CustomAwake and cleared in OnDestroy, so it is null whenever no controller is alive.
    /// </summary>
    public static ARTestController instance { get; private set; }
    public static bool            DEV_TRU_MODE = false;

    public VuforiaBehaviour           qcarBehaviour;
    public UserDefinedTargetBuildingBehaviour targetBuilder;
    public ImageTargetBehaviour       imageTargetTemplate;
    /// <summary>
    /// The tracker and dataset are filled by OnInitialized; OnNewTrackableSource uses both without
    /// checks, so initialization must happen first.
    /// </summary>
    ObjectTracker                    _imageTracker;
    DataSet                          _builtDataSet;
    /// <summary>
    /// Advanced once per created trackable and used as the name suffix in BuildNewTarget, so each
    /// built target gets a distinct name.
    /// </summary>
    int                              _targetCounter;
    string                           _currentTargetName;
    
    public CharacterShadowAlt shadow;
    public ARCrateSwapper swapper;

    float             _currentTiltValue;
    bool              _useTutorial;
    bool              _socialEnabled;

    bool              _ignoreFirstTimeStep = true;

    /// <summary>
    /// Taken from the shadow's starting position in CustomStart; it is added to the spider's
    /// position each frame and reused by ShadowToCrate.
    /// </summary>
    Vector3 _shadowOffset = new Vector3();

    public int           bonusCount = 5;
    
    public Mode          currentMode { get; private set; }    
    
    [HideInInspector]
    public ImageTargetBuilder.FrameQuality _frameQuality = ImageTargetBuilder.FrameQuality.FRAME_QUALITY_NONE;
    [HideInInspector]
    public bool            needFlippedTarget;
    [HideInInspector]
    public bool            isGoodScanRotation;
    /// <summary>
    /// True only for medium or high frame quality; read by _AttemptTargetCapture after its short
    /// wait.
    /// </summary>
    [HideInInspector]
    public bool            isGoodQualityFrame;
           bool            _screenshotMode;
           string          _screenshotPath;
    [HideInInspector]
    public float           tmpSpiderScale;
    bool                   _flashlightOn;
    
    [HideInInspector]
    public bool        hasTakenTarget;
    [HideInInspector]
    public bool        hasInteracted;
    [HideInInspector] 
    public ARSpider    activeSpider;

    public GameObject truGame;
    float _rewardTimer;
    
    /// <summary>
    /// While the tutorial is incomplete, the third consecutive low-quality capture shows the skip
    /// popup instead of the low-quality popup.
    /// </summary>
    public const int BAD_TARGETS_TILL_SKIP = 3;

    /// <summary>
    /// Reset by a good capture and by entering scanning mode, but not by the skip popup.
    /// </summary>
    int _consecutiveBadTargets;
    
    GameObject _truBoxTarget;
    /// <summary>
    /// The last found target that carries ARTargetLostAndFound; its children are activated when it
    /// is found and destroyed when scanning restarts.
    /// </summary>
    GameObject _normalARTarget;
    
    #region VUFORIA

    /// <summary>
    /// Creates one empty dataset and activates it right away; if there is no object tracker, both
    /// fields stay null.
    /// </summary>
    public void OnInitialized()
    {
        _imageTracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (_imageTracker != null)
        {
            _builtDataSet = _imageTracker.CreateDataSet();
            _imageTracker.ActivateDataSet(_builtDataSet);
        }
    }

    public void OnFrameQualityChanged(ImageTargetBuilder.FrameQuality frameQuality)
    {
        _frameQuality = frameQuality;
        isGoodQualityFrame = _frameQuality == ImageTargetBuilder.FrameQuality.FRAME_QUALITY_MEDIUM
                          || _frameQuality == ImageTargetBuilder.FrameQuality.FRAME_QUALITY_HIGH;
    }

    public void OnNewTrackableSource(TrackableSource trackableSource)
    {
        // Deactivates the current dataset becuase it is not possible to add any more trackables
        // to a database that has been activated. 
        _imageTracker.DeactivateDataSet(_builtDataSet);

        //if data set is full, destroy oldest target (by id value)
        if (_builtDataSet.HasReachedTrackableLimit() || _builtDataSet.GetTrackables().Count() >= 1)
        {
            // The test already passes when a single trackable exists, so each new source destroys
            // the one with the lowest ID and built targets replace one another.
            IEnumerable<Trackable> trackables = _builtDataSet.GetTrackables();
            Trackable oldest = null;
            foreach (Trackable trackable in trackables)
            {
                if (oldest == null || trackable.ID < oldest.ID)
                {
                    oldest = trackable;
                }
            }

            if (oldest != null)
            {
                Debug.Log("Destroying oldest trackable in UDT dataset: " + oldest.Name);
                // The second argument also destroys the trackable's game object, so the old
                // template copy leaves the scene.
                _builtDataSet.Destroy(oldest, true);
            }
        }

        // Get predefined trackable and instantiate it
        ImageTargetBehaviour imageTargetCopy = Object.Instantiate(imageTargetTemplate);
        // Requires an object tagged MainGame, because FindWithTag returns null when there is none.
        imageTargetCopy.transform.parent = GameObject.FindWithTag("MainGame").transform;

        // Add the duplicated trackable to the data set and activate it
        _builtDataSet.CreateTrackable(trackableSource, imageTargetCopy.gameObject);

        ++_targetCounter;

        // The dataset must be active again after CreateTrackable, or the new target would not be
        // tracked.
        _imageTracker.ActivateDataSet(_builtDataSet);
    }
    #endregion

    #region basic overrides

    protected override void CustomAwake()
    {
        base.CustomAwake();

        // Assigned before the crate swap, so code run during the swap can already reach the
        // controller.
        instance = this;


        if (swapper != null)
        {
            swapper.SwapCrates();
        }

        _rewardTimer = 0;
    }

    void OnDestroy()
    {
        // Clears both static references so a destroyed scene leaves no stale controller or main
        // spider behind.
        ARSpider.mainSpider = null;
        instance = null;
    }
    
    protected override void CustomStart()
    {
        base.CustomStart();

        if (targetBuilder){
            targetBuilder.RegisterEventHandler(this);
        }

        _screenshotPath = Application.persistentDataPath + "/RSPScreenshot.png";

        if (shadow != null)
        {
            _shadowOffset = shadow.transform.position;
        }

        // Every visit starts in Scanning until a capture succeeds.
        currentMode = Mode.Scanning;
        StartCoroutine(_TurnOffTRUGame());
    }

    IEnumerator _TurnOffTRUGame()
    {
        yield return new WaitForEndOfFrame();
    }

    protected override void CustomUpdate()
    {
        base.CustomUpdate();

        if (shadow != null && activeSpider != null)
        {
            // Keeps the shadow at the spider's position plus the starting offset.
            shadow.transform.position = activeSpider.transform.position + _shadowOffset;
        }
        
        // Time-step rewards run only while a main spider exists and a target has been captured;
        // the first step that passes is consumed by _ignoreFirstTimeStep and awards nothing.
        if (ARSpider.mainSpider != null && hasTakenTarget)
        {
            _rewardTimer += Time.deltaTime;

            if (_rewardTimer * 60 >= 2)
            {
                _rewardTimer -= 120;

                if (!_ignoreFirstTimeStep)
                {
                    SpiderDataController.Instance.AwardForARTimeStep(Vector3.zero);
                }
                else
                {
                    _ignoreFirstTimeStep = false;
                }
            }
            
        }
    }
    #endregion

    private void OnGUI()
    {
        Util.SAGIT(Color.black);
    }     
    
    /// <summary>
    /// Draws an IMGUI button 60 pixels high and returns true on the frame it is clicked.
    /// </summary>
    bool _Button(string label)
    {
        return GUILayout.Button(label, new GUILayoutOption[] { GUILayout.Height(60) } );
    }
    
    #region gameplay

    IEnumerator _CancelScaleformLock()
    {
        yield return new WaitForEndOfFrame();
    }
    #endregion

    #region Touch Input

    /// <summary>
    /// Uses two passes over the same raycast hits. The first pass looks for a Pickup on each hit or
    /// on its parent. The second pass lets each hit's first TouchableObject react, but spiders and
    /// the floor are dropped when any pickup was hit.
    /// </summary>
    protected override void _ActOnTap(Vector3 viewportCoords)
    {
        base._ActOnTap(viewportCoords);

        List<RaycastHit> hits = _GetHitResults(viewportCoords, true);

        bool canTouch = true;
        foreach (RaycastHit hit in hits)
        {
            Pickup pickUp = hit.transform.GetComponent<Pickup>();
            if (pickUp == null && hit.transform.parent != null)
            {
                pickUp = hit.transform.parent.GetComponent<Pickup>();
            }
            if (pickUp != null)
            {
                canTouch = false;
            }
        }
        _consumeTap = false;
        foreach (RaycastHit hit in hits)
        {
            TouchableObject touchable = hit.transform.GetComponentInChildren<TouchableObject>();
            // Example: a tap hits a pickup and the floor; the floor's touch is ignored, while
            // touchables of any other type still react.
            if (touchable is ARSpider || touchable is ARFloor)
            {
                touchable = canTouch ? touchable : null;
            }
            if (touchable != null)
            {
                touchable.ReactToTouch(hit, _lastRay);
            }
        }
    }

    #endregion

    #region Delivery Tests

    void BuildNewTarget()
    {
        // Example: a template named T with counter 2 gives the name T-2; the width of the
        // template's size is the target width.
        _currentTargetName = string.Format("{0}-{1}", imageTargetTemplate.TrackableName, _targetCounter);
        targetBuilder.BuildNewTarget(_currentTargetName, imageTargetTemplate.GetSize().x);
    }
    #endregion 

    #region Distribution

    void BuildTargetFailure()
    {
    }
    #endregion

    /// <summary>
    /// Clears all state tied to the current target so that a new scan starts from an empty scene.
    /// </summary>
    void _EnterScanningMode()
    {   
        Debug.Log("Entering scanning mode.");
    
        // FindObjectsOfType returns only active objects, so inactive delivery targets and pickups
        // are not reached here.
        ARDeliveryTarget[] targets = FindObjectsOfType(typeof(ARDeliveryTarget)) as ARDeliveryTarget[];

        foreach (ARDeliveryTarget target in targets)
        {
            target.KillItWithFire();
        }
        currentMode = Mode.Scanning;
        hasTakenTarget = false;

        GameObject[] currentStars = GameObject.FindGameObjectsWithTag("XPStars");

        for (int i = 0; i < currentStars.Length; ++i)
        {
            Destroy(currentStars[i]);
        }

        Pickup[] pickups = FindObjectsOfType(typeof(Pickup)) as Pickup[];
        foreach (Pickup pickup in pickups)
        {
            pickup.Hide();
        }

        if (truGame != null)
        {
            Destroy(truGame);
        }

        if (_normalARTarget != null)
        {
            // Destroy is deferred to the end of the frame, so removing children while iterating
            // the transform does not disturb the loop.
            foreach (Transform child in _normalARTarget.transform)
            {
                Destroy(child.gameObject);
            }
        }

        _consecutiveBadTargets = 0;
    }

    void _EnterTrackingMode()
    {
        currentMode = Mode.Tracking;
    }
    
    #region scaleform callbacks

    void _RepopulateTrackingModeButtons() {
    }

    void _RepopulateScanningModeButtons()
    {
    }

    /// <summary>
    /// Tells the AR UI that the photo was taken and returns to tracking mode.
    /// </summary>
    void _EndScreenshotMode()
    {
        _screenshotMode = false;
        
        SingletonMonoBehaviour<ARUI>.Instance.ScreenshotTaken();
        
        _EnterTrackingMode();    
    }
    
    /// <summary>
    /// In camera mode, the next MainButtonClicked takes a screenshot instead of scanning.
    /// </summary>
    void _EnterScreenshotMode()
    {    
        _screenshotMode = true;
        currentMode = Mode.Cam;
    }
    
    #region save screenshot

    /// <summary>
    /// Completion callback given to DelayedScreenshot. It shows the saved popup, logs the event,
    /// leaves camera mode, adds one to the TAKE_PHOTO objective and, when the HasLoggedFb flag was
    /// set, offers to post the photo.
    /// </summary>
    void _ScreenshotComplete(string file)
    {
        StartCoroutine(_NotifyLocalSave());
        if (RSPCore.useAnalytics)
            SpidersMetrics.LogEvent("ScreenshotTaken");
        _EndScreenshotMode();
        
        if (GoalSystem.instance != null)
        {
            GoalSystem.instance.ModifyObjectiveValue("TAKE_PHOTO", 1, true, true);
        }

        if (_socialEnabled)
        {
            _OfferPhotoPost();
        }
    }

    /// <summary>
    /// A player who uses Facebook is offered to post the photo: the Flash photo popup (posting earns 50 coins)
    /// shows it in the preview, and the answer (PhotoUploadPopupResponse) posts it or drops the preview. The preview
    /// is dropped (destroyed) after each answer, so each photo gets one from the game's preview prefab.
    /// </summary>
    void _OfferPhotoPost()
    {
        if (PhotoPreview.instance == null)
        {
            // The next line reads PhotoPreview.instance, so the loaded prefab must set that
            // instance when it is instantiated.
            Instantiate(Resources.Load("EverplayThumbnail", typeof(PhotoPreview)));
        }
        PhotoPreview.instance.SetPhoto(_screenshotPath);
        PhotoPreview.instance.OnConfirm = delegate
        {
            VelreLorFacebook.PostScreenshot(_screenshotPath, true, null);
            ScaleformMovie.instance.HidePhotoPreview();
        };
        PhotoPreview.instance.OnCancel = ScaleformMovie.instance.HidePhotoPreview;
        ScaleformMovie.instance.TriggerPhotoUploadPopup("50");
    }

    IEnumerator _NotifyLocalSave()
    {
        // Shows the popup at once; the two-second wait afterwards has no further effect on the
        // coroutine.
        UI.Instance.ImageSavedPopup.StartPopup(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.ImageSaved));

        yield return new WaitForSeconds(2);
    }


    #endregion
    #endregion
    
    /// <summary>
    /// Sorts accelerometer readings into orientation labels. If both x and y are within 0.2, the
    /// label is Flat. If x is at least 0.9, the label is Vertical, or Vertical Wobbly when y is at
    /// least 0.2. If y is at least 0.9, the label is Horizontal, or Horizontal Wobbly when x is at
    /// least 0.2. Anything else is Non-Optimal. Example: (0.95, 0.1) gives Vertical, and (0.5, 0.5)
    /// gives Non-Optimal.
    /// </summary>
    void _ReportRotation()
    {
        Vector3 accel = Input.acceleration;
        
        float bigAngle = 0.9f;
        float angle    = 0.2f;
        
        string orientationText = "Non-Optimal";
        
        if (Mathf.Abs(accel.x) <= angle && Mathf.Abs(accel.y) <= angle)
        {
            orientationText = "Flat";
        }
        else if (Mathf.Abs(accel.x) >= bigAngle)
        {
            if (Mathf.Abs(accel.y) >= angle)
            {
                orientationText = "Vertical Wobbly";
            }
            else
            {
                orientationText = "Vertical";
            }
        }
        else if (Mathf.Abs(accel.y) >= bigAngle)
        {
            if (Mathf.Abs(accel.x) >= angle)
            {
                orientationText = "Horizontal Wobbly";
            }
            else
            {
                orientationText = "Horizontal";
            }
        }
        
        // The event name depends on whether the AR tutorial is complete.
        if (RSPCore.useAnalytics)
        {
            if ( SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete") )
            {
                SpidersMetrics.LogEventWithParameters("AR-TargetCaptureRotation", new Dictionary<string, string> { { "Orientation", orientationText } });
            }
            else
            {
                SpidersMetrics.LogEventWithParameters("AR-TUT-TargetCaptureRotation", new Dictionary<string, string> { { "Orientation", orientationText } });
            }
        }
    }
    
    
    #region Scaleform Callbacks

    /// <summary>
    /// Reads the HasLoggedFb and FirstARVisit settings and resets to scanning with screenshot mode
    /// off.
    /// </summary>
    public void InitScaleformCalls()
    {
        _socialEnabled = SingletonMonoBehaviour<User>.Instance.GetBool("HasLoggedFb");
        _useTutorial = SingletonMonoBehaviour<User>.Instance.GetBool("FirstARVisit");
        _EnterScanningMode();
        _screenshotMode = false;
    }
    
    public void EnterScanningMode()
    {
        _EnterScanningMode();
    }

    public void MainButtonClicked()
    {
        if (_screenshotMode)
        {
            // Screenshot mode needs a DelayedScreenshot in the scene; the result is passed on to
            // _ScreenshotComplete.
            DelayedScreenshot screenshot = FindObjectOfType(typeof(DelayedScreenshot)) as DelayedScreenshot;
            screenshot.TakeScreenshot(_ScreenshotComplete);
        }
        else
        {
            _ReportRotation();
            StartCoroutine(_AttemptTargetCapture());
        }
    }
    
    /// <summary>
    /// Starts the builder scanning and waits 0.25 seconds so that frame-quality callbacks can
    /// update isGoodQualityFrame before it is read.
    /// </summary>
    IEnumerator _AttemptTargetCapture()
    {    
        targetBuilder.StartScanning();

        yield return new WaitForSeconds(0.25f);

        if (isGoodQualityFrame)
        {
            UI.Instance.TutorialPopup.ActivateARTutorialGoals();
            _consecutiveBadTargets = 0;
            SingletonMonoBehaviour<ARUI>.Instance.ActivateAR();

            if (!SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete") )
            {
                UI.Instance.TutorialPopup.HideTutorial();
                UI.Instance.TutorialPopup.DeleteButton();
            }

            // Builds the target before switching to tracking; Vuforia then reports the trackable
            // to OnNewTrackableSource.
            BuildNewTarget();
            _EnterTrackingMode();
            // Setting hasTakenTarget starts the time-step rewards in CustomUpdate.
            hasTakenTarget = true;
            hasInteracted = false;
            if (RSPCore.useAnalytics)
            {
                if (SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete") )
                {
                    SpidersMetrics.LogEvent("AR-GoodQualityTarget");
                }
                else
                {
                    SpidersMetrics.LogEventWithParameters("Tutorial", new Dictionary<string, string> { { "Stage", "AR-GoodQualityTarget" } });
                }
            }
        }
        else
        {
            _consecutiveBadTargets++;

            // Example with the tutorial incomplete: the first two bad captures show the
            // low-quality popup, and the third and any later one show the skip popup, because only
            // a good capture or scanning mode resets the count.
            if (_consecutiveBadTargets >= BAD_TARGETS_TILL_SKIP && SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete") == false)
            {
                UI.Instance.TutorialPopup.LowerDepth();
                SingletonMonoBehaviour<ARUI>.Instance.ARSkipTutorialPopup.StartPopup();
            }
            else
            {
                if (SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete") == false)
                {
                    UI.Instance.TutorialPopup.LowerDepth();
                }

                SingletonMonoBehaviour<ARUI>.Instance.ARLowQualityPopup.StartPopup();

                if (RSPCore.useAnalytics)
                {
                    if (SingletonMonoBehaviour<User>.Instance.GetBool("ARTutorialComplete") )
                    {
                        SpidersMetrics.LogEvent("AR-LowQualityTarget");
                    }
                    else
                    {
                        SpidersMetrics.LogEventWithParameters("Tutorial", new Dictionary<string, string> { { "Stage", "AR-LowQualityTarget" } });
                    }
                }
            }
        }
    }

    public void ARMenuButtonPressed()
    {
        _EnterScanningMode();
    }
    #endregion

    #region 

    /// <summary>
    /// Reveals the active spider and makes the shadow follow it; nothing happens without an active
    /// spider.
    /// </summary>
    public void TriggerSpider()
    {
        if (activeSpider != null)
        {
            activeSpider.TriggerReveal();
        }

        if (shadow != null && activeSpider != null)
        {
            shadow.target = activeSpider.gameObject;
        }
    }

    public void ARCameraButtonPressed()
    {
        _EnterScreenshotMode();
    }

    /// <summary>
    /// Toggles the camera torch; the state only changes when the device accepts the switch.
    /// </summary>
    public void ARLightButtonPressed()
    {
        if (CameraDevice.Instance != null && CameraDevice.Instance.SetFlashTorchMode(!_flashlightOn))
        {
            _flashlightOn = !_flashlightOn;
        }
    }
    #endregion


    /// <summary>
    /// Moves the shadow back to its starting offset and targets the crate. The radius scales with
    /// the species size, for example 0.5 gives 5. This needs activeSpider to be set whenever a
    /// shadow exists.
    /// </summary>
    public void ShadowToCrate(GameObject crate)
    {
        if (shadow != null)
        {
            shadow.gameObject.SetActive(true);
            shadow.enabled = true;
            shadow.target = crate;
            shadow.transform.position = _shadowOffset;
            shadow.radius = 10f * activeSpider.m_SpeciesSize;
        }
    }

    /// <summary>
    /// Hides the shadow by deactivating its object and disabling the component together.
    /// </summary>
    public void DisableShadow()
    {
        if (shadow != null)
        {
            shadow.gameObject.SetActive(false);
            shadow.enabled = false;
        }
    }

    public void EnableShadow()
    {
        if (shadow != null)
        {
            shadow.gameObject.SetActive(true);
            shadow.enabled = true;
        }
    }

    /// <summary>
    /// Only targets carrying ARTargetLostAndFound start normal AR; other found targets are ignored.
    /// </summary>
    public void NewTargetFound(GameObject newTarget)
    {
        if (newTarget.GetComponent<ARTargetLostAndFound>() != null)
        {
            _normalARTarget = newTarget;
            _StartNormalAR(newTarget);
        }
    }

    /// <summary>
    /// Hides truGame, shows all of the target's children and kicks off its lost-and-found logic.
    /// </summary>
    void _StartNormalAR(GameObject userTarget)
    {
        if (truGame != null)
        {
            truGame.SetActive(false);
        }

        foreach (Transform child in userTarget.transform)
        {
            child.gameObject.SetActive(true);
        }

        ARTargetLostAndFound lost = userTarget.GetComponent<ARTargetLostAndFound>();
        if (lost != null)
        {
            lost.KickStart();
        }
    }
}
