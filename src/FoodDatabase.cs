/*
 * Holds an in-memory catalogue of foods loaded from a CSV resource and links each food to the
 * spiders that eat it and the XP level at which it unlocks. LoadAllFoodData fills the list, and if
 * the spider database is already loaded it calls GetDataFromSpiders to attach unlock entries.
 * GetFoodForSpider builds a delimited string of up to three of a spider's foods, ordered by unlock
 * level. Other lookups return cost, lock state or the spider whose food unlocks at a given level,
 * and level-up handling activates goals for newly unlocked foods.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FoodDatabase
{
	public class Food
	{
		public string foodType;
		public bool forceLock;
		public int cost;
		public int secondsToEat;
		public List<FoodUnlockData> unlocks = new List<FoodUnlockData>();
		
		/// <summary>
		/// Shared side channel: IsForSpider writes the matched unlock level here and
		/// GetFoodForSpider reads it straight after each call.
		/// </summary>
		static public int lastCheckedUnlockLevel = -1;

		public Food(string fType, bool fLock, int fCost, int fEatTime)
		{
			foodType = fType;
			cost = fCost;
			secondsToEat = fEatTime;
			forceLock = fLock;
		}
		
		/// <summary>
		/// Returns e.g. "Fly|12|False|4|5" for a spider listed in unlocks, or an empty string if
		/// the spider is not listed. A player below the unlock level gets a locked result unless
		/// the spider's early-unlocked food list contains this food type.
		/// </summary>
		public string IsForSpider(string spider)
		{
			foreach (FoodUnlockData sp in unlocks)
			{
				if (sp.spider.Equals(spider, StringComparison.OrdinalIgnoreCase))
				{
					bool forceLock = Player.instance.currentXPLevel < sp.level;
					
					if (forceLock)
					{
						SpiderInfoDatabase.SpiderUnlockData unlockData = SpiderInfoDatabase.GetUnlockedData(spider);
						if (unlockData != null && unlockData.earlyUnlockedFood.Contains(foodType))
						{
							forceLock = false;
						}
					}
					
					// Format: FOODTYPE, COST, LOCKSTATUS, UNLOCKLEVEL, SCRATCHES
					lastCheckedUnlockLevel = sp.level;
					// Lock status is true whenever the food's own forceLock field is set;
					// otherwise it is the level-based local result. The last field is always 5.
					return( foodType + "|" + cost + "|" + (this.forceLock ? true : forceLock) + "|" + sp.level + "|" + 5);
				}
			}
			return(string.Empty);
		}
		
		public int GetUnlockLevelForSpider(string spider)
		{
			foreach (FoodUnlockData sp in unlocks)
			{
				if (sp.spider.Equals(spider, StringComparison.OrdinalIgnoreCase))
				{
					return(sp.level);
				}
			}
			// -1 signals that the spider has no unlock entry for this food.
			return(-1);
		}
	}
	
	public class FoodUnlockData
	{
		public string spider;
		public int level;
	
		public FoodUnlockData(string spiderSpecies, int unlockLevel)
		{
			spider = spiderSpecies;
			level = unlockLevel;
		}
	}
	
	static List<Food> _foods = new List<Food>();
	static public bool foodLoaded { get; private set; }
	
	static public bool gotUnlockLevels = false;
	
	/// <summary>
	/// Each food name a spider lists must already exist in the catalogue, because the result of
	/// GetFood is used without a null check.
	/// </summary>
	static public void GetDataFromSpiders(List<SpiderInfoDatabase.SpiderInfo> spiderInfo)
	{
		foreach (SpiderInfoDatabase.SpiderInfo SIDB in spiderInfo)
		{
			for (int f = 0; f < SIDB.foodNames.Length; f ++)
			{
				Food currentFood = GetFood(SIDB.foodNames[f]);
				
				if (currentFood.unlocks == null)
				{
					currentFood.unlocks = new List<FoodUnlockData>();
				}
				
				currentFood.unlocks.Add(new FoodUnlockData(SIDB.species, SIDB.foodLevels[f]));
			}
		}
		
		gotUnlockLevels = true;
	}
	
	static public void LoadAllFoodData()
	{
		TextAsset foodDataCSV = Resources.Load("Food2/FoodData", typeof(TextAsset)) as TextAsset;
		
		string[] foodByLine = foodDataCSV.text.Split(new char[] {'\n'} );
		// Starts at 1 to skip the header row. Trim also strips a trailing carriage return from
		// files with CRLF line endings.
		for (int i = 1; i < foodByLine.Length; i ++)
		{
			if (string.IsNullOrEmpty(foodByLine[i].Trim()))
			{
				continue;
			}
			
			string[] columnData = foodByLine[i].Trim().Split(new char[] {','});
			// Columns: food type, force-lock flag, cost, seconds to eat. A malformed value throws
			// from Parse.
			Food newFood = new Food(columnData[0], bool.Parse(columnData[1]), int.Parse(columnData[2]), int.Parse(columnData[3]));
			_foods.Add(newFood);
		}

		// Cleared so that, if spiders are not loaded yet, the flag shows that unlock links are
		// still missing.
		gotUnlockLevels = false;
		foodLoaded = true;

		if (SpiderInfoDatabase.allSpidersLoaded)
		{
			GetDataFromSpiders(SpiderInfoDatabase.spiderList);
		}
		
		Debug.Log("Food Loaded");
	}
	
	static public string GetFoodForSpider(string spider)
	{
		string spiderFood = string.Empty;

		// Select 3 - no duplicates allowed
		string[] foodResults = new string[3];
		// Unfilled slots keep level 0 and a null result, so they take part in the sort too.
		int[] foodUnlockLevels = new int[3];

		int foodsFound = 0;
		Food food = null;
		for (int f = 0; f < _foods.Count; f ++)
		{
			food = _foods[f];
			string foodResult = food.IsForSpider(spider);
			
			if (foodResult.Length > 0)
			{
				foodResults[foodsFound] = foodResult;
				foodUnlockLevels[foodsFound] = Food.lastCheckedUnlockLevel;
				foodsFound ++;
			}
			
			// Takes the first three matches in CSV order; later foods are not considered.
			if (foodsFound == 3)
			{
				break;
			}
		}

		// Sort food unlocks into ascending order
		// -----------------------------------------
		bool sorted = true;
		// Bubble sort that swaps both parallel arrays together, e.g. levels [5,2,3] become [2,3,5]
		// with their strings moving alongside.
		while (sorted)
		{
			sorted = false;
			
			for (int i = 0; i < foodUnlockLevels.Length - 1; i ++)
			{
				if (foodUnlockLevels[i] > foodUnlockLevels[i + 1])
				{
					int tempInt = foodUnlockLevels[i];
					string tempString = foodResults[i];
					
					foodUnlockLevels[i] = foodUnlockLevels[i + 1];
					foodResults[i] = foodResults[i + 1];
					
					foodUnlockLevels[i + 1] = tempInt;
					foodResults[i + 1] = tempString;
					
					sorted = true;
				}
			}
		}
		// -----------------------------------------
		
		for (int i = 0; i < foodResults.Length; i ++)
		{
			// Joins the entries with '*', e.g. "A|..*B|..*C|..".
			spiderFood += (spiderFood.Length > 0 ? "*" : string.Empty) + foodResults[i];
		}

		Debug.LogWarning("Food request for spider: " + spider + "\nResult: " + spiderFood);
		
		return(spiderFood);
	}

	static public int GetCost(string food)
	{
		foreach (Food foodData in _foods)
		{
			// Unlike the spider match, this name comparison is case-sensitive.
			if (foodData.foodType.Equals(food))
			{
				return foodData.cost;
			}
		}

		return(-1);
	}
	
	static public bool IsFoodForceLocked(string food)
	{
		Food foodCheck = GetFood(food);
		
		// An unknown food name is reported as locked.
		return foodCheck == null ? true : foodCheck.forceLock;
	}

	static public Food GetFood(string name)
	{
		foreach (Food food in _foods)
		{
			if (food.foodType.Equals(name))
			{
				return food;
			}
		}

		return null;
	}
	
	static public void UpdateLocksOnLevelUp(int fromLevel, int toLevel)
	{
		foreach (Food food in _foods)
		{
			foreach (FoodUnlockData unlock in food.unlocks)
			{
				// The half-open range (fromLevel, toLevel] means a jump from 3 to 5 fires for
				// unlock levels 4 and 5 but not 3.
				if (unlock.level <= toLevel && unlock.level > fromLevel)
				{
					GoalSystem.instance.ActivateFirstGoalWithObjectiveName("CLEAR_" + food.foodType);
				}
			}
		}
		// Need to force the track_spider gfx to update when new food is unlocked via level up on Track Spider screen
		if (RSPCore.currentScene == RSPCore.CurrentScene.SpiderUnlock && ScaleformMovie.instance != null)
		{
			ScaleformMovie.instance.SendFood();
		}
	}
	
	static public string GetSpiderWithNewFood(int level)
	{
		Food food = null;
		FoodUnlockData unlockData = null;
		
		for (int i = 0; i < _foods.Count; i ++)
		{
			food = _foods[i];
			
			for (int a = 0; a < food.unlocks.Count; a ++)
			{
				unlockData = food.unlocks[a];
				
				// Because levels are integers, this matches only unlockData.level == level. The
				// first food found with a known spider decides the result.
				if (unlockData.level <= level && unlockData.level > level - 1)
				{
					SpiderInfoDatabase.SpiderUnlockData spData = SpiderInfoDatabase.GetUnlockedData(unlockData.spider);
					if (spData != null)
					{
						return spData.GetDisplayName();
					}
				}
			}
		}
		return string.Empty;
	}
}
