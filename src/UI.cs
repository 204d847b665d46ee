/*
 * Holds inspector-assigned references to the global popups, shared widgets and category colours,
 * reached through UI.Instance and exposed as read-only properties. HideMenus and
 * OtherFullscreenPopupActive inspect those popups together with the popups of whichever of GameUI,
 * ARUI or MenuUI is active. The static Debug helpers prefix log messages with [UI]. AndroidHelpers
 * is a separate all-static class that queries the Android activity through Unity's JNI wrappers to
 * work out a device's natural orientation and screen diagonal.
 */
using UnityEngine;

public class UI : UIBase<UI>
{
    [SerializeField]
    private Camera m_UICamera;

    public Camera UICamera
    {
        get { return m_UICamera; }
    }

    #region Popups
    /* Global popups */
    [SerializeField]
    [Header("-= Global Popups =-")]
    private QuestPopup m_QuestsPopup;
    [SerializeField]
    private GoalCompletePopup m_GoalPopup;
    [SerializeField]
    private LevelUpPopup m_LevelUpPopup;
    [SerializeField]
    private StoreAdPopup m_StoreAdPopup;
    [SerializeField]
    private ConvertPopup m_ConvertPopup;
    [SerializeField]
    private TutorialPopup m_TutorialPopup;
    [SerializeField]
    private ImageSavedPopup m_ImageSavedPopup;
    [SerializeField]
    private BoughtPopup m_BoughtPopup;
    [SerializeField]
    private TextAlertPopup m_TextAlertPopup;
    [SerializeField]
    private DailyPopup m_DailyPopup;
    [SerializeField]
    private OldCloudConflictPopup m_OldCloudConflictPopup;
    [SerializeField]
    private CloudConflictPopup m_CloudConflictPopup;
    [SerializeField]
    private CloudSyncPopup m_CloudSyncPopup;
    [SerializeField]
    private ClientUpdatePopup m_ClientUpdatePopup;
    [SerializeField]
    private NotificationAcceptPopup m_NotificationAcceptPopup;
    [SerializeField]
    private PleaseWaitPopup m_PleaseWaitPopup;

    /// <summary>
    /// The getters hand out the serialized references unchanged. HideMenus reads gameObject through
    /// the first six of them, so those six must be assigned in the inspector.
    /// </summary>
    public QuestPopup QuestsPopup { get { return m_QuestsPopup; } }
    public GoalCompletePopup GoalPopup { get { return m_GoalPopup; } }
    public LevelUpPopup LevelUpPopup { get { return m_LevelUpPopup; } }
    public StoreAdPopup StoreAdPopup { get { return m_StoreAdPopup; } }
    public ConvertPopup ConvertPopup { get { return m_ConvertPopup; } }
    public TutorialPopup TutorialPopup { get { return m_TutorialPopup; } }
    public ImageSavedPopup ImageSavedPopup { get { return m_ImageSavedPopup; } }
    public BoughtPopup BoughtPopup { get { return m_BoughtPopup; } }
    public TextAlertPopup TextAlertPopup { get { return m_TextAlertPopup; } }
    public DailyPopup DailyPopup { get { return m_DailyPopup; } }
    public OldCloudConflictPopup OldCloudConflictpopup { get { return m_OldCloudConflictPopup; } }
    public CloudConflictPopup CloudConflictpopup { get { return m_CloudConflictPopup; } }
    public CloudSyncPopup CloudSyncPopup { get { return m_CloudSyncPopup; } }
    public ClientUpdatePopup ClientUpdatePopup { get { return m_ClientUpdatePopup; } }
    public NotificationAcceptPopup NotificationAcceptPopup { get { return m_NotificationAcceptPopup; } }
    public PleaseWaitPopup PleaseWaitPopup { get { return m_PleaseWaitPopup; } }

