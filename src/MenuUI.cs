using UnityEngine;

public class MenuUI : SingletonMonoBehaviour<MenuUI>
{
    [Header("-= Pages =-")]
    [SerializeField] private Roster m_RosterMenu = null;
    [SerializeField] private StoreUI m_StoreMenu = null;
    public Roster RosterMenu { get { return m_RosterMenu; } }
    public StoreUI StoreMenu { get { return m_StoreMenu; } }

    [Header("-= Popups =-")]
    [SerializeField] private SettingsPopup m_SettingsPopup = null;
    [SerializeField] private ChildLockPopup m_ChildLockPopup = null;
    [SerializeField] private WelcomeMessagePopup m_WelcomeMessage = null;
    public SettingsPopup SettingsPopup { get { return m_SettingsPopup; } }
    public ChildLockPopup ChildLockPopup { get { return m_ChildLockPopup; } }
    public WelcomeMessagePopup WelcomeMessage { get { return m_WelcomeMessage; } }

    [Header("-= Other =-")]
    [SerializeField]
    private GameObject m_FbInviteButton;
    public GameObject FbInviteButton { get { return m_FbInviteButton; } }
    [SerializeField] private AdButton m_AdButton = null;
    public AdButton AdButton { get { return m_AdButton; } }
    
    [HideInInspector]
    public bool m_CloudSynching = false;

    public void Init()
    {
        SetInviteButton();

        m_AdButton.Init();

        // store button exists in menu only- but we just have a single instance here to deal with.
        UI.Instance.StoreButton.Init();
        gameObject.SetActive(true);
    }

    public void SetInviteButton()
    {
        if (FFFacebook.IsLoggedIn())
        {
            m_FbInviteButton.SetActive(true);
        }
        else
        {
            m_FbInviteButton.SetActive(false);
        }
    }

    private void Update()
    {
#if UNITY_EDITOR || UNITY_STANDALONE
#else
        // Only try to sync data if we do not have a conflict resolution popup open
        if (!ChangeScene.Instance.m_InitialLoad && !UI.Instance.LoadingScreen.gameObject.activeSelf
               && !UI.Instance.DailyPopup.gameObject.activeSelf && !UI.Instance.QuestsPopup.gameObject.activeSelf && !UI.Instance.GoalPopup.gameObject.activeSelf && !UI.Instance.StoreAdPopup.gameObject.activeSelf
               && !UI.Instance.LevelUpPopup.gameObject.activeSelf && !UI.Instance.ConvertPopup.gameObject.activeSelf && !UI.Instance.BoughtPopup.gameObject.activeSelf && !UI.Instance.TextAlertPopup.gameObject.activeSelf
               && !UI.Instance.CloudConflictpopup.gameObject.activeSelf && !UI.Instance.CloudSyncPopup.gameObject.activeSelf && !UI.Instance.ClientUpdatePopup.gameObject.activeSelf && !SingletonMonoBehaviour<MenuUI>.Instance.SettingsPopup.gameObject.activeSelf
               && !SingletonMonoBehaviour<MenuUI>.Instance.WelcomeMessage.gameObject.activeSelf && !m_CloudSynching)
        {
            SingletonMonoBehaviour<User>.Instance.HandleCloudAction();
        }
        // Possible we have a cloud sync queued from initialisation - check for this
        else if (ChangeScene.Instance.m_InitialLoad && !UI.Instance.OldCloudConflictpopup.gameObject.activeSelf && !UI.Instance.CloudConflictpopup.gameObject.activeSelf
                   && !UI.Instance.CloudSyncPopup.gameObject.activeSelf && !UI.Instance.ClientUpdatePopup.gameObject.activeSelf)
        {
            // Have we been told to apply the downloaded data locally?
            if (User.Instance.CloudActionRequired == SyteNix.eCloudActionRequired.UpdateLocalUserData)
            {
                SingletonMonoBehaviour<User>.Instance.ProcessDownloadedData();
            }

            // Have we been told all data must be pushed up to cloud?
            if (User.Instance.CloudActionRequired == SyteNix.eCloudActionRequired.PushLocalUserData)
            {
                // Show the cloud conflict popup if it has been initialised correctly
                if (UI.Instance.CloudConflictpopup.IsInitialisedCorrectly())
                {
                    SingletonMonoBehaviour<UI>.Instance.CloudConflictpopup.ShowMenu();
                }
            }
        }
#endif
    }
}
