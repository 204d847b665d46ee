/*
 * Opens the feeding popup with three food buttons built from the spider's food list. It opens only
 * when the spider is not molting, not due to molt and not already feeding; otherwise an alert
 * names the spider and the reason. While the popup is open, delivery spider interaction is off,
 * and the hide callback turns it back on.
 */
using System;
using UnityEngine;

public class FoodPopup : UISlideCard
{
    [SerializeField]
    private FoodButton m_Food1;

    [SerializeField]
    private FoodButton m_Food2;

    [SerializeField]
    private FoodButton m_Food3;

    public void StartPopup()
    {
        if (!SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting && !SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt && !SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding)
        {
            SingletonMonoBehaviour<UI>.Instance.MenuBar.CloseBar(null);
            if (DeliverySpider.instance != null)
            {
                DeliverySpider.instance.allowInteraction = false;
            }
            // Runs when the card hides, so interaction comes back however the popup is closed.
            m_HideMenuCallback = delegate {
                if (DeliverySpider.instance != null)
                {
                    DeliverySpider.instance.allowInteraction = true;
                }
            };
            // Three comma-separated entries of "name|level", such as "A|1,B|4,C|9". Fewer than
            // three entries would fail the indexing below.
            string foodUnlocks = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.FoodUnlocks;
            string[] strArray2 = foodUnlocks.Split(new char[] { ',' });
            string[] strArray3 = strArray2[0].Split(new char[] { '|' });
            string[] strArray4 = strArray2[1].Split(new char[] { '|' });
            string[] strArray5 = strArray2[2].Split(new char[] { '|' });
            // Heal amounts 25, 50 and 75 match the unlock flag slots 0, 1 and 2 used by
            // FoodButton.
            m_Food1.Init(strArray3, 25f, SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodUnlocked[0]);
            m_Food2.Init(strArray4, 50f, SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodUnlocked[1]);
            m_Food3.Init(strArray5, 75f, SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodUnlocked[2]);
            ShowMenu();
        }
        else
        {
            string message = string.Empty;
            // Molting, or being due to molt, is checked before feeding, so that message wins when
            // both apply.
            if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsMolting || SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_NeedsToMolt)
            {
                message = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.BusyPopup_Molting).Replace("{0}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname);
            }
            else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_IsFeeding)
            {
                message = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.BusyPopup_Feeding).Replace("{0}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname);
            }
            SingletonMonoBehaviour<UI>.Instance.TextAlertPopup.StartPopup(message);
        }
    }

    public void StopPopup()
    {
        // Brings the menu bar back that StartPopup closed, then hides the card.
        SingletonMonoBehaviour<UI>.Instance.MenuBar.ToggleBar();
        this.HideMenu();
    }

    /// <summary>
    /// An editor context menu entry that opens the popup through PopupTester.
    /// </summary>
    [ContextMenu("ShowTest")]
    private void ShowTest()
    {
        PopupTester.Instance.PopupTest(new Action(this.ShowTestHold));
    }

    public void ShowTestHold()
    {
        this.StartPopup();
    }
}
