using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Static catalogue of spider species plus each spider's saved unlock and care state.
/// </summary>
public static class SpiderInfoDatabase
{
	#region SpiderTemper (enum)
	
	public enum SpiderTemper
	{
		Docile,
		Aggressive,
		VeryAggressive
	}
	
	#endregion
	
	#region SpiderInfo
	
	public class SpiderInfo
	{
		public string   species;
		public string   shortName;
		public string   displayType;
		public string   price;
		public int      storeIndex              = -1;
		public int      xpLevelLock;
		public bool     hideIfLocked;
		public DateTime dateRequirement;
		
		public string   description;
		
		public string   latinMain               = string.Empty;
		public string   latinDetail             = string.Empty;
		public string   latinColour             = string.Empty;
		
		public string   originMain              = string.Empty;
		public string   originDetail            = string.Empty;
		public string   originColour            = string.Empty;
		public string   originText              = string.Empty;

		public string   habitatMain             = string.Empty;
		public string   habitatDetail           = string.Empty;
		public string   habitatColour           = string.Empty;	
		public string   habitatImage            = string.Empty;
		
		public string   sizeMain                = string.Empty;
		public string   sizeDetail              = string.Empty;
		public string   sizeColour              = string.Empty;
		
		public string   temperamentMain         = string.Empty;
		public string   temperamentDetail       = string.Empty;
		public string   temperamentColour       = string.Empty;

		public int      infoUnlockReward;

		public float	moult1Mins 				= 1.0f;
		public float	moult2Mins 				= 1.0f;
		public int		initLifeStage;
		public string	infoColour;

		public Vector2  humidityRange;
		public Vector2 	temperatureRange;
		public string[] foodNames;
		public int[] 	foodLevels;
		public float    temperamentSpeed;
		public float    temperamentAggro;
		public float    temperamentVenom;


		/// <summary>
		/// Scale factor taken from the size text; the match is case-sensitive, so lower-case
		/// "small" falls through to 1.0.
		/// </summary>
		public float GetSize()
		{
			if(sizeMain.Contains("SMALL"))
				return 0.75f;
			else if(sizeMain.Contains("MEDIUM"))
				return 1.0f;
			else if(sizeMain.Contains("LARGE"))
				return 1.25f;
			return 1.0f;
		}

		/// <summary>
		/// Checks "very" and "fast" before "aggressive", so "Very Aggressive" maps to
		/// VeryAggressive, not Aggressive. Text that matches nothing counts as Docile.
		/// </summary>
		public SpiderTemper GetTemper()
		{
			string mal = temperamentMain.ToLower();
			if (mal.Contains("very") || mal.Contains("fast"))
			{
				return SpiderTemper.VeryAggressive;
			}
			else if (mal.Contains("aggressive"))
			{
				return SpiderTemper.Aggressive;
			}
			else if (mal.Contains("docile"))
			{
				return SpiderTemper.Docile;
			}
			return SpiderTemper.Docile;
		}

		public override string ToString()
		{
			return   "species: " 			+ species
					+ "\ndescription: " 	+ description 
					+ "\ndisplayType: "	+ displayType 
					+ "\nprice: " 		+ price 
					+ "\nxpLevelLock: "	+ xpLevelLock 
					+ "\ndateRequirement: "+ dateRequirement 
					+ "\nlatinMain: " 	+ latinMain 
					+ "\nlatinDetail: " 	+ latinDetail 
					+ "\nlatinColour: " 	+ latinColour 
					+ "\noriginMain: " 	+ originMain 
					+ "\noriginDetail: "	+ originDetail 
					+ "\noriginColour: "	+ originColour 
					+ "\nhabitatMain: " 	+ habitatMain 
					+ "\nhabitatDetail: "	+ habitatDetail 
					+ "\nhabitatColour: "	+ habitatColour 
					+ "\nhabitatImage: "	+ habitatImage 
					+ "\nsizeMain: " 		+ sizeMain 
					+ "\nsizeDetail: " 	+ sizeDetail 
					+ "\nsizeColour: "		+ sizeColour 
					+ "\ntemperamentMain: "+ temperamentMain 
					+ "\ntemperamentDetail: "+ temperamentDetail
					+ "\ntemperamentColour: "+ temperamentColour;
				
		}
	}

	/// <summary>
	/// Fixed species order as written; entries must match the species names in saved data.
	/// </summary>
	public static List<string> spiderOrder = new List<string>(){ "MexicanRedknee",
		"BlueFang",
		"RioGrandeGold",
		"MexicanFireleg",
		"Pirate",
		"CobaltBlue",
		"Robot",
		"PurplePinktoe", 
		"ChileanRose",
		"CostaRicanZebra",
		"Zombie",
		"IndianOrnamental",
		"GootySapphireOrnamental",
		"GoliathBirdEater",
		"GreenBottleBlue",
		"OrangeBaboon",
		"BlackRose",
		"TogoStarburst",
		"PumpkinPatch",
		"ToySpider"};
	
