/*
 * Opens the stats overview card: logs an analytics event when analytics are enabled, blocks
 * DeliverySpider interaction while the card is open, fills the Stats page and then shows the card.
 */
using UnityEngine;

public class StatsOverview : UISlideCard
{
    [SerializeField] private Stats m_Stats;
    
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
		// Interaction is turned back on when the hide callback runs, and the instance is checked
		// again because it may no longer exist by then.
		m_HideMenuCallback = delegate () 
		{
			if (DeliverySpider.instance != null)
			{
				DeliverySpider.instance.allowInteraction = true;
			}
		};
        m_Stats.Init();
        ShowMenu();
    }
    
    public void StopPopup()
    {
        HideMenu();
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
