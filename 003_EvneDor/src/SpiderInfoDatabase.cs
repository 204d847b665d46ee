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
			
			// Takes the next value of the static counter and increments it, so each new instance,
			// including ones made while deserializing, gets a different number within a session.
			spiderNum = numSpiders++;
		}

		public TickTimer eatingTimer;
		public TickTimer moltingTimer;
		public TickTimer screenDirtTimer;
		public string activeFoodName;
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