	public static List<SpiderInfo> spiderList       = new List<SpiderInfo>();
	public static string activeSpiderSpecies;

	public static SpiderInfo activeSpiderInfo;
	public static SpiderUnlockData activeUnlockData;
	
	public static SpiderDataBundle		activeDataBundle;
	#endregion

	#region UnlockData / META DATA

	[Serializable]
	public class FoodDebris
	{	
		public string id;
		public string food;
		public Vector3	position;
		public Vector3	rotation;
	}
	
	/// <summary>
	/// Order matters if these values are stored as numbers; add new states at the end.
	/// </summary>
	public enum SpiderLockState
	{
		Hidden,
		Locked, 			// not yet available, cannot click
		
		Available, 			// available, can display requirements
		Purchased,			// paid for, need to unlock all requirements
		Unlocked, 			// requirements met

		ComingSoon,			// not yet available, can click
		SuperLocked		 	// not yet available, can click, requires purchase		
	}

	public enum SpiderGrowthState 
	{
		Spiderling,
		Juvenile,
		Adult,
		PreSpiderling
	}

	/// <summary>
	/// Threshold on the 0..1 attribute scale at which a warning applies.
	/// </summary>
	public static float 	ATTRIBUTE_WARNING_THRESHOLD 	= 0.5f;

	// health, happiness
	public static float 			STANDARD_DECAY_HOURS 		= 36;
	public static float 			GROWTH_THRESHOLD_1 			= 25;
	public static float 			GROWTH_THRESHOLD_2 			= 60;
	public static float 			GROWTH_MAX 					= 100;
	public static float 			TOTAL_DIRT_HOURS 			= 16;
	
	public static float				FEEDING_HAPPINESS_BOOST 	= 0.2f;
	public static float				CLEANING_HAPPINESS_BOOST 	= 0.2f;
	public static float				INTERACTION_HAPPINESS_BOOST = 0.02f;
	public static float				REMAINS_CLEAR_HAPPINESS_BOOST = 0.1f;
	public static float		 		FIRST_FOOD_BOOST			= 0.25f;
	public static float				SECOND_FOOD_BOOST			= 0.5f;
	public static float				THIRD_FOOD_BOOST			= 0.75f;

	// humidity
	public static float				HUMIDITY_DECAY_HOURS   		= 100;

	/// <summary>
	/// Saved per spider. The runtime timers and active food fields declared below the constructor
	/// are public too, so XmlSerializer would include them unless excluded elsewhere.
	/// </summary>
	[Serializable]
	public class SpiderUnlockData
	{
		public const float MIN_TEMP    	= 0f;
		public const float MAX_TEMP    	= 50f;

		public string spider           	= "undefined";
		public string shortName        	= string.Empty;
		public SpiderLockState lockState   	= SpiderLockState.Locked;
		public int infoCost            	= 5;
		public bool hasCollectedReward;
		public List<string> unlockedInfo	= new List<string>();
		public float growth;
		public string nickname;
		public float temperature;
		public bool isMolting;
		public bool hasBeenNamed;
		public bool isPremium;
		public int unlockLevel;
		public SpiderGrowthState growthState = SpiderGrowthState.Adult;
		public float screenGoo;
		public string notificationID;
		public List<FoodDebris> foodDebris 	= new List<FoodDebris>();
		public DecayingAttribute newHumidity;
		public DecayingAttribute newHealth;
		public DecayingAttribute newHappiness;
		public int lastDayActive;
		public bool firstTimeDelivery = true;
		
		public List<int> remainingRewardsXP;
		public List<int> remainingRewardsGold;
		public List<int> remainingARRewardsGold;
		public List<int> remainingARRewardsXP;
		public int ARCrateStars;
		
		// METAMORPH DATA
		public int spiderNum;
		public bool hasJustUnlocked;
		public List<string> earlyUnlockedFood = new List<string>();
		
		public SpiderUnlockData()
		{
			// Starting values: humidity 0.5, health and happiness 0.8, on a 0..1 scale.
			newHumidity = new DecayingAttribute("Humidity",		0.5f, HUMIDITY_DECAY_HOURS);
			newHealth   = new DecayingAttribute("Health",			0.8f, STANDARD_DECAY_HOURS);
			newHappiness= new DecayingAttribute("Happiness",	0.8f, STANDARD_DECAY_HOURS);
			
			temperature = 0.5f;
			screenDirtTimer = new TickTimer();
			
			// Takes the next value of the static counter and increments it, so each new instance,
			// including ones made while deserializing, gets a different number within a session.
			spiderNum = numSpiders++;
		}

