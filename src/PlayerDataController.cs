using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's currencies, experience, purchases and daily prize, kept in the User store (keys
/// Coins, Gems, TotalCoins, TotalGems, Level, Exp, OwnedItems, SpiderWrangler, CoinDoubler,
/// LastRewardString...). CoinCheck and GemCheck spend when the balance covers the price; when it
/// does not, they offer a gem conversion or open the store.
/// </summary>
public class PlayerDataController : SingletonMonoBehaviour<PlayerDataController>
{
	/// <summary>
	/// XP from one level to the next is m_XP_STEP times the level left: 250 for level 2, 500 for
	/// level 3, 750 for level 4...
	/// </summary>
	private const int m_XP_STEP = 250;
	/// <summary>
	/// Gold per gem when a gold shortfall is converted, as ConvertGems charges it.
	/// </summary>
	private const int m_COINS_PER_GEM = 50;
	private const char m_OWNED_ITEMS_SEPARATOR = ',';

	/// <summary>
	/// Set when the daily prize is due but the roster is not showing; the next menu load shows it.
	/// </summary>
	public bool m_NeedDailyReward = false;

	/// <summary>
	/// The level last shown to the player, -1 until known.
	/// </summary>
	private int m_PrevLevel = -1;

	#region Set up
	/// <summary>
	/// Writes the new-player defaults (Resources Player/Data) when there is no player yet or
	/// lReset is set, then reads the stored dates into User and checks for the daily prize.
	/// </summary>
	public void PopulateData(bool lReset)
	{
		PlayerLoader lLoader = SingletonMonoBehaviour<PlayerLoader>.Instance;
		if (lLoader == null)
		{
			lLoader = gameObject.AddComponent<PlayerLoader>();
		}
		lLoader.StartupLoad(lReset);

		User lUser = SingletonMonoBehaviour<User>.Instance;
		if (!lUser.SetDateFromString(User.m_LastRewardString, ref lUser.m_LastReward))
		{
			lUser.SetDate(DateTime.Today, ref lUser.m_LastReward, User.m_LastRewardString);
		}
		if (!lUser.SetDateFromString(User.m_LastOnTimeString, ref lUser.m_LastOnTime))
		{
			lUser.SetDate(DateTime.Now, ref lUser.m_LastOnTime, User.m_LastOnTimeString);
		}
		if (!lUser.SetDateFromString(User.m_LastARString, ref lUser.m_LastAR))
		{
			lUser.SetDate(DateTime.Today, ref lUser.m_LastAR, User.m_LastARString);
		}

		m_PrevLevel = lUser.GetInt(User.m_Level);
		m_NeedDailyReward = false;
		DailyChecks();
	}
	#endregion

	#region Experience
	/// <summary>
	/// Total XP at which the level is reached: 0 for level 1, 250 for 2, 750 for 3, 1500 for 4.
	/// </summary>
	public int XPTotalForLevel(int lLevel)
	{
		if (lLevel <= 1)
		{
			return 0;
		}
		return m_XP_STEP * (lLevel - 1) * lLevel / 2;
	}

	/// <summary>
	/// XP needed to go from the level before lLevel to lLevel.
	/// </summary>
	public int XPFromPrevLevel(int lLevel)
	{
		return XPTotalForLevel(lLevel) - XPTotalForLevel(lLevel - 1);
	}

	/// <summary>
	/// Level for a total XP, capped at User.m_LevelCap.
	/// </summary>
	public int LevelForXP(int lXP)
	{
		int lLevel = 1;
		while (lLevel < User.m_LevelCap && lXP >= XPTotalForLevel(lLevel + 1))
		{
			lLevel++;
		}
		return lLevel;
	}

	/// <summary>
	/// Returns the level the player last saw and records the current level as seen, so a
	/// level-up is reported once (GoalCompletePopup.CheckLevel).
	/// </summary>
	public int GetPrevLevel()
	{
		int lLevel = SingletonMonoBehaviour<User>.Instance.GetInt(User.m_Level);
		int lPrev = (m_PrevLevel < 0) ? lLevel : m_PrevLevel;
		m_PrevLevel = lLevel;
		return lPrev;
	}

