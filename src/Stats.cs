/*
 * Builds the stats page by filling the tab icons, the text panel and the nickname label from
 * current spider data, and offers a paid rename.
 */
using UnityEngine;

public class Stats : MonoBehaviour
{
	[SerializeField] private UILabel m_SpiderName;
	[SerializeField] private StatsTabIcons m_StatsTabIcons;
	[SerializeField] private SpiderStatsInfo m_SpiderStatsInfo;
	
	
	public void Init()
	{
		m_StatsTabIcons.Init();
		m_SpiderStatsInfo.Init();
		InitSpiderName();
	}
	
	public void ChangeSpiderName()
	{
		// The paid rename starts and the overview popup closes only if the 20-coin check passes;
		// otherwise this method does nothing.
		if(SingletonMonoBehaviour<PlayerDataController>.Instance.CoinCheck(20))
		{
			SingletonMonoBehaviour<SpiderDataController>.Instance.RenameCurrentSpiderPaid();
			SingletonMonoBehaviour<GameUI>.Instance.StatsOverviewPopup.StopPopup();
		}
	}

	
	private void InitSpiderName()
	{
		m_SpiderName.text = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname;
	}
}