		public TickTimer eatingTimer;
		public TickTimer moltingTimer;
		public TickTimer screenDirtTimer;
		public string activeFoodName;

		/// <summary>
		/// The nickname once given, otherwise the species' short name.
		/// </summary>
		public string GetDisplayName()
		{
			if (!string.IsNullOrEmpty(nickname))
			{
				return nickname;
			}
			if (!string.IsNullOrEmpty(shortName))
			{
				return shortName;
			}
			SpiderInfo info = GetSpiderInfo(spider);
			return (info != null && !string.IsNullOrEmpty(info.shortName)) ? info.shortName : spider;
		}

		/// <summary>
		/// saveNow writes the whole save at once, as a name typed by the player should not be lost, and
		/// the Flash scene's shared stores take it.
		/// </summary>
		public void SetNickname(string name, bool saveNow)
		{
			nickname = name;
			hasBeenNamed = true;
			if (saveNow)
			{
				GameDataController.SaveAllUserData(false);
				GoalDataController.UpdateFromFlashPlayer(true);
			}
		}

		/// <summary>
		/// The spider is out of its crate: care starts now, so decay counts from this moment.
		/// </summary>
		public void SpiderActivated()
		{
			firstTimeDelivery = false;
			newHealth.ResetTimer(false);
			newHappiness.ResetTimer(false);
			newHumidity.ResetTimer(false);
			screenDirtTimer.Reset();
		}

		/// <summary>
		/// Refills the day's interaction and AR reward pools (five of each) and the AR crate stars.
		/// </summary>
		public void ResetDailyRewards()
		{
			remainingRewardsXP = new List<int>(Rewards.m_ResponseXP);
			remainingRewardsGold = new List<int>(Rewards.m_ResponseGold);
			remainingARRewardsXP = new List<int>(Rewards.m_TimeRewardXP);
			remainingARRewardsGold = new List<int>(Rewards.m_TimeRewardGold);
			ARCrateStars = 5;
		}

		public float GetCurrentHappiness()
		{
			return newHappiness.GetValue();
		}

		public float GetCurrentHealth()
		{
			return newHealth.GetValue();
		}

		public float GetCurrentHumidity()
		{
			return newHumidity.GetValue();
		}

		public void IncreaseHumidity(float amount)
		{
			newHumidity.SetValue(Mathf.Clamp01(GetCurrentHumidity() + amount));
		}

		/// <summary>
		/// Takes the thermostat setting in percent (0 to 100) of the MIN_TEMP..MAX_TEMP scale.
		/// </summary>
		public void SetTemperature(float percent)
		{
			temperature = Mathf.Clamp01(percent * 0.01f);
		}

		/// <summary>
		/// Whole degrees on the MIN_TEMP..MAX_TEMP scale: a setting of 0.5 reads 25.
		/// </summary>
		public int GetTemperatureCelcius()
		{
			return Mathf.RoundToInt(Mathf.Lerp(MIN_TEMP, MAX_TEMP, temperature));
		}

		public bool IsGoodTemperature()
		{
			SpiderInfo info = GetSpiderInfo(spider);
			if (info == null)
			{
				return true;
			}
			int celcius = GetTemperatureCelcius();
			return celcius >= info.temperatureRange.x && celcius <= info.temperatureRange.y;
		}

		/// <summary>
		/// Humidity in percent is compared with the species' range, e.g. 60..80.
		/// </summary>
		private bool IsGoodHumidity()
		{
			SpiderInfo info = GetSpiderInfo(spider);
			if (info == null)
			{
				return true;
			}
			float percent = GetCurrentHumidity() * 100f;
			return percent >= info.humidityRange.x && percent <= info.humidityRange.y;
		}

		public bool IsCorrectEnvironmentConditions()
		{
			return IsGoodTemperature() && IsGoodHumidity();
		}

		public string GetTemperatureStatus()
		{
			SpiderInfo info = GetSpiderInfo(spider);
			int celcius = GetTemperatureCelcius();
			if (info != null && celcius < info.temperatureRange.x)
			{
				return "Too Cold";
			}
			if (info != null && celcius > info.temperatureRange.y)
			{
				return "Too Hot";
			}
			return "Ideal";
		}

		public string GetHumidityStatus()
		{
			SpiderInfo info = GetSpiderInfo(spider);
			float percent = GetCurrentHumidity() * 100f;
			if (info != null && percent < info.humidityRange.x)
			{
				return "Too Dry";
			}
			if (info != null && percent > info.humidityRange.y)
			{
				return "Too Humid";
			}
			return "Ideal";
		}

		public string GetMoodStatus()
		{
			float value = GetCurrentHappiness();
			if (value >= 0.75f)
			{
				return "Very Happy";
			}
			if (value > ATTRIBUTE_WARNING_THRESHOLD)
			{
				return "Happy";
			}
			if (value > 0.25f)
			{
				return "Unhappy";
			}
			return "Miserable";
		}