    /* Other */
    [SerializeField]
    [Header("-= Other =-")]
    private GameObject m_SplashScreen;
    [SerializeField]
    private TapLocator m_TapLocator;
    [SerializeField]
    private LoadingScreen m_LoadingScreen;
    [SerializeField]
    private MenuBar m_MenuBar;
    [SerializeField]
    private CurrencyButton m_CurrencyButton;
    [SerializeField]
    private QuestButton m_QuestButton;
    [SerializeField]
    private StoreButton m_StoreButton;
    [SerializeField]
    private ParticleSystem m_CurrencyRain;




    public GameObject SplashScreen { get { return m_SplashScreen; } }
    public TapLocator TapLocator { get { return m_TapLocator; } }
    public LoadingScreen LoadingScreen { get { return m_LoadingScreen; } }
    public MenuBar MenuBar { get { return m_MenuBar; } }
    public CurrencyButton CurrencyButton { get { return m_CurrencyButton; } }
    public QuestButton QuestButton { get { return m_QuestButton; } }
    public StoreButton StoreButton { get { return m_StoreButton; } }
    public ParticleSystem CurrencyRain { get { return m_CurrencyRain; } }
    #endregion

    #region Root
    private UIRoot m_Root;

    /// <summary>
    /// The root is found with FindObjectOfType on first access and then cached. The lookup repeats
    /// on later reads while no UIRoot exists, or after the cached one is destroyed, because Unity's
    /// == null treats destroyed objects as null.
    /// </summary>
    public UIRoot Root
    {
        get
        {
            if (m_Root == null)
            {
                m_Root = FindObjectOfType<UIRoot>();
            }
            return m_Root;
        }

    }
    #endregion

    // category colours
    [SerializeField]
    [Header("-= Colours =-")]
    private Color m_Colour_AR;
    [SerializeField]
    private Color m_Colour_Food;
    [SerializeField]
    private Color m_Colour_Social;
    [SerializeField]
    private Color m_Colour_Stats;
    [SerializeField]
    private Color m_Colour_Info;
    [SerializeField]
    private Color m_Colour_Quest;
    [SerializeField]
    private Color m_Colour_Everyplay;
    [SerializeField]
    private Color m_Colour_GPGS;
    [SerializeField]
    private Color m_Colour_Camera;
    

    public Color Colour_AR { get { return m_Colour_AR; } }
    public Color Colour_Food { get { return m_Colour_Food; } }
    public Color Colour_Social { get { return m_Colour_Social; } }
    public Color Colour_Stats { get { return m_Colour_Stats; } }
    public Color Colour_Info { get { return m_Colour_Info; } }
    public Color Colour_Quest { get { return m_Colour_Quest; } }
    public Color Colour_Everyplay { get { return m_Colour_Everyplay; } }
    public Color Colour_GPGS { get { return m_Colour_GPGS; } }
    public Color Colour_Camera { get { return m_Colour_Camera; } }
    public Color Colour_Transparent { get { return m_Colour_Transparent; } }

    /// <summary>
    /// Public fields, so Unity serializes them and they are set in the inspector.
    /// </summary>
    public AudioPoolClip m_RadialMenuAudio_MoveLight;
    public AudioPoolClip m_RadialMenuAudio_MoveHeavy;

    /// <summary>
    /// This field is private and has no SerializeField, so it is not serialized. Colour_Transparent
    /// therefore stays fully transparent black whatever the inspector holds.
    /// </summary>
    private Color m_Colour_Transparent = new Color(0, 0, 0, 0);


