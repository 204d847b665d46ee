using System;
using UnityEngine;

[System.Serializable]
public class Player : PlayerInformation
{
	#region Player

	private const string XP_KEY             = "total_xp";
	private const string PLAYED_BEFORE_KEY  = "HasPlayedBefore";
	private const string DOUBLER_KEY        = "PurchasedGoldDoubler";
	private const string CONVERTED_KEY      = "HasConverted";

	/// <summary>
	/// Highest level (User.m_LevelCap); XP past the level 30 total still counts but no longer
	/// raises the level.
	/// </summary>
	public const int MAX_LEVEL = 30;

	private static Player _instance;

	/// <summary>
	/// The persistent player object, created with its saved data on first access.
	/// </summary>
	public static Player instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(Player)) as Player;
				if (_instance == null)
				{
					_instance = new GameObject("Player").AddComponent<Player>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Headline numbers of the loaded save; replaced by ReloadData.
	/// </summary>
	public static PlayerStats Stats { get; private set; }

	/// <summary>
	/// The saved key/value player data; writes are enabled once loaded.
	/// </summary>
	public PlayerInformationData data { get; private set; }

	// Set per scene load, not saved.
	[HideInInspector]
	public bool isCurrentSpiderGift;
	[HideInInspector]
	public bool isSpiderMystery;

	private bool _lastXPLevelUp;

	public int currentXP
	{
		get { return Mathf.Max(0, data.GetInt(XP_KEY)); }
	}

	public int currentXPLevel { get; private set; }

	public bool doubleGold
	{
		get { return data.GetBool(DOUBLER_KEY); }
	}

	/// <summary>
	/// True until the player first reaches the main menu with open curtains.
	/// </summary>
	public bool isFirstTimePlaying
	{
		get { return !data.GetBool(PLAYED_BEFORE_KEY); }
	}

	protected override void CustomAwake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}

		base.CustomAwake();
		_instance = this;
		DontDestroyOnLoad(gameObject);

		if (data == null)
		{
			ReloadData();
		}
	}

	/// <summary>
	/// Takes the player data and stats of the loaded save (GoalDataController's, or the one the Scaleform
	/// launch loaded through GameDataController), or fresh ones when no save is loaded, and brings the
	/// level in line with the XP.
	/// </summary>
	public void ReloadData()
	{
		PlayerInformationData loadedData = null;
		PlayerStats loadedStats = null;
		if (GoalDataController.gameData != null)
		{
			loadedData = PlayerInformationData.Load();
			loadedStats = PlayerStats.LoadStats();
		}
		else if (GameDataController.gameData != null)
		{
			// The Scaleform launch (IntroVideoController) loads the save through GameDataController.
			loadedData = GameDataController.gameData.playerInfo;
			loadedStats = GameDataController.gameData.playerStats;
		}

		data = loadedData != null ? loadedData : new PlayerInformationData();
		data.Enabled = true;
		Stats = loadedStats != null ? loadedStats : new PlayerStats();

		_lastXPLevelUp = false;
		currentXPLevel = LevelForXP(currentXP);
		if (Stats.level != currentXPLevel)
		{
			Stats.SetLevel(currentXPLevel);
		}
		Stats.SetXP(currentXP);
	}

	/// <summary>
	/// Total XP at which a level is reached, the same curve as PlayerDataController: 0 for level
	/// 1, 250 for 2, 750 for 3, 2500 for 5.
	/// </summary>
	public int XPTotalForLevel(int level)
	{
		if (level <= 1)
		{
			return 0;
		}
		return 250 * (level - 1) * level / 2;
	}

	public int XPToNextLevel()
	{
		return XPTotalForLevel(currentXPLevel + 1) - currentXP;
	}

	private int LevelForXP(int xp)
	{
		int level = 1;
		while (level < MAX_LEVEL && XPTotalForLevel(level + 1) <= xp)
		{
			level++;
		}
		return level;
	}

	/// <summary>
	/// Adds XP (a negative amount is ignored). A level gained shows the level-up popup, reopens the
	/// spiders the new level allows and is reported by DidLastXPLevelUp until the next award.
	/// </summary>
	public void GiveXP(int amount)
	{
		_lastXPLevelUp = false;
		if (amount <= 0)
		{
			return;
		}

		int previousLevel = currentXPLevel;
		_SetXP(currentXP + amount);

		if (currentXPLevel > previousLevel)
		{
			_lastXPLevelUp = true;
			SpiderInfoDatabase.UpdateXPRequirements();
			if (ScaleformMovie.instance != null)
			{
				ScaleformMovie.instance.TriggerPopup("LevelUp", currentXPLevel.ToString());
			}
		}

		if (ScaleformMovie.instance != null)
		{
			ScaleformMovie.instance.SendXP();
		}
	}

	public bool DidLastXPLevelUp()
	{
		return _lastXPLevelUp;
	}

	/// <summary>
	/// Sets the XP to the start of the level, up or down, without a level-up popup.
	/// </summary>
	public void ForcePlayerToLevel(int level)
	{
		_lastXPLevelUp = false;
		_SetXP(XPTotalForLevel(level));
		SpiderInfoDatabase.UpdateXPRequirements();
		if (ScaleformMovie.instance != null)
		{
			ScaleformMovie.instance.SendXP();
		}
	}

	private void _SetXP(int total)
	{
		data.SetData(XP_KEY, total);
		Stats.SetXP(total);

		int level = LevelForXP(total);
		if (level != currentXPLevel)
		{
			currentXPLevel = level;
			Stats.SetLevel(level);
			if (LocalisationManager.Instance != null)
			{
				Stats.SetRank(LocalisationManager.Instance.GetLocalisation("Rank_Level" + level));
			}
		}
	}

	/// <summary>
	/// "level|xp into the level|xp the level spans", e.g. "2|120|500".
	/// </summary>
	public string GetXPString()
	{
		int levelStart = XPTotalForLevel(currentXPLevel);
		return currentXPLevel + "|" + (currentXP - levelStart) + "|" + (XPTotalForLevel(currentXPLevel + 1) - levelStart);
	}

	public void ClearFirstTimePlayFlag()
	{
		data.SetData(PLAYED_BEFORE_KEY, true);
	}

	public void GoldDoublerPurchased()
	{
		data.SetData(DOUBLER_KEY, true);
	}

	/// <summary>
	/// Logs the player's first real-money purchase once, with the level and minutes played.
	/// </summary>
	public void LogUserConversion()
	{
		if (data.GetBool(CONVERTED_KEY))
		{
			return;
		}
		data.SetData(CONVERTED_KEY, true);

		if (RSPCore.useAnalytics)
		{
			FFFlurry.LogEventWithParameters("User Conversion", new System.Collections.Generic.Dictionary<string, string>{
				{"Level", currentXPLevel.ToString()},
				{"Minutes Played", Stats.timePlayedMins.ToString()}});
		}
	}

	/// <summary>
	/// Starts the player over: fresh player data and stats, every spider back to its new-game
	/// state and currency re-read, all saved at once.
	/// </summary>
	public void ResetAll()
	{
		data = new PlayerInformationData();
		data.Enabled = true;
		Stats.ResetStats();
		Stats.SetXP(0);
		currentXPLevel = 1;
		_lastXPLevelUp = false;

		SpiderInfoDatabase.unlockedSpiders = SpiderInfoDatabase.GenerateNewData();
		SpiderInfoDatabase.ClearAllData();
		if (Tapsad.instance != null)
		{
			Tapsad.instance.Init();
		}

		GameDataController.SaveAllUserData(false);
	}

	#endregion

	#region PlayerStats
	
	/// <summary>
	/// Holds the headline player numbers; every setter writes through to PlayerPrefs at once, so
	/// the field and the stored pref stay equal.
	/// </summary>
	public class PlayerStats
	{
		#region Keys
		
		public const string STATS_FILENAME      = "RSPStats.xml";
		public const string STATS_TEMP_FILENAME = "RSPStatsTemp.xml";

		private const string PREF_LEVEL  = "PlayerStats_Level";
		private const string PREF_XP     = "PlayerStats_XP";
		private const string PREF_RANK   = "PlayerStats_Rank";
		private const string PREF_GOALS  = "PlayerStats_Goals";
		private const string PREF_SPIDERS= "PlayerStats_Spiders";
		private const string PREF_TIME   = "PlayerStats_Time";
		private const string PREF_GOLD   = "PlayerStats_Gold";
		private const string PREF_GEMS   = "PlayerStats_Gems";
		
		#endregion
		
		public int      level;
		public string   rank;
		public int      goalsComplete;
		public int      spidersOwned;
		public int      timePlayedMins;
		public int      totalGold;
		public int      totalGems;

		public int xptotal;
		
		/// <summary>
		/// Reads from PlayerPrefs with defaults; a fresh install starts at level 1 with one spider
		/// owned. xptotal is not read back here, so it is 0 until SetXP is called.
		/// </summary>
		public PlayerStats()
		{
			level               = PlayerPrefs.GetInt(PREF_LEVEL,    1);
			rank                = PlayerPrefs.GetString(PREF_RANK,  "Arachnid Amateur Grade 1");
			goalsComplete       = PlayerPrefs.GetInt(PREF_GOALS,    0);
			spidersOwned        = PlayerPrefs.GetInt(PREF_SPIDERS,  1);
			timePlayedMins      = PlayerPrefs.GetInt(PREF_TIME,     0);
			totalGold           = PlayerPrefs.GetInt(PREF_GOLD,     0);
			totalGems           = PlayerPrefs.GetInt(PREF_GEMS,     0);
		}
		
		/// <summary>
		/// Owned spiders reset to 0 here, while a fresh install starts at 1.
		/// </summary>
		public void ResetStats()
		{		
			SetLevel(1);
			SetRank("Arachnid Amateur Grade 1");
			SetGoalsComplete(0);
			SetOwnedSpiders(0);
			SetTimePlayed(0);
			SetTotalGold(0);
			SetTotalGems(0);
		}

		/// <summary>
		/// Builds a pipe-separated line of seven fields in fixed order; a rank containing '|' would
		/// shift the fields after it.
		/// </summary>
		public string FlashString()
		{
			try
			{
				// Example: 1565 minutes gives "1 days 2 hours 5 mins.".
				TimeSpan minutes   = TimeSpan.FromMinutes(timePlayedMins);
				string playTime    = string.Format("{0:D1} days {1:D1} hours {2:D1} mins.",
													minutes.Days,
			                                        minutes.Hours,
			                                        minutes.Minutes);
				return level + "|" + rank + "|" + goalsComplete + "|" + spidersOwned + "|" + playTime + "|" + totalGold + "|" + totalGems;
			}
			catch (Exception)
			{}
			
			// Fallback keeps the same seven-field shape if formatting throws.
			return "0|none|0|0|0|0|0";
		}
		
		#region Set/Increment
		
		public void SetLevel(int lev)
		{
			level = lev;
			PlayerPrefs.SetInt(PREF_LEVEL, lev);
		}
		
		public void SetXP(int xp)
		{
			xptotal = xp;
			PlayerPrefs.SetInt(PREF_XP, xp);
		}
		
		public void SetRank(string rnk)
		{
			rank = rnk;
			PlayerPrefs.SetString(PREF_RANK, rnk);
		}
		
		public void SetGoalsComplete(int comp)
		{
			goalsComplete = comp;
			PlayerPrefs.SetInt(PREF_GOALS, comp);
		}
		
		public void SetOwnedSpiders(int owned)
		{
			spidersOwned = owned;
			PlayerPrefs.SetInt(PREF_SPIDERS, owned);
		}
		/// <summary>
		/// No bounds check; a negative increment can take the count below zero.
		/// </summary>
		public void IncrementSpidersOwned(int increment)
		{
			spidersOwned += increment;
			PlayerPrefs.SetInt(PREF_SPIDERS, spidersOwned);
		}
		
		public void SetTimePlayed(int playtime)
		{
			timePlayedMins = playtime;
			PlayerPrefs.SetInt(PREF_TIME, playtime);
		}
		
		public void IncrementMinutesPlayed(int increment)
		{
			timePlayedMins += increment;
			PlayerPrefs.SetInt(PREF_TIME, timePlayedMins);
		}
		
		public void SetTotalGold(int gold)
		{
			totalGold = gold;
			PlayerPrefs.SetInt(PREF_GOLD, gold);
		}
		
		public void IncrementGold(int increment)
		{
			totalGold += increment;
			PlayerPrefs.SetInt(PREF_GOLD, totalGold);
		}
		
		public void SetTotalGems(int gems)
		{
			totalGems = gems;
			PlayerPrefs.SetInt(PREF_GEMS, gems);
		}
		
		public void IncrementGems(int increment)
		{
			totalGems += increment;
			PlayerPrefs.SetInt(PREF_GEMS, totalGems);
		}
		
		#endregion

		public static PlayerStats LoadStats()
		{
			return GoalDataController.gameData.playerStats;
		}
		
		/// <summary>
		/// Returns Succeeded only when the file loads with the expected checksum; otherwise passes
		/// through the loader's status code.
		/// </summary>
		public static GoalDataController.IOStatusCode ValidateFile(string file, string expectedChecksum)
		{
			GoalDataController.IOStatusCode iosc = GoalDataController.IOStatusCode.Unknown;
			object o = GoalDataController.RSPLoadFile<PlayerStats>(file, expectedChecksum, out iosc, null);
			
			if (o != null && iosc == GoalDataController.IOStatusCode.Succeeded)
			{
				PlayerStats stats = (PlayerStats)o;

				if (stats == null)
				{
					return GoalDataController.IOStatusCode.FailedIntegrity;
				}

				return GoalDataController.IOStatusCode.Succeeded;
			}

			return iosc;
		}
	}
	
	#endregion
}