		public string GetHealthStatus()
		{
			float value = GetCurrentHealth();
			if (value >= 0.75f)
			{
				return "Very Healthy";
			}
			if (value > ATTRIBUTE_WARNING_THRESHOLD)
			{
				return "Healthy";
			}
			if (value > 0.25f)
			{
				return "Unwell";
			}
			return "Very Sick";
		}

		/// <summary>
		/// 0 for a clean glass, 1 for fully dirty: TOTAL_DIRT_HOURS since the last clean, plus the
		/// goo (4 goo covers the glass) when withGoo is set.
		/// </summary>
		public float GetScreenDirtValue(bool withGoo)
		{
			float dirt = 0f;
			if (screenDirtTimer != null && screenDirtTimer.TicksSinceLastReset() > 0)
			{
				dirt = screenDirtTimer.TicksSinceLastReset() / (36000000000f * TOTAL_DIRT_HOURS);
			}
			if (withGoo)
			{
				dirt += screenGoo * 0.25f;
			}
			return Mathf.Clamp01(dirt);
		}

		/// <summary>
		/// Growth runs 0 to GROWTH_MAX; a spiderling molts at GROWTH_THRESHOLD_1 and a juvenile at
		/// GROWTH_THRESHOLD_2. An adult never molts again.
		/// </summary>
		public bool NeedsToMolt()
		{
			if (isMolting || moltingTimer != null)
			{
				return false;
			}
			return growth >= _GrowthForNextMolt() && growthState != SpiderGrowthState.Adult;
		}

		public void ForceReadyToMolt()
		{
			if (growthState != SpiderGrowthState.Adult)
			{
				growth = Mathf.Max(growth, _GrowthForNextMolt());
			}
		}

		private float _GrowthForNextMolt()
		{
			switch (growthState)
			{
			case SpiderGrowthState.PreSpiderling:
			case SpiderGrowthState.Spiderling:
				return GROWTH_THRESHOLD_1;
			case SpiderGrowthState.Juvenile:
				return GROWTH_THRESHOLD_2;
			default:
				return GROWTH_MAX;
			}
		}

		/// <summary>
		/// Whole percent of the full growth, e.g. growth 40 gives 40.
		/// </summary>
		public int GetTotalGrowthPercent()
		{
			return Mathf.FloorToInt(Mathf.Clamp01(growth / GROWTH_MAX) * 100f);
		}

		/// <summary>
		/// Whole percent through the current stage: a juvenile at growth 40 is (40 - 25) / 35 = 42%.
		/// </summary>
		public int GetCurrentGrowthPercent()
		{
			float start = 0f;
			float end = _GrowthForNextMolt();
			if (growthState == SpiderGrowthState.Juvenile)
			{
				start = GROWTH_THRESHOLD_1;
			}
			else if (growthState == SpiderGrowthState.Adult)
			{
				return 100;
			}
			return Mathf.FloorToInt(Mathf.Clamp01((growth - start) / (end - start)) * 100f);
		}

		/// <summary>
		/// Life stage 1 (spiderling) to 3 (adult); 0 before the spiderling stage.
		/// </summary>
		public int GetGrowthStageInt()
		{
			switch (growthState)
			{
			case SpiderGrowthState.Spiderling:
				return 1;
			case SpiderGrowthState.Juvenile:
				return 2;
			case SpiderGrowthState.Adult:
				return 3;
			default:
				return 0;
			}
		}

		public void ForceCompleteEatingTimer()
		{
			if (eatingTimer != null)
			{
				eatingTimer.ForceCountdownComplete();
			}
		}

		/// <summary>
		/// A food bought early with gems stays unlocked for this spider whatever the level.
		/// </summary>
		public void NoteEarlyFoodUnlock(string food)
		{
			if (!earlyUnlockedFood.Contains(food))
			{
				earlyUnlockedFood.Add(food);
			}
		}
	}
	
	/// <summary>
	/// Linear search that ignores case; returns the first match, or null if the species has no
	/// saved data.
	/// </summary>
	public static SpiderUnlockData GetUnlockedData(string species)
	{
		foreach (SpiderUnlockData unlockedData in unlockedSpiders)
		{
			if (unlockedData.spider.Equals(species, StringComparison.OrdinalIgnoreCase))
			{
				return unlockedData;
			}
		}
		
		return null;
	}
	
	public static List<SpiderUnlockData> unlockedSpiders = new List<SpiderUnlockData>();
	
	#region Unlock minimums
	
	/// <summary>
	/// Parameters for the unlock cost curve.
	/// </summary>
	public const int 	COST_Y_STRETCH       	= 1000;
	public const float 	COST_RATE_OF_CHANGE  	= 1.2f;
	public const int 	COST_Y_INTERCEPT     	= 1000;
	public const int 	COST_BASE_OFFSET     	= 336;
	public const float 	COST_SCALAR          	= 0.175f;
	