    /// <summary>
    /// First closes any active global popup, then the popups of one scene UI only. GameUI is
    /// checked first, then ARUI, then MenuUI, so when two are active only the first in that order
    /// is handled. HideMenu is called only on popups whose GameObject is active.
    /// </summary>
    public void HideMenus()
    {
        if (HideMenuCheck(QuestsPopup.gameObject)) { QuestsPopup.HideMenu(); }
        if (HideMenuCheck(GoalPopup.gameObject)) { GoalPopup.HideMenu(); }
        if (HideMenuCheck(LevelUpPopup.gameObject)) { LevelUpPopup.HideMenu(); }
        if (HideMenuCheck(StoreAdPopup.gameObject)) { StoreAdPopup.HideMenu(); }
        if (HideMenuCheck(ConvertPopup.gameObject)) { ConvertPopup.HideMenu(); }
        if (HideMenuCheck(TextAlertPopup.gameObject)) { TextAlertPopup.HideMenu(); }


        // The Instance null checks let this run in scenes where that UI does not exist.
        if(GameUI.Instance != null && GameUI.Instance.gameObject.activeSelf)
        {
            if (HideMenuCheck(GameUI.Instance.InfoPopup.gameObject)) { GameUI.Instance.InfoPopup.HideMenu(); }
            if (HideMenuCheck(GameUI.Instance.StatsOverviewPopup.gameObject)) { GameUI.Instance.StatsOverviewPopup.HideMenu(); }
            if (HideMenuCheck(GameUI.Instance.GrowthLevelPopup.gameObject)) { GameUI.Instance.GrowthLevelPopup.HideMenu(); }
            if (HideMenuCheck(GameUI.Instance.FoodPopup.gameObject)) { GameUI.Instance.FoodPopup.HideMenu(); }
        }
        else if(ARUI.Instance != null && ARUI.Instance.gameObject.activeSelf)
        {
            if (HideMenuCheck(ARUI.Instance.ARLowQualityPopup.gameObject)) { ARUI.Instance.ARLowQualityPopup.HideMenu(); }
        }
        else if(MenuUI.Instance != null && MenuUI.Instance.gameObject.activeSelf)
        {
            if (HideMenuCheck(MenuUI.Instance.SettingsPopup.gameObject)) { MenuUI.Instance.SettingsPopup.HideMenu(); }
            if (HideMenuCheck(MenuUI.Instance.ChildLockPopup.gameObject)) { MenuUI.Instance.ChildLockPopup.HideMenu(); }
        }
    }

    /// <summary>
    /// Returns true when the quests popup is open, or, while GameUI is active, its info or food
    /// popup. An open growth level popup is hidden here and does not change the result.
    /// </summary>
    public bool OtherFullscreenPopupActive()
    {
        if (HideMenuCheck(QuestsPopup.gameObject)) { return true; }

        if (GameUI.Instance != null && GameUI.Instance.gameObject.activeSelf)
        {
            if (HideMenuCheck(GameUI.Instance.InfoPopup.gameObject)) { return true; }
            if (HideMenuCheck(GameUI.Instance.GrowthLevelPopup.gameObject)) { GameUI.Instance.GrowthLevelPopup.HideMenu(); }
            if (HideMenuCheck(GameUI.Instance.FoodPopup.gameObject)) { return true; }
        }

        return false;
    }

    /// <summary>
    /// Only activeSelf is checked, so a popup whose own flag is on but whose parent is inactive
    /// still counts as open.
    /// </summary>
    private bool HideMenuCheck(GameObject lPopup)
    {
        if (!lPopup.activeSelf) return false;

        return true;
    }


    // err if i make calls withing a static UI class i cant use the singleton monobehavior log
    //therefore we will use this little funtion for now to do it. ;(
    public static void DebugLog(string lMessage)
    {
        // Being static, these helpers need no UI instance. Each one routes its prefixed message to
        // the matching Debug method.
        Debug.Log(string.Format("[UI]{0}", lMessage));
    }
    public static void DebugLogWarning(string lMessage)
    {
        Debug.LogWarning(string.Format("[UI]{0}", lMessage));
    }
    public static void DebugLogError(string lMessage)
    {
        Debug.LogError(string.Format("[UI]{0}", lMessage));
    }

}

