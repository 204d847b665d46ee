/*
 * Opens the daily reward card and reschedules the daily-streak reminder. It also sets callbacks
 * that spawn the prize crate game when the card is shown and restore the menu bar and buttons when
 * it is hidden. StartPopup resets m_PlayerHasChosen to false, so StopPopup closes the card only
 * after that flag is set true elsewhere.
 */
using UnityEngine;

public class DailyPopup : UISlideCard
{
    const string m_NOTIFICATION_ID_iOS = "DailyStreakNotification";
    const int m_NOTIFICATION_ID_ANDROID = 100;

    [SerializeField]
    DailyReward m_DailyReward = null;
    public DailyReward DailyReward { get { return m_DailyReward; } }

    public bool m_PlayerHasChosen = false;

    public void StartPopup( bool lIncreaseMultiplier )
    {
        m_PlayerHasChosen = false;
        m_DailyReward.Init(lIncreaseMultiplier);

        NotificationHelper.CancelNotification(m_NOTIFICATION_ID_iOS, m_NOTIFICATION_ID_ANDROID);
        // The reminder is cancelled, then republished under the same ids. It is due 44 hours after
        // today's midnight, which is 20:00 two days from now.
        NotificationHelper.Publish(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Daily_Reward), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Notification_DailyStreak0), m_NOTIFICATION_ID_iOS, System.DateTime.Today.AddHours(44),m_NOTIFICATION_ID_ANDROID);

        // Any crate game still alive is killed before the show callback can create a new one.
        if (DailyPrizeCrateGame.instance != null)
        {
            DailyPrizeCrateGame.instance.Kill();
        }

        m_ShowMenuCallback = delegate
        {
            DailyPrizeCrateGame g = Instantiate(Resources.Load("DailyPrizeGame", typeof(DailyPrizeCrateGame))) as DailyPrizeCrateGame;
        };

#region HIDE
        m_HideMenuCallback = delegate
        {
            //Return the menus back to the old state
            UI.Instance.MenuBar.gameObject.SetActive(true);
            UI.Instance.QuestButton.ActivateButton();
            UI.Instance.CurrencyButton.gameObject.SetActive(true);
            UI.Instance.StoreButton.Init();
            UI.Instance.CurrencyButton.Init();
            MenuUI.Instance.Init();
            ChangeScene.Instance.StartScrolls();
        };
#endregion HIDE

        ShowMenu();
    }

    public void StopPopup()
    {
        if (m_PlayerHasChosen)
        {
            if (DailyPrizeCrateGame.instance != null)
            {
                DailyPrizeCrateGame.instance.Kill();
            }
            HideMenu();
        }
    }

    [ContextMenu("ShowTest")]
    void ShowTest()
    {
        PopupTester.Instance.PopupTest( ShowTestHold );
    }

    public void ShowTestHold()
    {
        StartPopup( true );
    }
}