	#endregion

	#endregion
	
	#region Methods
	
	public const string INFO_TOTAL          = "TotalInfoPurchased";
	public const string FILENAME            = "unlockedData.xml";
	public const string TEMP_FILENAME       = "unlockedDataTemp.xml";
	public const string OLD_UNLOCK_XML_FILENAME = FILENAME;

	/// <summary>
	/// The toy-box spider: only a scan of its box buys it, never the level or a spider pack.
	/// </summary>
	private const string TRU_SPIDER         = "ToySpider";
	/// <summary>
	/// Gems per level still missing to unlock a spider early.
	/// </summary>
	private const int    EARLY_UNLOCK_GEMS_PER_LEVEL = 3;
	private const string PREMIUM_PRICE_PREFIX = "pr";
	public const int    SAVE_FILE_COUNT     = 2;

	private static bool _didUnlockNewSpiders = false;
	public static bool allSpidersLoaded { get; private set; }
	public static int numSpiders = 1;

	public static string firstSpiderSpecies { get; private set; }
	public static string secondSpiderSpecies { get; private set; }

	public static bool DidUnlockNewSpiders
	{
		get { return _didUnlockNewSpiders; }
	}

	#region Catalogue

	/// <summary>
	/// Reads the species catalogue once (Resources "Spiders/&lt;species&gt;/Info", in spiderOrder),
	/// takes the loaded save's spiders (new ones for any species it lacks) and applies the level
	/// requirements. Safe to call again: later calls only refresh the lock states.
	/// </summary>
	public static void LoadAllSpiderFiles()
	{
		if (!allSpidersLoaded)
		{
			_LoadCatalogue();
		}

		if (unlockedSpiders.Count == 0 && GoalDataController.gameData != null && GoalDataController.gameData.spiders != null)
		{
			unlockedSpiders = GoalDataController.gameData.spiders;
		}
		else if (unlockedSpiders.Count == 0 && GameDataController.gameData != null && GameDataController.gameData.spiders != null)
		{
			unlockedSpiders = GameDataController.gameData.spiders;
		}

		List<SpiderUnlockData> fresh = null;
		foreach (string species in spiderOrder)
		{
			if (GetUnlockedData(species) == null)
			{
				if (fresh == null)
				{
					fresh = GenerateNewData();
				}
				SpiderUnlockData data = fresh.Find(d => d.spider.Equals(species, StringComparison.OrdinalIgnoreCase));
				if (data != null)
				{
					unlockedSpiders.Add(data);
				}
			}
		}

		UpdateXPRequirements();
	}

	private static void _LoadCatalogue()
	{
		spiderList = new List<SpiderInfo>();
		int storeIndex = 1;
		foreach (string species in spiderOrder)
		{
			TextAsset asset = Resources.Load("Spiders/" + species + "/Info", typeof(TextAsset)) as TextAsset;
			if (asset == null)
			{
				Debug.LogWarning("No spider info for " + species);
				continue;
			}

			SpiderInfo info = _ToSpiderInfo(JsonUtility.FromJson<global::SpiderInfo>(asset.text), storeIndex);
			spiderList.Add(info);
			if (!species.Equals(TRU_SPIDER, StringComparison.OrdinalIgnoreCase))
			{
				storeIndex++;
			}
		}

		firstSpiderSpecies = spiderOrder[0];
		secondSpiderSpecies = spiderOrder[1];
		allSpidersLoaded = true;

		if (FoodDatabase.foodLoaded && !FoodDatabase.gotUnlockLevels)
		{
			FoodDatabase.GetDataFromSpiders(spiderList);
		}
	}