/// <summary>
/// Helpers that call into Java through AndroidJavaClass and AndroidJavaObject, which only work when
/// running on an Android device.
/// </summary>
public class AndroidHelpers
{
    // Android device default orientation types
    private const int ORIENTATION_UNDEFINED = 0;
    private const int ORIENTATION_PORTRAIT = 1;
    private const int ORIENTATION_LANDSCAPE = 2;
    // Android rotation constants
    private const int ROTATION_0 = 0;
    /// <summary>
    /// These follow Android's Surface rotation values, which count quarter turns: 90 degrees is 1
    /// and 180 degrees is 2.
    /// </summary>
    private const int ROTATION_180 = 2;
    private const int ROTATION_270 = 3;
    private const int ROTATION_90 = 1;
    // "Policy" constants for determing if a device is a phone or a tablet (When the device
    // orientation (portrait/landscape) is not enough to determine it
    public const float LARGE_SCREEN_MIN = 4.5f;
    public const float XLARGE_SCREEN_MIN = 8f;

    // A Configuration object that switches between phones and tablets
    static AndroidJavaObject _mConfig;
    /// <summary>
    /// Both are filled on the first call and kept in statics, so later calls reuse these Java
    /// objects and only read the rotation and the orientation field again.
    /// </summary>
    static AndroidJavaObject _mWindowManager;
    public enum DefaultDeviceOrientation { Portrait, Landscape }

    public static DefaultDeviceOrientation GetDeviceDefaultOrientation()
    {
        // Initialise the context if it isn't yet
        if (_mWindowManager == null || _mConfig == null)
        {
            // The using block disposes only the activity wrapper; the window manager and
            // configuration obtained through it are kept in the statics.
            using (var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Get the window manager object
                _mWindowManager = activity.Call<AndroidJavaObject>("getSystemService", "window");
                // Get the configuration object
                _mConfig = activity.Call<AndroidJavaObject>("getResources").Call<AndroidJavaObject>("getConfiguration");
            }
        }

        // Get the the display rotation of the device
        int r = _mWindowManager.Call<AndroidJavaObject>("getDefaultDisplay").Call<int>("getRotation");

        // Find if the device is in landscape mode
        int o = _mConfig.Get<int>("orientation");

        // If the device is rotated 90 or 270 degrees and the configuration is landscape,
        // or when rotated to 0 or 180 and the configuration is portrait,
        // *then* the device's default orientation is landscape.
        // All other combinations imply that the device is normally a portrait device.
        if (((r == ROTATION_0 || r == ROTATION_180) && o == ORIENTATION_LANDSCAPE)
            || ((r == ROTATION_90 || r == ROTATION_270) && o == ORIENTATION_PORTRAIT))
        {
            // For example, rotation 1 (90 degrees) with orientation 1 (portrait) lands here, while
            // rotation 1 with orientation 2 falls through to Portrait. ORIENTATION_UNDEFINED (0)
            // never matches, so it yields Portrait.
            return DefaultDeviceOrientation.Landscape;
        }
        return DefaultDeviceOrientation.Portrait;
    }

    public static bool IsAndroidPhone()
    {
        // Phone versus tablet is decided purely by natural orientation, and each call queries Java
        // again through GetDeviceDefaultOrientation.
        return GetDeviceDefaultOrientation() == DefaultDeviceOrientation.Portrait;
    }

    public static bool IsAndroidTablet()
    {
        return GetDeviceDefaultOrientation() == DefaultDeviceOrientation.Landscape;
    }

    public static float GetScreenInches()
    {
        // Each axis's pixels divided by its dots per inch gives inches, and the diagonal follows
        // Pythagoras. For example, 1200 px at 400 dpi is 3 inches and 1600 px at 400 dpi is 4, so
        // the result is 5.
        float width = DisplayMetricsAndroid.WidthPixels / DisplayMetricsAndroid.XDPI;
        float height = DisplayMetricsAndroid.HeightPixels / DisplayMetricsAndroid.YDPI;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));
        return diagonalInches;
    }
}
