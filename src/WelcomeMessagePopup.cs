using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Greeting card shown over the menu on the first load of a session. Before the tutorial is done it
/// always shows the plain welcome; after it, one message is picked at random from those that apply
/// (a general welcome back, Facebook, a running sale, Halloween, special spiders or store items the
/// player does not own). Continuing hands on to the daily prize or the roster, as the loading
/// screen does on later loads.
/// </summary>
public class WelcomeMessagePopup : UISlideCard
{
	/// <summary>
	/// The Halloween message runs from 20 October to 2 November.
	/// </summary>
	private const int HALLOWEEN_MONTH = 10;
	private const int HALLOWEEN_FIRST_DAY = 20;
	private const int HALLOWEEN_LAST_DAY_NOVEMBER = 2;

	private static readonly string[] SPIDER_MESSAGES = { "Pirate", "Robot", "Zombie" };
	private static readonly LocalisationEnum[] SPIDER_MESSAGE_TEXTS = {
		LocalisationEnum.Welcome_Pirate, LocalisationEnum.Welcome_Robot, LocalisationEnum.Welcome_Zombie
	};

	[SerializeField] private UILabel m_Title = null;
	[SerializeField] private UILabel m_Content = null;
	[SerializeField] private UILabel m_ContinueText = null;

	private bool m_AwaitingChoice;

	private struct Message
	{
		public LocalisationEnum m_Title;
		public LocalisationEnum m_Content;

		public Message(LocalisationEnum lTitle, LocalisationEnum lContent)
		{
			m_Title = lTitle;
			m_Content = lContent;
		}
	}

	public void StartPopup()
	{
		List<Message> lMessages = GetMessages();
		Message lMessage = lMessages[Random.Range(0, lMessages.Count)];

		LocalisationManager lLocalisation = SingletonMonoBehaviour<LocalisationManager>.Instance;
		m_Title.text = lLocalisation.GetLocalisation(lMessage.m_Title);
		m_Content.text = lLocalisation.GetLocalisation(lMessage.m_Content);
		m_ContinueText.text = lLocalisation.GetLocalisation(LocalisationEnum.Continue);

		m_AwaitingChoice = true;
		ShowMenu();
	}

	/// <summary>
	/// A daily prize that is due takes priority over opening the roster; its popup opens the
	/// roster when it closes.
	/// </summary>
	public void ButtonEvent_Continue()
	{
		// Only the first press counts while the card slides away.
		if (!m_AwaitingChoice)
		{
			return;
		}
		m_AwaitingChoice = false;

		HideMenu();

		PlayerDataController lPlayerData = SingletonMonoBehaviour<PlayerDataController>.Instance;
		if (lPlayerData.m_NeedDailyReward && SingletonMonoBehaviour<MenuUI>.Instance.RosterMenu.gameObject.activeSelf)
		{
			lPlayerData.DailyChecks();
			lPlayerData.m_NeedDailyReward = false;
		}
		else
		{
			SingletonMonoBehaviour<ChangeScene>.Instance.StartScrolls();
		}
	}

	private List<Message> GetMessages()
	{
		List<Message> lMessages = new List<Message>();
		User lUser = SingletonMonoBehaviour<User>.Instance;

		if (!lUser.GetBool("TutorialComplete"))
		{
			lMessages.Add(new Message(LocalisationEnum.WelcomeTitle_Welcome, LocalisationEnum.Welcome_GenericPreTutorial));
			return lMessages;
		}

		lMessages.Add(new Message(LocalisationEnum.WelcomeBack, LocalisationEnum.Welcome_GenericPostTutorial));

		if (!FFFacebook.IsLoggedIn())
		{
			lMessages.Add(new Message(LocalisationEnum.WelcomeTitle_Facebook, LocalisationEnum.Welcome_Facebook));
		}

		if (SingletonMonoBehaviour<SalesController>.Instance != null && SingletonMonoBehaviour<SalesController>.Instance.LongestStoreSale() != null)
		{
			lMessages.Add(new Message(LocalisationEnum.WelcomeTitle_Sales, LocalisationEnum.Welcome_Sales));
		}

		System.DateTime lToday = System.DateTime.Today;
		if ((lToday.Month == HALLOWEEN_MONTH && lToday.Day >= HALLOWEEN_FIRST_DAY) || (lToday.Month == HALLOWEEN_MONTH + 1 && lToday.Day <= HALLOWEEN_LAST_DAY_NOVEMBER))
		{
			lMessages.Add(new Message(LocalisationEnum.WelcomeTitle_Halloween, LocalisationEnum.Welcome_Halloween));
		}

		for (int i = 0; i < SPIDER_MESSAGES.Length; i++)
		{
			if (!IsSpiderBought(SPIDER_MESSAGES[i]))
			{
				lMessages.Add(new Message(LocalisationEnum.WelcomeTitle_BuySpiders, SPIDER_MESSAGE_TEXTS[i]));
			}
		}

		if (!lUser.GetBool("CoinDoubler"))
		{
			lMessages.Add(new Message(LocalisationEnum.WelcomeTitle_CoinDoubler, LocalisationEnum.StoreAd_ItemGoldDoubler));
		}

		if (!lUser.GetBool("SpiderWrangler"))
		{
			lMessages.Add(new Message(LocalisationEnum.WelcomeTitle_ProHandlerPack, LocalisationEnum.StoreAd_ItemProPack));
		}

		return lMessages;
	}

	/// <summary>
	/// A species missing from the roster counts as bought, so it is never advertised.
	/// </summary>
	private bool IsSpiderBought(string lSpecies)
	{
		SpiderDataController lSpiders = SingletonMonoBehaviour<SpiderDataController>.Instance;
		if (lSpiders == null || lSpiders.m_SpiderInfoList == null || lSpiders.m_SpiderDataList == null)
		{
			return true;
		}

		for (int i = 0; i < lSpiders.m_SpiderInfoList.Count && i < lSpiders.m_SpiderDataList.Count; i++)
		{
			if (lSpiders.m_SpiderInfoList[i].species == lSpecies)
			{
				return lSpiders.m_SpiderDataList[i].m_IsBought;
			}
		}
		return true;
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