	/// <summary>
	/// Adds experience. Each level gained pays the level-up reward (level x 50 gold, and a gem above
	/// level 2, as LevelUpPage shows it). lShowLevelUp shows the level-up card now; otherwise it is
	/// left for the next GoalCompletePopup.CheckLevel. In a Flash launch the Flash player takes it
	/// (Player.GiveXP).
	/// </summary>
	public void AddPlayerXP(int lXP, bool lShowLevelUp = true)
	{
		if (lXP <= 0)
		{
			return;
		}
		if (ScaleformMovie.instance != null)
		{
			Player.instance.GiveXP(lXP);
			return;
		}

		User lUser = SingletonMonoBehaviour<User>.Instance;
		int lOldLevel = lUser.GetInt(User.m_Level);
		int lExp = lUser.GetInt(User.m_Exp) + lXP;
		lUser.SetSettingCloud(User.m_Exp, lExp);

		int lNewLevel = Mathf.Max(lOldLevel, LevelForXP(lExp));
		if (lNewLevel == lOldLevel)
		{
			return;
		}

		if (m_PrevLevel < 0)
		{
			m_PrevLevel = lOldLevel;
		}
		lUser.SetSettingCloud(User.m_Level, lNewLevel);
		Debug.Log("[PlayerData] Level up: " + lOldLevel + " -> " + lNewLevel);

		for (int lLevel = lOldLevel + 1; lLevel <= lNewLevel; lLevel++)
		{
			_CreditCoins(lLevel * 50);
			if (lLevel > 2)
			{
				AddGems(1);
			}
		}

		if (SingletonMonoBehaviour<SpiderDataController>.Instance != null)
		{
			SingletonMonoBehaviour<SpiderDataController>.Instance.UpdateUnlockPrices();
		}

		UI lUI = SingletonMonoBehaviour<UI>.Instance;
		if (lShowLevelUp && lUI != null && !lUI.GoalPopup.gameObject.activeSelf)
		{
			m_PrevLevel = lNewLevel;
			lUI.LevelUpPopup.StartPopup();
			VelreLorFacebook.PostFacebookScore(lNewLevel);
			VelreLorFacebook.DetectFriendLevelOvertake();
		}
	}
	#endregion

	#region Currency
	/// <summary>
	/// Adds gold, doubled while the gold doubler is owned. Returns the gold credited. In a Flash
	/// launch it goes to the movie's gold (Tapsad).
	/// </summary>
	public int AddCoins(int lCoins)
	{
		if (ScaleformMovie.instance != null)
		{
			lCoins = Tapsad.instance.AwardSoftCurrency(lCoins, Player.instance.doubleGold);
			ScaleformMovie.instance.SendCurrency();
			return lCoins;
		}
		if (SingletonMonoBehaviour<User>.Instance.GetBool(User.m_CoinDoubler))
		{
			lCoins *= 2;
		}
		_CreditCoins(lCoins);
		return lCoins;
	}

	private void _CreditCoins(int lCoins)
	{
		User lUser = SingletonMonoBehaviour<User>.Instance;
		lUser.SetSettingCloud(User.m_Coins, lUser.GetInt(User.m_Coins) + lCoins);
		lUser.SetSettingCloud(User.m_TotalCoins, lUser.GetInt(User.m_TotalCoins) + lCoins);
	}

	public void AddGems(int lGems)
	{
		if (ScaleformMovie.instance != null)
		{
			Tapsad.instance.AwardHardCurrency(lGems, true);
			ScaleformMovie.instance.SendCurrency();
			return;
		}
		User lUser = SingletonMonoBehaviour<User>.Instance;
		lUser.SetSettingCloud(User.m_Gems, lUser.GetInt(User.m_Gems) + lGems);
		lUser.SetSettingCloud(User.m_TotalGems, lUser.GetInt(User.m_TotalGems) + lGems);
	}

	/// <summary>
	/// Spends lCost gold if the player has it. If not, offers to convert gems into the missing
	/// gold (rounded up to whole gems) and returns false.
	/// </summary>
	public bool CoinCheck(int lCost)
	{
		User lUser = SingletonMonoBehaviour<User>.Instance;
		int lCoins = lUser.GetInt(User.m_Coins);
		if (lCoins >= lCost)
		{
			lUser.SetSettingCloud(User.m_Coins, lCoins - lCost);
			return true;
		}

		int lGemsNeeded = Mathf.CeilToInt((lCost - lCoins) / (float)m_COINS_PER_GEM);
		Debug.Log("[PlayerData] Not enough gold: " + lCoins + " of " + lCost + ", offering " + lGemsNeeded + " gems.");
		if (SingletonMonoBehaviour<UI>.Instance != null)
		{
			SingletonMonoBehaviour<UI>.Instance.ConvertPopup.StartPopup(lGemsNeeded * m_COINS_PER_GEM);
		}
		return false;
	}

