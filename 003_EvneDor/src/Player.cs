using System;
using UnityEngine;

[System.Serializable]
public class Player : PlayerInformation
{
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