	/// <summary>
	/// Premium spiders keep their gem price from the info ("pr" + gems); the others cost coins on
	/// the store curve: floor((1000 * 1.2^(index - 3) - 1000) * 0.175) + 336, so index 3 costs 336.
	/// </summary>
	private static SpiderInfo _ToSpiderInfo(global::SpiderInfo source, int storeIndex)
	{
		SpiderInfo info = new SpiderInfo();
		info.species            = source.species;
		info.shortName          = source.shortName;
		info.displayType        = source.displayType;
		info.storeIndex         = storeIndex;
		info.price              = source.isSpecial
			? PREMIUM_PRICE_PREFIX + source.price
			: (Mathf.FloorToInt((COST_Y_STRETCH * Mathf.Pow(COST_RATE_OF_CHANGE, storeIndex - 3) - COST_Y_INTERCEPT) * COST_SCALAR) + COST_BASE_OFFSET).ToString();
		info.xpLevelLock        = source.xpLevel;
		info.hideIfLocked       = source.hideIfLocked;
		DateTime date;
		info.dateRequirement    = DateTime.TryParse(source.date, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date) ? date : DateTime.MinValue;
		info.description        = source.description;
		info.infoColour         = source.infoColour;
		info.latinMain          = source.latinMain;
		info.latinDetail        = source.latinDetail;
		info.latinColour        = source.latinColour;
		info.originMain         = source.originMain;
		info.originText         = source.originText;
		info.originDetail       = source.originDetail != null ? string.Join(",", Array.ConvertAll(source.originDetail, v => v.ToString())) : string.Empty;
		info.originColour       = source.originColour;
		info.habitatMain        = source.habitatMain;
		info.habitatDetail      = source.habitatDetail;
		info.habitatColour      = source.habitatColour;
		info.habitatImage       = source.habitatImage;
		info.sizeMain           = source.sizeMain;
		info.sizeDetail         = source.sizeDetail;
		info.sizeColour         = source.sizeColour;
		info.temperamentMain    = source.temperamentMain;
		info.temperamentDetail  = source.temperamentDetail;
		info.temperamentColour  = source.temperamentColour;
		info.temperamentSpeed   = source.temperamentSpeed;
		info.temperamentAggro   = source.temperamentAggro;
		info.temperamentVenom   = source.temperamentVenom;
		info.initLifeStage      = source.initLifeStage;
		info.infoUnlockReward   = Rewards.m_INFO_UNLOCK_REWARD;
		if (source.temperatureRange != null && source.temperatureRange.Length >= 2)
		{
			info.temperatureRange = new Vector2(source.temperatureRange[0], source.temperatureRange[1]);
		}
		if (source.humidityRange != null && source.humidityRange.Length >= 2)
		{
			info.humidityRange = new Vector2(source.humidityRange[0], source.humidityRange[1]);
		}

		// FoodUnlocks holds "food|level" entries separated by commas.
		List<string> foodNames = new List<string>();
		List<int> foodLevels = new List<int>();
		if (!string.IsNullOrEmpty(source.FoodUnlocks))
		{
			foreach (string entry in source.FoodUnlocks.Split(','))
			{
				string[] parts = entry.Trim().Split('|');
				if (parts.Length == 2)
				{
					foodNames.Add(parts[0]);
					foodLevels.Add(int.Parse(parts[1]));
				}
			}
		}
		info.foodNames = foodNames.ToArray();
		info.foodLevels = foodLevels.ToArray();
		return info;
	}