	/// <summary>
	/// Spends lCost gems if the player has them. If not, takes the player to the store (unless it
	/// is already open) and returns false.
	/// </summary>
	public bool GemCheck(int lCost)
	{
		User lUser = SingletonMonoBehaviour<User>.Instance;
		int lGems = lUser.GetInt(User.m_Gems);
		if (lGems >= lCost)
		{
			lUser.SetSettingCloud(User.m_Gems, lGems - lCost);
			return true;
		}

		Debug.Log("[PlayerData] Not enough gems: " + lGems + " of " + lCost + ".");
		MenuUI lMenu = SingletonMonoBehaviour<MenuUI>.Instance;
		bool lInStore = lMenu != null && lMenu.gameObject.activeSelf && lMenu.StoreMenu.gameObject.activeSelf;
		if (!lInStore && SingletonMonoBehaviour<UI>.Instance != null)
		{
			SingletonMonoBehaviour<UI>.Instance.StoreButton.OnPress();
		}
		return false;
	}
	#endregion

	#region Purchases
	/// <summary>
	/// True when the (non-consumable) store item is owned.
	/// </summary>
	public bool CheckPurchase(int lStoreItemId)
	{
		return _GetOwnedItems().Contains(lStoreItemId.ToString());
	}

	/// <summary>
	/// Records a non-consumable store item as owned.
	/// </summary>
	public void Purchase(int lStoreItemId)
	{
		List<string> lOwned = _GetOwnedItems();
		if (lOwned.Contains(lStoreItemId.ToString()))
		{
			return;
		}
		lOwned.Add(lStoreItemId.ToString());
		SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_OwnedItems, string.Join(m_OWNED_ITEMS_SEPARATOR.ToString(), lOwned.ToArray()));
	}

	private List<string> _GetOwnedItems()
	{
		string lOwned = SingletonMonoBehaviour<User>.Instance.GetString(User.m_OwnedItems);
		if (string.IsNullOrEmpty(lOwned))
		{
			return new List<string>();
		}
		return new List<string>(lOwned.Split(new char[] { m_OWNED_ITEMS_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries));
	}

	/// <summary>
	/// The Spider Wrangler (pro pack): every spider unlocked and bought. Before the tutorial is
	/// complete only the flag is set; SpiderDataController applies it once the tutorial is done.
	/// </summary>
	public void ActivateSpiderWrangler()
	{
		SingletonMonoBehaviour<User>.Instance.SetSettingCloud(User.m_SpiderWrangler, true);

		SpiderDataController lSpiders = SingletonMonoBehaviour<SpiderDataController>.Instance;
		if (lSpiders != null && lSpiders.m_SpiderDataList != null && SingletonMonoBehaviour<User>.Instance.GetBool(User.m_TutorialComplete))
		{
			lSpiders.UnlockAllSpiders();
			lSpiders.SaveAllSpiderData();
		}
	}
	#endregion

	#region Daily prize
	/// <summary>
	/// Once the tutorial is complete, the daily prize is due on a calendar day after the last one
	/// was collected; the streak continues when that was yesterday. It is shown now when the
	/// roster is showing, otherwise m_NeedDailyReward keeps it for the next menu load.
	/// </summary>
	public void DailyChecks()
	{
		User lUser = SingletonMonoBehaviour<User>.Instance;
		if (!lUser.GetBool(User.m_TutorialComplete))
		{
			return;
		}

		int lDaysSince = (int)(DateTime.Today - lUser.m_LastReward.Date).TotalDays;
		if (lDaysSince < 1)
		{
			return;
		}

		UI lUI = SingletonMonoBehaviour<UI>.Instance;
		MenuUI lMenu = SingletonMonoBehaviour<MenuUI>.Instance;
		bool lRosterShowing = lMenu != null && lMenu.gameObject.activeSelf && lMenu.RosterMenu.gameObject.activeSelf;
		if (lUI != null && lRosterShowing && !lUI.DailyPopup.gameObject.activeSelf)
		{
			m_NeedDailyReward = false;
			lUI.DailyPopup.StartPopup(lDaysSince == 1);
		}
		else
		{
			m_NeedDailyReward = true;
		}
	}
	#endregion
}
