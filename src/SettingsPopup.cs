/*
 * Slide-in card that fills the settings page, shows it, then runs the page's EndOfInitialSetup so
 * later slider changes count as player actions.
 */
using UnityEngine;

public class SettingsPopup : UISlideCard
{
    [SerializeField]
    private SettingsPage m_Settings;


    public void StartPopup()
    {
        m_Settings.Init();
        ShowMenu();

        // Started after Init so the setup flag stays set while stored values are applied.
        StartCoroutine(m_Settings.EndOfInitialSetup());
    }

    public void StopPopup()
    {
        HideMenu();
    }

    [ContextMenu("ShowTest")]
    void ShowTest()
    {
        PopupTester.Instance.PopupTest(ShowTestHold);
    }

    public void ShowTestHold()
    {
        StartPopup();
    }
}
