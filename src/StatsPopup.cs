/*
 * Opens the tabbed stats card. StartPopup blocks DeliverySpider interaction, initialises every tab
 * page and the summary Stats page, and shows only the summary page. It then decides from current
 * spider data whether each tab's "Alert" child is visible, and only after that slides the card in.
 * The alert dots are worked out again on every open, and HideMoodAlert and HideWellBeingAlert
 * switch one off only until the next open.
 */
using UnityEngine;

public class StatsPopup : UISlideCard
{
    [SerializeField] [Header("-= Tabs =-")] private Transform m_GrowthTab;
    [SerializeField] private Transform m_MoodTab;
    [SerializeField] private Transform m_WellBeingTab;
    [SerializeField] private Transform m_ConditionsTab;
    [SerializeField] private Transform m_ScreenCnoditionsTab;

    [SerializeField] [Header("-= Pages =-")] private GameObject m_Stats;
    [SerializeField] private GameObject m_GrowthLevel;
    [SerializeField] private GameObject m_Mood;
    [SerializeField] private GameObject m_WellBeing;
    [SerializeField] private GameObject m_Conditions;
    [SerializeField] private GameObject m_ScreenConditions;
    
    public void StartPopup()
    {
		if (RSPCore.useAnalytics)
		{
			SpidersMetrics.LogEvent("Stats Opened", false);
		}
		
		if (DeliverySpider.instance != null)
		{
			DeliverySpider.instance.allowInteraction = false;
		}
		m_HideMenuCallback = delegate () 
		{
			if (DeliverySpider.instance != null)
			{
				DeliverySpider.instance.allowInteraction = true;
			}
		};  
        // Every page is initialised before the show and hide calls, so each page holds current
        // data even while it is hidden.
        m_GrowthLevel.GetComponent<GrowthLevel>().Init();
        m_Mood.GetComponent<Mood>().Init();
        m_WellBeing.GetComponent<WellBeing>().Init();
        m_Conditions.GetComponent<ConditionsTab>().Init();
        m_ScreenConditions.GetComponent<ScreenConditionTab>().Init();
        m_Stats.GetComponent<Stats>().Init();
        
        // The summary page is always the visible page on open, whichever tab was showing the last
        // time.
        m_Stats.GetComponent<GenericPage>().ShowPage();
        
        m_GrowthLevel.GetComponent<GenericPage>().HidePage();
        m_Mood.GetComponent<GenericPage>().HidePage();
        m_WellBeing.GetComponent<GenericPage>().HidePage();
        m_Conditions.GetComponent<GenericPage>().HidePage();
        m_ScreenConditions.GetComponent<GenericPage>().HidePage();
        
        //GROWTH ALERT
		if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp == 100 && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage < 3)
		{
            // This alert shows only when experience is exactly 100 and the spider is below stage
            // 3, so a stage 3 spider never gets the growth dot.
            m_GrowthTab.FindChild("Alert").gameObject.SetActive(true);
		}
		else
		{
			m_GrowthTab.FindChild("Alert").gameObject.SetActive(false);
		}
		
		//MOOD ALERT
		if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood < 50)
		{
            // The mood and health alerts use a single cutoff of 50, strictly below, rather than
            // the 33 and 66 bands used by the text labels.
            m_MoodTab.FindChild("Alert").gameObject.SetActive(true);
		}
		else
		{
			m_MoodTab.FindChild("Alert").gameObject.SetActive(false);
		}
		
		//WELLBEING ALERT
		if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health < 50)
		{
            m_WellBeingTab.FindChild("Alert").gameObject.SetActive(true);
		}
		else
		{
			m_WellBeingTab.FindChild("Alert").gameObject.SetActive(false);
		}
		
        //CONDITIONS ALERT
		if((Mathf.Floor(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Temp) < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperatureRange[0] || Mathf.Floor(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Temp) > SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperatureRange[1] || Mathf.Floor(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Humidity) < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.humidityRange[0] || Mathf.Floor(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Humidity) > SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.humidityRange[1])
            && SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
        {
			// Temperature and humidity are floored before the range test, so with a range of 22 to
			// 28 a temperature of 28.7 floors to 28 and raises no alert, while 29.0 does. No
			// conditions alert shows until the "TutorialComplete" user flag is set.
			m_ConditionsTab.FindChild("Alert").gameObject.SetActive(true);
		}
		else
		{
			m_ConditionsTab.FindChild("Alert").gameObject.SetActive(false);
		}
		
		//SCREEN CONDITIONS ALERT
		if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition > 50)
		{
            // The screen condition alert shows above 50, because in the text bands higher values
            // mean a dirtier screen.
            m_ScreenCnoditionsTab.FindChild("Alert").gameObject.SetActive(true);
		}
		else
		{
			m_ScreenCnoditionsTab.FindChild("Alert").gameObject.SetActive(false);
		}
        ShowMenu();
    }
    
    public void StopPopup()
    {
        HideMenu();
    }
    
    /// <summary>
    /// Switches the dot off without checking the data again; StartPopup works it out afresh on the
    /// next open.
    /// </summary>
    public void HideMoodAlert()
    {
		m_MoodTab.FindChild("Alert").gameObject.SetActive(false);	        
    }
    public void HideWellBeingAlert()
    {
		m_WellBeingTab.FindChild("Alert").gameObject.SetActive(false);
    }

    [ContextMenu("ShowTest")]
    private void ShowTest()
    {
        PopupTester.Instance.PopupTest(ShowTestHold);
    }
    
    public void ShowTestHold()
    {
        StartPopup();
    }
}
