/*
 * Card prompting for an app update. ShowMenu fills its labels before the base show. HideMenu
 * records the dismissal time as a UTC epoch value and raises OnScreenDismissed. HasShownRecently
 * compares that time with m_MinutesFrequencyToShow to throttle repeats.
 */
using UnityEngine;
using EvneDor;

public class ClientUpdatePopup : UISlideCard
{
    [SerializeField]
    private UILabel m_Header;

    [SerializeField]
    private UILabel m_Description;

    [SerializeField]
    private UILabel m_UpdateText;

    [SerializeField]
    protected float m_MinutesFrequencyToShow;

    private long m_LastTimeShownUTC; 

    public event System.Action OnScreenDismissed;

    public override void ShowMenu()
    {
        this.m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.ClientUpdate_Header);
        this.m_Description.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.ClientUpdate_Description);
        this.m_UpdateText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Update);

        base.ShowMenu();
    }

    //update button callback
    public void ButtonEvent_UpdateCallback()
    {
        // Hiding after opening the store page still stamps the dismissal time and fires
        // OnScreenDismissed.
        UnityEngine.Application.OpenURL("market://details?id=com.example.app");
        HideMenu();
    }

    public bool HasShownRecently()
    {
        // Uses the absolute minutes between now and the last dismissal. With a 60-minute
        // frequency, a dismissal 45 minutes ago gives 45 < 60 and so true, while one 90 minutes
        // ago gives false.
        return Mathf.Abs((float)(FuzzNetTime.UtcNow - FuzzNetTime.ConvertToDateTime(this.m_LastTimeShownUTC, true)).TotalMinutes) < m_MinutesFrequencyToShow;
    }

    public override void HideMenu()
    {
        base.HideMenu();

        this.m_LastTimeShownUTC = FuzzNetTime.ConvertToEpoch(FuzzNetTime.UtcNow, true);

        if (this.OnScreenDismissed != null)
        {
            this.OnScreenDismissed();
        }
    }
}
