using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Advert card shown over the roster every few menu loads. It picks at random one offer the player
/// can still take: a gem bundle, the gold doubler or pro pack once the store is open to them, or a
/// special spider not yet bought. Taking a store offer opens the store; a spider offer and closing
/// both open the roster.
/// </summary>
public class StoreAdPopup : UISlideCard
{
	/// <summary>
	/// Same level the store button asks for.
	/// </summary>
	private const int STORE_LEVEL = 5;

	private static readonly LocalisationEnum[] GEM_BUNDLE_TEXTS = {
		LocalisationEnum.StoreAd_ItemGemBundle1, LocalisationEnum.StoreAd_ItemGemBundle2, LocalisationEnum.StoreAd_ItemGemBundle3,
		LocalisationEnum.StoreAd_ItemGemBundle4, LocalisationEnum.StoreAd_ItemGemBundle5, LocalisationEnum.StoreAd_ItemGemBundle6
	};
	private static readonly string[] SPIDER_ADVERTS = { "BlackRose", "Pirate", "Robot", "Zombie" };
	private static readonly LocalisationEnum[] SPIDER_ADVERT_TEXTS = {
		LocalisationEnum.SpiderAd_SpiderBlackRose, LocalisationEnum.SpiderAd_SpiderPirate,
		LocalisationEnum.SpiderAd_SpiderRobot, LocalisationEnum.SpiderAd_SpiderZombie
	};

	[SerializeField] private UILabel m_Title = null;
	[SerializeField] private UILabel m_Description = null;
	[SerializeField] private UISprite m_Image = null;
	[SerializeField] private UILabel m_BuyText = null;

	private bool m_AwaitingChoice;

	private Advert m_ActiveAdvert;

	private class Advert
	{
		public string m_SpriteName;
		public LocalisationEnum m_Text;
		/// <summary>
		/// Set for a spider offer, empty for a store item.
		/// </summary>
		public string m_Species;

		public Advert(string lSpriteName, LocalisationEnum lText, string lSpecies)
		{
			m_SpriteName = lSpriteName;
			m_Text = lText;
			m_Species = lSpecies;
		}
	}

	/// <summary>
	/// With nothing to offer the card is skipped and the roster opens at once.
	/// </summary>
	public void StartPopup()
	{
		List<Advert> lAdverts = GetAvailableAdverts();
		if (lAdverts.Count == 0)
		{
			SingletonMonoBehaviour<ChangeScene>.Instance.StartScrolls();
			return;
		}

		m_ActiveAdvert = lAdverts[Random.Range(0, lAdverts.Count)];

		LocalisationManager lLocalisation = SingletonMonoBehaviour<LocalisationManager>.Instance;
		m_Title.text = lLocalisation.GetLocalisation(LocalisationEnum.Offer);
		m_Description.text = lLocalisation.GetLocalisation(m_ActiveAdvert.m_Text);
		m_BuyText.text = lLocalisation.GetLocalisation(LocalisationEnum.Buy_Now_Exclaim);
		SingletonMonoBehaviour<UI>.Instance.SetSprite(m_Image, m_ActiveAdvert.m_SpriteName);

		m_AwaitingChoice = true;
		ShowMenu();
	}

	public void ButtonEvent_TakeOffer()
	{
		// Only the first press counts while the card slides away.
		if (!m_AwaitingChoice)
		{
			return;
		}
		m_AwaitingChoice = false;

		if (m_ActiveAdvert == null || !string.IsNullOrEmpty(m_ActiveAdvert.m_Species))
		{
			HideMenu();
			SingletonMonoBehaviour<ChangeScene>.Instance.StartScrolls();
		}
		else
		{
			// The store button hides this card with the other popups and swaps the roster for
			// the store.
			SingletonMonoBehaviour<UI>.Instance.StoreButton.OnPress();
		}
	}

	public void ButtonEvent_Close()
	{
		// Only the first press counts while the card slides away.
		if (!m_AwaitingChoice)
		{
			return;
		}
		m_AwaitingChoice = false;

		HideMenu();
		SingletonMonoBehaviour<ChangeScene>.Instance.StartScrolls();
	}

	/// <summary>
	/// Nothing is offered before the tutorial is complete.
	/// </summary>
	private List<Advert> GetAvailableAdverts()
	{
		List<Advert> lAdverts = new List<Advert>();
		User lUser = SingletonMonoBehaviour<User>.Instance;

		if (!lUser.GetBool("TutorialComplete"))
		{
			return lAdverts;
		}

		if (lUser.GetInt("Level") >= STORE_LEVEL)
		{
			// Bundle sprites are named Gems01 to Gems06, smallest first.
			for (int i = 0; i < GEM_BUNDLE_TEXTS.Length; i++)
			{
				lAdverts.Add(new Advert("Gems0" + (i + 1), GEM_BUNDLE_TEXTS[i], string.Empty));
			}
			if (!lUser.GetBool("CoinDoubler"))
			{
				lAdverts.Add(new Advert("GoldDoubler", LocalisationEnum.StoreAd_ItemGoldDoubler, string.Empty));
			}
			if (!lUser.GetBool("SpiderWrangler"))
			{
				lAdverts.Add(new Advert("ProPack", LocalisationEnum.StoreAd_ItemProPack, string.Empty));
			}
		}

		SpiderDataController lSpiders = SingletonMonoBehaviour<SpiderDataController>.Instance;
		if (lSpiders != null && lSpiders.m_SpiderInfoList != null && lSpiders.m_SpiderDataList != null)
		{
			for (int i = 0; i < lSpiders.m_SpiderInfoList.Count && i < lSpiders.m_SpiderDataList.Count; i++)
			{
				string lSpecies = lSpiders.m_SpiderInfoList[i].species;
				int lAdvert = System.Array.IndexOf(SPIDER_ADVERTS, lSpecies);
				if (lAdvert >= 0 && !lSpiders.m_SpiderDataList[i].m_IsBought && !lSpiders.m_SpiderDataList[i].m_IsLocked)
				{
					lAdverts.Add(new Advert(lSpecies, SPIDER_ADVERT_TEXTS[lAdvert], lSpecies));
				}
			}
		}

		return lAdverts;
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