	public static SpiderInfo GetSpiderInfo(string species)
	{
		if (!allSpidersLoaded)
		{
			_LoadCatalogue();
		}
		foreach (SpiderInfo info in spiderList)
		{
			if (info.species.Equals(species, StringComparison.OrdinalIgnoreCase))
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// A new game's spiders, one per catalogued species: the first spider is the free gift, the
	/// others wait for their level (hidden or coming soon where the info says so), and the toy-box
	/// spider stays hidden until its box is scanned.
	/// </summary>
	public static List<SpiderUnlockData> GenerateNewData()
	{
		if (!allSpidersLoaded)
		{
			_LoadCatalogue();
		}

		List<SpiderUnlockData> spiders = new List<SpiderUnlockData>();
		foreach (SpiderInfo info in spiderList)
		{
			SpiderUnlockData data = new SpiderUnlockData();
			data.spider         = info.species;
			data.shortName      = info.shortName;
			data.unlockLevel    = info.xpLevelLock;
			data.isPremium      = info.price.StartsWith(PREMIUM_PRICE_PREFIX);

			switch (info.initLifeStage)
			{
			case 1:
				data.growthState = SpiderGrowthState.Spiderling;
				data.growth = 0f;
				break;
			case 2:
				data.growthState = SpiderGrowthState.Juvenile;
				data.growth = GROWTH_THRESHOLD_1;
				break;
			default:
				data.growthState = SpiderGrowthState.Adult;
				data.growth = GROWTH_MAX;
				break;
			}

			if (info.species.Equals(firstSpiderSpecies, StringComparison.OrdinalIgnoreCase))
			{
				data.lockState = SpiderLockState.Purchased;
			}
			else if (info.species.Equals(TRU_SPIDER, StringComparison.OrdinalIgnoreCase) || info.hideIfLocked)
			{
				data.lockState = SpiderLockState.Hidden;
			}
			else if (info.dateRequirement > DateTime.Now)
			{
				data.lockState = SpiderLockState.ComingSoon;
			}
			else
			{
				data.lockState = SpiderLockState.Locked;
			}

			data.ResetDailyRewards();
			spiders.Add(data);
		}
		return spiders;
	}

	#endregion

	#region Lock states

	/// <summary>
	/// Opens every spider whose level and date requirements are now met, marking it as newly
	/// unlocked for the roster. The toy-box spider is left alone.
	/// </summary>
	public static void UpdateXPRequirements()
	{
		int level = Player.instance.currentXPLevel;
		foreach (SpiderUnlockData data in unlockedSpiders)
		{
			if (data.spider.Equals(TRU_SPIDER, StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}

			SpiderInfo info = GetSpiderInfo(data.spider);
			bool dateReached = info == null || info.dateRequirement <= DateTime.Now;
			if (data.lockState == SpiderLockState.ComingSoon && dateReached)
			{
				data.lockState = SpiderLockState.Locked;
			}

			if ((data.lockState == SpiderLockState.Locked || data.lockState == SpiderLockState.Hidden)
				&& dateReached && level >= data.unlockLevel)
			{
				data.lockState = SpiderLockState.Available;
				data.hasJustUnlocked = true;
				_didUnlockNewSpiders = true;
			}
		}
	}

	/// <summary>
	/// Takes a SpiderLockState name, e.g. "Purchased"; unknown spiders and names are ignored.
	/// </summary>
	public static void SetSpiderLockState(string species, string state)
	{
		SpiderUnlockData data = GetUnlockedData(species);
		if (data == null)
		{
			Debug.LogWarning("SetSpiderLockState: no spider " + species);
			return;
		}

		try
		{
			data.lockState = (SpiderLockState)Enum.Parse(typeof(SpiderLockState), state, true);
		}
		catch (ArgumentException)
		{
			Debug.LogWarning("SetSpiderLockState: no lock state " + state);
		}
	}

	/// <summary>
	/// A bought spider is unlocked when its habitat first loads; other states are left as they
	/// are, so a spider that was not bought never opens here.
	/// </summary>
	public static void UnlockSpider(string species)
	{
		SpiderUnlockData data = GetUnlockedData(species);
		if (data != null && data.lockState == SpiderLockState.Purchased)
		{
			data.lockState = SpiderLockState.Unlocked;
			SpidersAchievements.SetSpiderCount(unlockedSpiders.Count(d => d.lockState == SpiderLockState.Unlocked));
		}
	}

	/// <summary>
	/// The spider pack: every spider not yet owned is bought, whatever its level. The toy-box
	/// spider still needs its box.
	/// </summary>
	public static void PurchaseAllSpiders()
	{
		foreach (SpiderUnlockData data in unlockedSpiders)
		{
			if (!data.spider.Equals(TRU_SPIDER, StringComparison.OrdinalIgnoreCase)
				&& data.lockState != SpiderLockState.Purchased && data.lockState != SpiderLockState.Unlocked)
			{
				data.lockState = SpiderLockState.Purchased;
			}
		}
	}

	public static void UnlockAllSpiders()
	{
		foreach (SpiderUnlockData data in unlockedSpiders)
		{
			data.lockState = SpiderLockState.Unlocked;
		}
	}

	/// <summary>
	/// Puts every spider but the two tutorial ones back behind its requirements.
	/// </summary>
	public static void LockAllPostTutorialSpiders()
	{
		foreach (SpiderUnlockData data in unlockedSpiders)
		{
			if (!data.spider.Equals(firstSpiderSpecies, StringComparison.OrdinalIgnoreCase)
				&& !data.spider.Equals(secondSpiderSpecies, StringComparison.OrdinalIgnoreCase))
			{
				data.lockState = data.spider.Equals(TRU_SPIDER, StringComparison.OrdinalIgnoreCase) ? SpiderLockState.Hidden : SpiderLockState.Locked;
			}
		}
	}

	public static bool IsSpiderPremium(string species)
	{
		SpiderUnlockData data = GetUnlockedData(species);
		return data != null && data.isPremium;
	}

	/// <summary>
	/// The sale price, rounded down: 250 at a 0.25 discount is "187". The "pr" mark of a gem
	/// price is not part of it.
	/// </summary>
	public static string GetDiscountPrice(string species, float discount)
	{
		SpiderInfo info = GetSpiderInfo(species);
		if (info == null)
		{
			return "0";
		}
		int price = int.Parse(info.price.Replace(PREMIUM_PRICE_PREFIX, string.Empty));
		return Mathf.FloorToInt(price * (1f - discount)).ToString();
	}

	/// <summary>
	/// The roster for the main menu: one "species|name|price|premium|lockState|unlockLevel|
	/// earlyUnlockGems" entry per spider, joined with '*'. Premium is YES or NO; the early-unlock
	/// price is 3 gems per level still missing.
	/// </summary>
	public static string GetMainMenuSpiderData()
	{
		int level = Player.instance.currentXPLevel;
		List<string> entries = new List<string>();
		foreach (SpiderUnlockData data in unlockedSpiders)
		{
			SpiderInfo info = GetSpiderInfo(data.spider);
			string price = info != null ? info.price.Replace(PREMIUM_PRICE_PREFIX, string.Empty) : "0";
			entries.Add(data.spider + "|" + data.GetDisplayName() + "|" + price + "|" + (data.isPremium ? "YES" : "NO") + "|"
				+ data.lockState + "|" + data.unlockLevel + "|" + Mathf.Max(0, EARLY_UNLOCK_GEMS_PER_LEVEL * (data.unlockLevel - level)));
		}
		return string.Join("*", entries.ToArray());
	}

	/// <summary>
	/// Spiders opened since the roster was last shown, joined with '|'.
	/// </summary>
	public static string GetNewUnlocksString()
	{
		return string.Join("|", unlockedSpiders.Where(d => d.hasJustUnlocked).Select(d => d.spider).ToArray());
	}

	public static void ClearNewlyUnlockedFlags()
	{
		foreach (SpiderUnlockData data in unlockedSpiders)
		{
			data.hasJustUnlocked = false;
		}
		_didUnlockNewSpiders = false;
	}

	#endregion

	#region Active spider

	/// <summary>
	/// Makes the species the one shown in the habitat: its info, saved data and asset bundle.
	/// </summary>
	public static void LoadActiveSpider(string species)
	{
		if (!allSpidersLoaded)
		{
			LoadAllSpiderFiles();
		}

		activeSpiderSpecies = species;
		activeSpiderInfo = GetSpiderInfo(species);
		activeUnlockData = GetUnlockedData(species);

		activeDataBundle = Resources.Load<SpiderDataBundle>("Spiders/" + species + "/SpiderDataBundle");
		if (activeDataBundle == null)
		{
			activeDataBundle = Resources.Load<SpiderDataBundle>("Spiders/Debug/SpiderDataBundle");
		}
		// Callers identify the spider by the bundle's name.
		activeDataBundle.name = species;
	}

	/// <summary>
	/// No spider is shown: clears the active species, info, data and bundle.
	/// </summary>
	public static void ClearAllData()
	{
		activeSpiderSpecies = string.Empty;
		activeSpiderInfo = null;
		activeUnlockData = null;
		activeDataBundle = null;
	}

	public static bool IsFirstSpider()
	{
		return !string.IsNullOrEmpty(activeSpiderSpecies) && activeSpiderSpecies.Equals(firstSpiderSpecies, StringComparison.OrdinalIgnoreCase);
	}

	public static bool IsSecondSpider()
	{
		return !string.IsNullOrEmpty(activeSpiderSpecies) && activeSpiderSpecies.Equals(secondSpiderSpecies, StringComparison.OrdinalIgnoreCase);
	}

	public static void SetFirstDeliveryFalse()
	{
		if (activeUnlockData != null)
		{
			activeUnlockData.firstTimeDelivery = false;
		}
	}

	public static void MarkActiveRewardCollected()
	{
		if (activeUnlockData != null)
		{
			activeUnlockData.hasCollectedReward = true;
		}
	}

	/// <summary>
	/// Opens one info page ("habitat", "latin", "temperament", "size" or "origin") of the active
	/// spider and counts it towards the player's info total and its achievements.
	/// </summary>
	public static void UnlockInformation(string page)
	{
		if (activeUnlockData == null || activeUnlockData.unlockedInfo.Contains(page))
		{
			return;
		}

		activeUnlockData.unlockedInfo.Add(page);

		int total = Mathf.Max(0, Player.instance.data.GetInt(INFO_TOTAL)) + 1;
		Player.instance.data.SetData(INFO_TOTAL, total);
		SpidersAchievements.SetInfoPurchase(total);
	}

	#endregion

	#region SaveLoad
	
	/// <summary>
	/// Loads the unlock save as an array. Extra types are passed so the serializer knows the nested
	/// types. Returns Succeeded only if the object loads with a matching checksum.
	/// </summary>
	public static GoalDataController.IOStatusCode ValidateFile(string file, string expectedChecksum)
	{
		GoalDataController.IOStatusCode iosc = GoalDataController.IOStatusCode.Unknown;
		System.Type[] extraTypes = new System.Type[]{typeof(SpiderUnlockData), typeof(SpiderLockState), typeof(DecayingAttribute)};
		object o = GoalDataController.RSPLoadFile<SpiderUnlockData[]>(file, expectedChecksum, out iosc, extraTypes);

		if (o != null && iosc == GoalDataController.IOStatusCode.Succeeded)
		{
			List<SpiderUnlockData> unlocks = new List<SpiderUnlockData>(o as SpiderUnlockData[]);

			if (unlocks == null)
			{
				return GoalDataController.IOStatusCode.FailedIntegrity;
			}

			return GoalDataController.IOStatusCode.Succeeded;
		}

		return iosc;
	}
	
	#endregion
	#endregion
}
