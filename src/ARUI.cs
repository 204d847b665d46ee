/*
 * Runs the AR screen. Init resets the timer and flag, hides the screenshot view, and shows the
 * initial scene only once the AR tutorial is done. From the initial menu (INFO, BACK), ActivateAR
 * switches to the in-AR bar (CAMERA, AR, BACK), raises isSpiderOut and updates the successive-days
 * streak, and while that flag is set Update counts AR minutes. CAMERA opens the screenshot view
 * with the HUD hidden, its button tween calls TakeScreenshot, and ScreenshotTaken restores the
 * HUD.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// AR screen controller: menu bars, tutorial video, screenshot mode and the AR play-time and
/// streak goals (the photo goal is counted by ARTestController when the photo is saved).
/// </summary>
public class ARUI : SingletonMonoBehaviour<ARUI>
{
    [Header("-= Popups =-")]
    [SerializeField] private ARLowQualityPopup m_ARLowQualityPopup;
    [SerializeField] private ARSkipTutorialPopup m_ARSkipTutorialPopup;
    [SerializeField] private ARAimAtPopup m_ARAimAtPopup;

    [Header("-= Other =-")]
    [SerializeField] private GameObject m_InitialScene;
    [SerializeField] private GameObject m_ScreenshotScene;

    [SerializeField] private GameObject m_ARButton;
    [SerializeField] private GameObject m_CamButton;


    /// <summary>
    /// Set by ActivateAR and cleared by ResetupAR, BackButton and Init; while it is true, Update
    /// advances m_ARTimer.
    /// </summary>
    public bool isSpiderOut;
    /// <summary>
    /// Seconds not yet counted as an AR minute. Leaving AR does not zero it, only Init and the
    /// minute rollover do, so a partial minute carries over when AR is re-entered.
    /// </summary>
    private float m_ARTimer;

    #region Accessors
    public ARLowQualityPopup ARLowQualityPopup
    {
        get { return m_ARLowQualityPopup; }
    } // ARLowQualityPopup

    public ARSkipTutorialPopup ARSkipTutorialPopup 
    { 
        get { return m_ARSkipTutorialPopup; } 
    } // ARSkipTutorialPopup

    public ARAimAtPopup ARAimAtPopup 
    { 
        get { return m_ARAimAtPopup; } 
    } // ARAimAtPopup
    #endregion

    public void Init()
    {
        UI.Instance.StoreButton.Init();
        isSpiderOut = false;
        m_ARTimer = 0;

        m_ScreenshotScene.SetActive(false);

        // Without the AR tutorial done, the initial scene stays hidden and SetupInitialGUI is not
        // called from here.
        if (User.Instance.GetBool("ARTutorialComplete"))
        {
            m_InitialScene.SetActive(true);
            SetupInitialGUI();
        }
        else
        {
            m_InitialScene.SetActive(false);
        }
        GoalSystem.instance.ActivateFirstGoalWithObjectiveName("AR_MINS");
    }

    // Update is called once per frame
    void Update()
    {
        if (isSpiderOut)
        {
            m_ARTimer += Time.deltaTime;
            // The timer is zeroed rather than reduced by 60, so the overshoot of the crossing
            // frame is dropped: 59.98 s plus a 0.05 s frame gives one minute and loses 0.03 s.
            if (m_ARTimer >= 60)
            {
                GoalSystem.instance.ModifyObjectiveValue("AR_MINS", 1, true);
                m_ARTimer = 0;
            }
        }
    }

    #region Screenshot GUI
    public void SetupInitialGUI()
    {
        InitialMenuBar();

        m_InitialScene.SetActive(true);
        m_ARButton.GetComponent<UISprite>().color = UI.Instance.Colour_AR;
        // Added once: a repeated setup finds the handler already in the list.
        EventDelegate.Add(m_ARButton.gameObject.GetComponent<TweenScale>().onFinished, delegate
        {
            ARTestController.instance.MainButtonClicked();
        });
        // With no tween target the button does not recolour its sprite on hover or press, so the
        // AR colour set above stays.
        m_ARButton.gameObject.GetComponent<UIButton>().tweenTarget = null;

        StartCoroutine(ActivateTutorial());
    }

    IEnumerator ActivateTutorial()
    {
        yield return new WaitForEndOfFrame();
        // A user without the main tutorial skips the popup at once and is marked complete below,
        // so the AR sub-tutorial starts only on a later setup.
        if (!User.Instance.GetBool("TutorialComplete"))
        {
            UI.Instance.TutorialPopup.InstantSkip();
        }
        else if(!User.Instance.GetBool("ARTutorialComplete"))
        {
            UI.Instance.TutorialPopup.StartSubTutorial();
        }

        if (!User.Instance.GetBool("TutorialComplete"))
        {
            User.Instance.SetSettingCloud("TutorialComplete", true);
        }
    }

    void InitialMenuBar()
    {
        // The bar is cleared and refilled inside the close callback, so the rebuild happens only
        // after it has closed, and then it reopens.
        UI.Instance.MenuBar.CloseBar(delegate
        {
            UI.Instance.MenuBar.ClearAll();
            UI.Instance.MenuBar.AddButton("INFO", "icon_info", UI.Instance.Colour_Info, delegate
            {
                ARTutorial();
            }, 0.75f);
            UI.Instance.MenuBar.AddButton("BACK", "icon_back", UI.Instance.Colour_Transparent, delegate
            {
                BackButton();
            }, 0.75f);
            UI.Instance.MenuBar.OpenBar(null);
        });
    }

    void ARTutorial()
    {
        Handheld.PlayFullScreenMovie("ARTutorial.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
        UI.DebugLog("AR Video Played");
        if (RSPCore.useAnalytics)
        {
            SpidersMetrics.LogEvent("AR-VideoComplete");
        }
    }
    #endregion

    public void ActivateAR()
    {
        m_InitialScene.SetActive(false);
        ARMenuBar();
        isSpiderOut = true;

        // Span from the stored last-AR date to today's midnight. One day gives a streak step and
        // stores today. Zero days changes nothing, so repeat visits on one day count once. Two or
        // more days reset the streak and store today.
        System.DateTime time = System.DateTime.Today;
        System.TimeSpan span = time.Subtract(User.Instance.m_LastAR);

        if(span.Days == 1)
        {
            GoalSystem.instance.ModifyObjectiveValue("AR_SUCCESSIVE_DAYS", 1, true);
            User.Instance.SetDate(System.DateTime.Today, ref User.Instance.m_LastAR, "LastARString");
        }
        else if (span.Days >= 2)
        {
            GoalSystem.instance.ResetGoalProgress("AR_SUCCESSIVE_DAYS");
            User.Instance.SetDate(System.DateTime.Today, ref User.Instance.m_LastAR, "LastARString");
        }
    }

    #region In AR-GUI
    void ARMenuBar()
    {

        UI.Instance.MenuBar.CloseBar(delegate
        {
            UI.Instance.MenuBar.ClearAll();
            UI.Instance.MenuBar.AddButton("CAMERA", "icon_camshare", UI.Instance.Colour_Camera, delegate
            {
                ScreenshotScene();
            }, 0.6f);
            UI.Instance.MenuBar.AddButton("AR", "icon_ar", UI.Instance.Colour_AR, delegate
            {
                ResetupAR();
            }, 0.75f);
            UI.Instance.MenuBar.AddButton("BACK", "icon_back", UI.Instance.Colour_Transparent, delegate
            {
                BackButton();
            }, 0.75f);
            UI.Instance.MenuBar.OpenBar(null);
        });

    }

    void ResetupAR()
    {
        // While the AR tutorial is unfinished, its popup and button are removed before going back
        // to the initial menu.
        if (!User.Instance.GetBool("ARTutorialComplete"))
        {
            UI.Instance.TutorialPopup.HideTutorial();
            UI.Instance.TutorialPopup.DeleteButton();
        }
        isSpiderOut = false;
        ARTestController.instance.ARMenuButtonPressed();
        SetupInitialGUI();
    }

    #endregion

    #region Others

    void BackButton()
    {
        // BACK leaves the AR scene only once the AR tutorial is done; otherwise it shows the
        // skip-tutorial popup.
        if (User.Instance.GetBool("ARTutorialComplete"))
        {
            ChangeScene.Instance.ARToGame();
            isSpiderOut = false;
        }
        else
        {
            UI.Instance.TutorialPopup.DeleteButton();
            ARSkipTutorialPopup.StartPopup();
        }
    }

    void ScreenshotScene()
    {
        m_ScreenshotScene.SetActive(true);
        // Added once: a later visit to the screenshot scene finds the handler already in the list.
        EventDelegate.Add(m_CamButton.GetComponent<TweenScale>().onFinished, delegate
        {
            TakeScreenshot();
        });
        UI.Instance.CurrencyButton.gameObject.SetActive(false);
        UI.Instance.StoreButton.gameObject.SetActive(false);
        UI.Instance.MenuBar.gameObject.SetActive(false);
        ARTestController.instance.ARCameraButtonPressed();
    }

    public void TakeScreenshot()
    {
        // The camera button and tap locator are hidden before MainButtonClicked; ScreenshotTaken
        // shows the camera button again.
        m_ScreenshotScene.transform.FindChild("CamButton").gameObject.SetActive(false);
        UI.Instance.TapLocator.gameObject.SetActive(false);
        ARTestController.instance.MainButtonClicked();
    }

    IEnumerator ReactivateTapLocator()
    {
        yield return new WaitForSeconds(0.5f);

        UI.Instance.TapLocator.gameObject.SetActive(true);
    }

    public void ScreenshotTaken()
    {
        UI.Instance.CurrencyButton.gameObject.SetActive(true);
        UI.Instance.StoreButton.Init();
        UI.Instance.MenuBar.gameObject.SetActive(true);
        m_ScreenshotScene.transform.FindChild("CamButton").gameObject.SetActive(true);
        m_ScreenshotScene.SetActive(false);
    }
    #endregion
}
