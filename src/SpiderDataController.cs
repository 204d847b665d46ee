/*
 * Builds and maintains the spider roster: two parallel lists, per-spider save data from User and
 * static species info loaded from Resources JSON, kept at matching indices in the order of
 * m_SpiderOrder. PopulateString (or PopulateFromOld, which migrates an older save format) fills
 * both lists, applies tutorial and special-spider overrides and prices, catches up decay for the
 * time away, resets daily rewards, saves, and restarts a coroutine that applies one minute of
 * decay every 60 seconds. m_SpiderData and m_SpiderInfo hold the currently selected spider, which
 * the reward and rename methods act on. A cloud download rebuilds both lists from the stored keys.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using FFPooledAudio;
using FuzzNet;

public class SpiderDataController : SingletonMonoBehaviour<SpiderDataController>
{
	/// <summary>
	/// Price curve for non-special spiders, by 1-based store index n: floor((1000 * 1.2^(n-3) -
	/// 1000) * 0.175) + 336. For n = 3 the power term is 1000, so the price is 336; for n = 1 it is
	/// floor(-305.56 * 0.175) = -54, so the price is 282.
	/// </summary>
	private const int m_COST_Y_STRETCH = 1000;
	private const float m_COST_RATE_OF_CHANGE = 1.2f;
	private const int m_COST_Y_INTERCEPT = 1000;
	private const int m_COST_BASE_OFFSET = 336;
	private const float m_COST_SCALAR = 0.175f;

	/// <summary>
	/// Parallel to m_SpiderInfoList: entry i of each list describes the same species, and the
	/// decay, notification and unlock-price loops all depend on that alignment.
	/// </summary>
	public List<SpiderData> m_SpiderDataList;
	public List<SpiderInfo> m_SpiderInfoList;
	/// <summary>
	/// The currently selected spider, read by the award and rename methods; ShowFlashSpider sets it
	/// from a matching index in both lists.
	/// </summary>
	[HideInInspector] public SpiderData m_SpiderData;
	[HideInInspector] public SpiderInfo m_SpiderInfo;

	[SerializeField]
	Transform m_PolaroidGrid;

	/// <summary>
	/// Handle of the running DecayUpdate coroutine, kept so a later populate can stop it before
	/// starting another.
	/// </summary>
	private Coroutine m_DecayRoutine;

	/// <summary>
	/// Fixed roster order: the position decides the store index and price, and each name is the key
	/// used for the User save entry and the Resources folder. ToySpider is last, so skipping it
	/// leaves every earlier index unchanged.
	/// </summary>
	public static List<string> m_SpiderOrder = new List<string> { "MexicanRedknee", "BlueFang", "RioGrandeGold",
		"MexicanFireleg", "Pirate", "CobaltBlue", "Robot",
		"PurplePinktoe", "ChileanRose", "CostaRicanZebra", "Zombie", "IndianOrnamental",
		"GootySapphireOrnamental", "GoliathBirdEater", "GreenBottleBlue",
		"OrangeBaboon", "BlackRose", "TogoStarburst",
		"PumpkinPatch", "ToySpider"
	};

	/// <summary>
	/// In a Flash scene the spider shown is the one the movie chose (SpiderInfoDatabase's active species).
	/// </summary>
	public override void Awake()
	{
		// The lists are only populated here when a species is already active; otherwise they stay
		// as serialized until another caller populates them.
		base.Awake();
		if (!string.IsNullOrEmpty(SpiderInfoDatabase.activeSpiderSpecies))
		{
			PopulateString();
			ShowFlashSpider();
		}
	}

	/// <summary>
	/// Points at the movie's active spider (the toy spider is in the roster only once the player has it).
	/// </summary>
	public void ShowFlashSpider()
	{
		// FindIndex returns -1 when no loaded species matches, and the current selection is then
		// left as it was.
		int index = m_SpiderInfoList.FindIndex(info => info.species == SpiderInfoDatabase.activeSpiderSpecies);
		if (index >= 0)
		{
			m_SpiderData = m_SpiderDataList[index];
			m_SpiderInfo = m_SpiderInfoList[index];
		}
	}

	public void Start()
	{
		// From here on, each cloud download replaces both lists through OnCloudDataDownloaded.
		SingletonMonoBehaviour<User>.Instance.OnCloudDataDownloaded += OnCloudDataDownloaded;
	}

	/// <summary>
	/// Fills both lists and normalises each spider's save data; the steps in the loop run in order,
	/// so later steps deliberately overwrite earlier ones, such as the tutorial block replacing the
	/// computed price.
	/// </summary>
	public void PopulateString()
	{
		// The data list comes already built from User; the loop below indexes it with i, so it
		// must have an entry for each species up to the last one included.
		m_SpiderDataList = SingletonMonoBehaviour<User>.Instance.GetAllSpiderData();

		m_SpiderInfoList = new List<SpiderInfo>();

		TextAsset lSpiderInfoAsset;
		// iter is the 1-based store position; it only differs from i + 1 for a skipped ToySpider,
		// which is the last entry.
		int iter = 1;

		for (int i = 0; i < m_SpiderOrder.Count; i++)
		{
			//Skip the ToySpider if we haven't picked it up yet.
			if (m_SpiderOrder[i] == "ToySpider" && !SingletonMonoBehaviour<User>.Instance.GetBool("HasToySpider"))
			{
				continue;
			}

			lSpiderInfoAsset = (TextAsset)Resources.Load("Spiders/" + m_SpiderOrder[i] + "/Info", typeof(TextAsset));
			m_SpiderInfoList.Add(JsonUtility.FromJson<SpiderInfo>(lSpiderInfoAsset.text));
			// Indexing by i works because Add has just appended entry i.
			m_SpiderInfoList[i].SetLocalisedStrings();

			// Raises a spider that is below its species' starting stage; reaching stage 3 sets
			// experience to 100, a lower stage resets it to 0, and a stage above 3 keeps its
			// experience.
			if (m_SpiderDataList[i].m_CurrentLifeStage < m_SpiderInfoList[i].initLifeStage)
			{
				m_SpiderDataList[i].m_CurrentLifeStage = m_SpiderInfoList[i].initLifeStage;

				if (m_SpiderDataList[i].m_CurrentLifeStage == 3)
				{
					m_SpiderDataList[i].m_SpiderExp = 100;
				}
				else if (m_SpiderDataList[i].m_CurrentLifeStage < 3)
				{
					m_SpiderDataList[i].m_SpiderExp = 0;
				}
			}

			m_SpiderDataList[i].SetRewardDateFromFile();
			m_SpiderDataList[i].SetTimerLeaveFromFile();

			// Special spiders take a fixed price from their info file, unlock only once the
			// tutorial is done, and are pinned to full mood and health on every populate.
			if (m_SpiderInfoList[i].isSpecial)
			{
				m_SpiderDataList[i].m_BuyPrice = m_SpiderInfoList[i].price;
				m_SpiderDataList[i].m_IsSpecial = true;

				if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
				{
					m_SpiderDataList[i].m_IsLocked = false;
				}

				m_SpiderDataList[i].m_Mood = 100;
				m_SpiderDataList[i].m_Health = 100;
			}
			else
			{
				// Same curve as CalculateSpiderCost with n = iter.
				m_SpiderDataList[i].m_BuyPrice = Mathf.FloorToInt((((m_COST_Y_STRETCH * Mathf.Pow(m_COST_RATE_OF_CHANGE, iter - 3)) - m_COST_Y_INTERCEPT) * m_COST_SCALAR)) + m_COST_BASE_OFFSET;
				m_SpiderDataList[i].m_IsSpecial = false;
			}

			//Sets up the attributes of the fake spiders.
			//First spider in the roster (Mexican Red-knee).
			if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && iter == 1)
			{
				m_SpiderDataList[i].m_IsLocked = false;
				m_SpiderDataList[i].m_IsBought = true;
				m_SpiderDataList[i].m_Mood = 75;
				m_SpiderDataList[i].m_Health = 75;
			}
			else if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && iter == 2) //Second spider in the roster (Blue Fang)
			{
				//Set the price.
				m_SpiderDataList[i].m_BuyPrice = m_COST_BASE_OFFSET;

				//Set the Spider XP.
				m_SpiderDataList[i].m_SpiderExp = 99;

				//Setting up attributes.
				m_SpiderDataList[i].m_Mood = 80;
				m_SpiderDataList[i].m_Health = 75;
				m_SpiderDataList[i].m_Temp = 18;
				m_SpiderDataList[i].m_Humidity = 60;
				m_SpiderDataList[i].m_ScreenCondition = 14;
			}

			//Spider Wrangler calls this before the tutorial has started. This is to catch it.
			if (SingletonMonoBehaviour<User>.Instance.GetBool("SpiderWrangler") && SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
			{
				m_SpiderDataList[i].m_IsLocked = false;
				m_SpiderDataList[i].m_IsBought = true;
			}

			m_SpiderDataList[i].m_StoreIndex = iter;
			iter++;
		}

		// Decay for the time away runs before the save, so the stored values already include it;
		// the decay coroutine is restarted last so it never runs on a half-built list.
		UpdateDecayOnReturn();
		CheckSpiderRewards();

		SaveAllSpiderData();

		_RestartDecayUpdate();
	}

	/// <summary>
	/// Same build as PopulateString, but it first copies each spider's state from the older save
	/// data in GoalDataController, matched by the same index i.
	/// </summary>
	public void PopulateFromOld()
	{
		var oldSpiderData = GoalDataController.gameData.spiders;
		m_SpiderDataList = SingletonMonoBehaviour<User>.Instance.GetAllSpiderData();

		m_SpiderInfoList = new List<SpiderInfo>();

		TextAsset lSpiderInfoAsset;
		int iter = 1;

		for (int i = 0; i < m_SpiderOrder.Count; i++)
		{
			Debug.Log(i);
			//Skip the ToySpider if we haven't picked it up yet.
			if (m_SpiderOrder[i] == "ToySpider" && !SingletonMonoBehaviour<User>.Instance.GetBool("HasToySpider"))
			{
				continue;
			}

			lSpiderInfoAsset = (TextAsset)Resources.Load("Spiders/" + m_SpiderOrder[i] + "/Info", typeof(TextAsset));
			m_SpiderInfoList.Add(JsonUtility.FromJson<SpiderInfo>(lSpiderInfoAsset.text));

			try {
				// The old growth state is zero-based; adding 1 and clamping puts the life stage
				// into 1 to 3, e.g. an old state of 5 becomes stage 3 and -2 becomes stage 1.
				if ((int)oldSpiderData[i].growthState + 1 < 4
					&& (int)oldSpiderData[i].growthState + 1 > 0)
				{
					m_SpiderDataList[i].m_CurrentLifeStage = (int)oldSpiderData[i].growthState + 1;
				}
				else if ((int)oldSpiderData[i].growthState + 1 > 3)
				{
					m_SpiderDataList[i].m_CurrentLifeStage = 3;
				}
				else if ((int)oldSpiderData[i].growthState + 1 < 1)
				{
					m_SpiderDataList[i].m_CurrentLifeStage = 1;
				}

				m_SpiderDataList[i].m_FirstTimeDelivery = oldSpiderData[i].firstTimeDelivery;
				m_SpiderDataList[i].m_IsMolting = oldSpiderData[i].isMolting;
				m_SpiderDataList[i].m_IsSpecial = oldSpiderData[i].isPremium;
				m_SpiderDataList[i].m_LastRewardString = null;
				m_SpiderDataList[i].m_MaxTemp = 50f;
				m_SpiderDataList[i].m_MinTemp = 0f;

				// Old attributes are fractions; they are clamped to 0..1 and scaled to 0..100,
				// e.g. 0.8 becomes 80.
				m_SpiderDataList[i].m_Health = Mathf.Clamp01(oldSpiderData[i].newHealth.GetValue()) * 100f;

				m_SpiderDataList[i].m_Humidity = Mathf.Clamp01(oldSpiderData[i].newHumidity.GetValue()) * 100f;
				m_SpiderDataList[i].m_Mood = Mathf.Clamp01(oldSpiderData[i].newHappiness.GetValue()) * 100f;
				// Old screen goo is scaled by a quarter before clamping, so a goo of 2 becomes a
				// screen condition of 50 and 4 or more becomes 100.
				m_SpiderDataList[i].m_ScreenCondition = Mathf.Clamp01((oldSpiderData[i].screenGoo * 0.25f)) * 100f;

				// The old temperature is a position within the species' range, e.g. a range of 20
				// to 30 with 0.5 gives 25.
				m_SpiderDataList[i].m_Temp = m_SpiderInfoList[i].temperatureRange[0] + ((m_SpiderInfoList[i].temperatureRange[1] - m_SpiderInfoList[i].temperatureRange[0]) * oldSpiderData[i].temperature);

				m_SpiderDataList[i].m_SpiderNickname = oldSpiderData[i].nickname;

				m_SpiderDataList[i].m_TimerCountdown = 0f;

				m_SpiderDataList[i].m_DescriptionCheck = (oldSpiderData[i].unlockedInfo.Contains("latin")) ? true : false;
				m_SpiderDataList[i].m_HabitatCheck = (oldSpiderData[i].unlockedInfo.Contains("habitat")) ? true : false;
				m_SpiderDataList[i].m_OriginCheck = (oldSpiderData[i].unlockedInfo.Contains("origin")) ? true : false;
				m_SpiderDataList[i].m_SizeCheck = (oldSpiderData[i].unlockedInfo.Contains("size")) ? true : false;
				m_SpiderDataList[i].m_TemperamentCheck = (oldSpiderData[i].unlockedInfo.Contains("temperament")) ? true : false;

				if (oldSpiderData[i].eatingTimer != null)
				{
					m_SpiderDataList[i].m_IsFeeding = (oldSpiderData[i].eatingTimer.countdownTicks > 0) ? true : false;
				}
				if (oldSpiderData[i].foodDebris.Count != 0)
				{
					m_SpiderDataList[i].m_FoodID = oldSpiderData[i].foodDebris[0].id;
					m_SpiderDataList[i].m_FoodName = oldSpiderData[i].foodDebris[0].food;
					m_SpiderDataList[i].m_FoodPos = oldSpiderData[i].foodDebris[0].position;
					m_SpiderDataList[i].m_FoodRot = oldSpiderData[i].foodDebris[0].rotation;
				}
				SpiderInfoDatabase.SpiderLockState state = oldSpiderData[i].lockState;

				// The three flags are cleared first, then exactly one is set by the old lock
				// state; a state matching none of the three leaves all false.
				m_SpiderDataList[i].m_IsOpened = false;
				m_SpiderDataList[i].m_IsLocked = false;
				m_SpiderDataList[i].m_IsBought = false;
				if (state == SpiderInfoDatabase.SpiderLockState.Locked)
				{
					m_SpiderDataList[i].m_IsLocked = true;
				}

				if (state == SpiderInfoDatabase.SpiderLockState.Purchased)
				{
					m_SpiderDataList[i].m_IsBought = true;
				}

				if (state == SpiderInfoDatabase.SpiderLockState.Unlocked)
				{
					m_SpiderDataList[i].m_IsOpened = true;
				}
			}
			catch (UnityException e)
			{
				Debug.Log(e.Message);
			}

			m_SpiderInfoList[i].SetLocalisedStrings();

			if (m_SpiderDataList[i].m_CurrentLifeStage < m_SpiderInfoList[i].initLifeStage)
			{
				m_SpiderDataList[i].m_CurrentLifeStage = m_SpiderInfoList[i].initLifeStage;

				if (m_SpiderDataList[i].m_CurrentLifeStage == 3)
				{
					m_SpiderDataList[i].m_SpiderExp = 100;
				}
				else if (m_SpiderDataList[i].m_CurrentLifeStage < 3)
				{
					// Experience for a migrated spider below stage 3 comes from the old growth
					// value through GetCurrentGrowthPercent, truncated to int by the cast.
					m_SpiderDataList[i].m_SpiderExp = (int)GetCurrentGrowthPercent(oldSpiderData[i].growth);
				}
			}

			m_SpiderDataList[i].SetRewardDateFromFile();
			m_SpiderDataList[i].SetTimerLeaveFromFile();

			if (m_SpiderInfoList[i].isSpecial)
			{
				m_SpiderDataList[i].m_BuyPrice = m_SpiderInfoList[i].price;
				m_SpiderDataList[i].m_IsSpecial = true;

				if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
				{
					m_SpiderDataList[i].m_IsLocked = false;
				}

				m_SpiderDataList[i].m_Mood = 100;
				m_SpiderDataList[i].m_Health = 100;
			}
			else
			{
				m_SpiderDataList[i].m_BuyPrice = Mathf.FloorToInt((((m_COST_Y_STRETCH * Mathf.Pow(m_COST_RATE_OF_CHANGE, iter - 3)) - m_COST_Y_INTERCEPT) * m_COST_SCALAR)) + m_COST_BASE_OFFSET;
				m_SpiderDataList[i].m_IsSpecial = false;
			}

			//Sets up the attributes of the fake spiders.
			//First spider in the roster (Mexican Red-knee).
			if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && iter == 1)
			{
				m_SpiderDataList[i].m_IsLocked = false;
				m_SpiderDataList[i].m_IsBought = true;
				m_SpiderDataList[i].m_Mood = 75;
				m_SpiderDataList[i].m_Health = 75;
			}
			else if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && iter == 2) //Second spider in the roster (Blue Fang)
			{
				//Set the price.
				m_SpiderDataList[i].m_BuyPrice = m_COST_BASE_OFFSET;

				//Set the Spider XP.
				m_SpiderDataList[i].m_SpiderExp = 99;

				//Setting up attributes.
				m_SpiderDataList[i].m_Mood = 80;
				m_SpiderDataList[i].m_Health = 75;
				m_SpiderDataList[i].m_Temp = 18;
				m_SpiderDataList[i].m_Humidity = 60;
				m_SpiderDataList[i].m_ScreenCondition = 14;
			}

			//Spider Wrangler calls this before the tutorial has started. This is to catch it.
			if (SingletonMonoBehaviour<User>.Instance.GetBool("SpiderWrangler") && SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
			{
				m_SpiderDataList[i].m_IsLocked = false;
				m_SpiderDataList[i].m_IsBought = true;
			}

			m_SpiderDataList[i].m_StoreIndex = iter;
			iter++;
		}

		// Same closing sequence as PopulateString: catch-up decay, reward reset, save, restart of
		// the decay coroutine.
		UpdateDecayOnReturn();
		CheckSpiderRewards();

		SaveAllSpiderData();

		_RestartDecayUpdate();
	}

	/// <summary>
	/// Starts the decay coroutine, stopping the one a previous populate started.
	/// </summary>
	private void _RestartDecayUpdate()
	{
		// Stopping the old routine first keeps a single DecayUpdate running, so decay is not
		// applied twice per minute.
		if (m_DecayRoutine != null)
		{
			StopCoroutine(m_DecayRoutine);
		}
		m_DecayRoutine = StartCoroutine(DecayUpdate());
	}

	//This function initialzes all spiders.
	public void OnCloudDataDownloaded()
	{
		// Rebuilds both lists only for species that have a saved key, appending data and info
		// together so their indices stay matched; unlike the populate methods it neither saves nor
		// restarts the decay routine.
		m_SpiderDataList.Clear();
		m_SpiderDataList = new List<SpiderData>();
		m_SpiderInfoList = new List<SpiderInfo>();

		for (int i = 0; i < m_SpiderOrder.Count; i++)
		{
			if (SingletonMonoBehaviour<User>.Instance.HasKey(m_SpiderOrder[i]))
			{
				m_SpiderDataList.Add(JsonUtility.FromJson<SpiderData>(SingletonMonoBehaviour<User>.Instance.GetSpidersData(m_SpiderOrder[i])));
				m_SpiderDataList[m_SpiderDataList.Count - 1].SetTimerLeaveFromFile();
				m_SpiderDataList[m_SpiderDataList.Count - 1].SetRewardDateFromFile();

				TextAsset lSpiderInfoAsset = (TextAsset)Resources.Load("Spiders/" + m_SpiderOrder[i] + "/Info", typeof(TextAsset));
				m_SpiderInfoList.Add(JsonUtility.FromJson<SpiderInfo>(lSpiderInfoAsset.text));
				m_SpiderInfoList[m_SpiderInfoList.Count - 1].SetLocalisedStrings();
			}
		}

		UpdateDecayOnReturn();
	}

	/// <summary>
	/// Price for a 1-based store index; e.g. index 1 gives 282 and index 3 gives 336 (see the
	/// constants).
	/// </summary>
	public int CalculateSpiderCost(int lStoreIndex)
	{
		return Mathf.FloorToInt((((m_COST_Y_STRETCH * Mathf.Pow(m_COST_RATE_OF_CHANGE, lStoreIndex - 3)) - m_COST_Y_INTERCEPT) * m_COST_SCALAR)) + m_COST_BASE_OFFSET;
	}

	/// <summary>
	/// Saves Spider Data to PF in the form of a JSON extenstion of the SpiderData script.
	/// </summary>
	public void SaveAllSpiderData()
	{
		// The save itself is done by User; this only skips it before the list exists.
		if (m_SpiderDataList != null)
		{
			SingletonMonoBehaviour<User>.Instance.SaveAllSpiderData();
		}
	}

	/// <summary>
	/// Resets the data models in the PF.
	/// </summary>
	public void ResetSpiderData()
	{
		// Deletes each species' saved key and then rebuilds from scratch through PopulateString,
		// which reapplies the tutorial and special-spider rules.
		m_SpiderDataList.Clear();
		m_SpiderInfoList.Clear();

		for (int i = 0; i < m_SpiderOrder.Count; i++)
		{
			SingletonMonoBehaviour<User>.Instance.DeleteKey(m_SpiderOrder[i]);
		}

		PopulateString();
	}

	public void UnlockSpecialSpiders()
	{
		foreach (var spider in m_SpiderDataList)
		{
			if (spider.m_IsSpecial)
			{
				spider.m_IsLocked = false;
			}
		}
	}

	/// <summary>
	/// Maps a growth value to a fraction of its current stage, with stages ending at 25, 60 and
	/// 100; e.g. 40 gives (40 - 25) / 35 = 0.43. A value of exactly 25 or 60 matches no branch and
	/// returns 100.
	/// </summary>
	public float GetCurrentGrowthPercent(float lGrowth)
	{
		float spiderling = 25;
		float juvenile = 60;
		float adult = 100;

		if (lGrowth < spiderling)
		{
			return lGrowth / spiderling;
		}
		else if (lGrowth > spiderling && lGrowth < juvenile)
		{
			return (lGrowth - spiderling) / (juvenile - spiderling);
		}
		else if (lGrowth > juvenile)
		{
			return (lGrowth - juvenile) / (adult - juvenile);
		}

		return 100;
	}

	public void CheckSpiderRewards()
	{
		for (int i = 0; i < m_SpiderDataList.Count; i++)
		{
			// Once the last reward date is at least one day before today, the three daily reward
			// counters refill to 5; the award methods count them down.
			if (DateTime.Today.Subtract(m_SpiderDataList[i].m_LastReward).TotalDays >= 1)
			{
				m_SpiderDataList[i].m_RewardLevel = 5;
				m_SpiderDataList[i].m_ARRewardLevel = 5;
				m_SpiderDataList[i].m_ARCrateStars = 5;
			}
		}
	}

	public void UpdateUnlockPrices()
	{
		for (int i = 0; i < m_SpiderDataList.Count; i++)
		{
			// Unlock price is three per level still missing, e.g. species level 10 and player
			// level 6 give 12; a player above the species level gets a negative value.
			m_SpiderDataList[i].m_UnlockPrice = 3 * (m_SpiderInfoList[i].xpLevel - SingletonMonoBehaviour<User>.Instance.GetInt("Level"));
		}
	}

	public void UnlockAllSpiders()
	{
		for (int i = 0; i < m_SpiderDataList.Count; i++)
		{
			if (m_SpiderDataList[i].m_IsBought == false)
			{
				m_SpiderDataList[i].m_IsLocked = false;
				m_SpiderDataList[i].m_IsBought = true;

				// The objective counter rises once for each spider bought here.
				GoalSystem.instance.ModifyObjectiveValue("BUY_SPIDER", 1, false, true);
			}
		}
	}

	/// <summary>
	/// Schedules a single notification for the opened spider expected to run out soonest, after
	/// cancelling every spider's pending one; nothing happens before the tutorial is complete or
	/// when the roster is empty.
	/// </summary>
	public static void CreateSpiderNotification()
	{
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList == null ||
			SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList.Count == 0 || !SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
		{
			return;
		}

		SpiderData spider = null;
		SpiderInfo info = null;
		int healthDecayTime = 0;
		int moodDecay = 0;

		for (int i = 0; i < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList.Count; i++)
		{
			NotificationHelper.CancelNotification(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_NotificationID,
				SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_StoreIndex);

			if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_IsOpened &&
				!SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_FirstTimeDelivery)
			{
				// Minutes until health and then mood reach zero at the spider's current per-minute
				// decay rate.
				int tempHealthDecayTime = SingletonMonoBehaviour<SpiderDataController>.Instance.GetDecayTimeLeft(
					SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_Health,
					SpiderAttributeData.GetNewDecayMinute(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_Temp,
						SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfoList[i].temperatureRange));
				int tempMoodDecay = SingletonMonoBehaviour<SpiderDataController>.Instance.GetDecayTimeLeft(
					SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_Mood,
					SpiderAttributeData.GetNewDecayMinute(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_Temp,
						SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfoList[i].temperatureRange));

				// The first eligible spider is always taken; a later one replaces it when its
				// health time is below both stored times, or its mood time is below both, e.g.
				// stored 120 and 90 are replaced by a spider with health 60 and mood 200.
				if (spider == null || ((tempHealthDecayTime < healthDecayTime && tempHealthDecayTime < moodDecay) ||
					(tempMoodDecay < moodDecay && tempMoodDecay < healthDecayTime)))
				{
					spider = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i];
					info = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfoList[i];
					healthDecayTime = tempHealthDecayTime;
					moodDecay = tempMoodDecay;
				}
			}
		}

		if (spider != null)
		{
			NotificationHelper.SetSpiderNotification(spider, info);
		}
	}

	/// <summary>
	/// This function takes in an attribute from a spider and increases it but will not allow it to go over 100 or 100%.
	/// </summary>
	/// <param name="lAttribute"> This is the attribute of the spider to be edited. This is pass by reference.</param>
	/// <param name="lIncrease"> The amount the attribute is to be increased. This amount cannot be larger than 100.</param>
	public void IncreaseAttributeValue(ref float lAttribute, float lIncrease)
	{
		// Caps the result at 100, e.g. 90 plus 20 gives 100; there is no lower bound, so a
		// negative increase can go below 0.
		if (lAttribute + lIncrease > 100)
		{
			lAttribute = 100;
		}
		else
		{
			lAttribute += lIncrease;
		}
	}

	public void AwardForInteraction(Vector3 position)
	{
		// Reward level runs from 5 down to 1 and indexes the Rewards tables at level - 1, so level
		// 5 reads the fifth entry.
		if (m_SpiderData.m_RewardLevel > 0)
		{
			Debug.Log("Triggering pickup burst for interaction");
			// A coin flip chooses XP or gold; the burst effect plays either way, but currency and
			// sound are only granted after the tutorial.
			if (UnityEngine.Random.value > .5f)
			{
				if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
				{
					SingletonMonoBehaviour<PlayerDataController>.Instance.AddPlayerXP(Rewards.m_ResponseXP[m_SpiderData.m_RewardLevel - 1]);
					SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("UISounds", "Sparkle");
				}
				if (PickupEmitter.instance != null)
				{
					PickupEmitter.instance.Burst(position, Pickup.PickupType.XP, m_SpiderData.m_RewardLevel);
				}
				else
				{
					Debug.LogWarning("Unable to locate PickupEmitter.instance");
				}
			}
			else
			{
				if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
				{
					SingletonMonoBehaviour<PlayerDataController>.Instance.AddCoins(Rewards.m_ResponseGold[m_SpiderData.m_RewardLevel - 1]);
					SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("UISounds", "GetCoins");
				}
				if (PickupEmitter.instance != null)
				{
					PickupEmitter.instance.Burst(position, Pickup.PickupType.Gold, m_SpiderData.m_RewardLevel);
				}
				else
				{
					Debug.LogWarning("Unable to locate PickupEmitter.instance");
				}
			}
			// Each award uses up one level and stamps today's date, which CheckSpiderRewards
			// compares on the next populate to refill the counter.
			m_SpiderData.m_RewardLevel--;
			m_SpiderData.SetRewardDate(DateTime.Today);
			SingletonMonoBehaviour<User>.Instance.SaveSpiderData();
		}
		else
		{
			Debug.Log("Unable to reward player, no more awards available for this spider today.");
		}
	}

	/// <summary>
	/// Same scheme as AwardForInteraction for the AR counter, but it does not stamp a reward date
	/// and the gold branch plays no sound.
	/// </summary>
	public void AwardForARTimeStep(Vector3 position)
	{
		if (m_SpiderData.m_ARRewardLevel > 0)
		{
			Debug.Log("Triggering pickup burst for ARTimeStep");
			if (UnityEngine.Random.value > .5f)
			{
				if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
				{
					SingletonMonoBehaviour<PlayerDataController>.Instance.AddPlayerXP(Rewards.m_TimeRewardXP[m_SpiderData.m_ARRewardLevel - 1]);
					SingletonMonoBehaviour<FFAudioPoolManager>.Instance.Play("UISounds", "Sparkle");
				}
				if (PickupEmitter.instance != null)
				{
					PickupEmitter.instance.Burst(position, Pickup.PickupType.XP, m_SpiderData.m_ARRewardLevel);
				}
				else
				{
					Debug.LogWarning("Unable to locate PickupEmitter.instance");
				}
			}
			else
			{
				if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
				{
					SingletonMonoBehaviour<PlayerDataController>.Instance.AddCoins(Rewards.m_TimeRewardGold[m_SpiderData.m_ARRewardLevel - 1]);
				}
				if (PickupEmitter.instance != null)
				{
					PickupEmitter.instance.Burst(position, Pickup.PickupType.Gold, m_SpiderData.m_ARRewardLevel);
				}
				else
				{
					Debug.LogWarning("Unable to locate PickupEmitter.instance");
				}
			}

			m_SpiderData.m_ARRewardLevel--;
			SingletonMonoBehaviour<User>.Instance.SaveSpiderData();
		}
	}

	/// <summary>
	/// NAME SPIDER CALL
	/// </summary>
	public void RenameCurrentSpider()
	{
		// The native prompt is only shown on devices; in the editor naming finishes at once with
		// the existing nickname or the species name.
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor)
		{
			NativeDialogs.Instance.ShowPromptMessageBox("Name your " + m_SpiderInfo.localSpecies, string.Empty, 18, new string[] { "Ok" }, false, (s1, s2) =>
			{
				// Input is normalised in this order: an empty entry falls back to the species
				// name, characters other than letters, digits and spaces are removed, the text is
				// cut to 18 characters, trimmed, then capitalised.
				if (string.IsNullOrEmpty(s1))
				{
					s1 = m_SpiderInfo.localSpecies;
				}
				Regex rgx = new Regex("[^a-zA-Z0-9 ]");
				s1 = rgx.Replace(s1, string.Empty);
				if (s1.Length > 18)
					s1 = s1.Substring(0, 18);
				s1 = s1.Trim();
				m_SpiderData.m_SpiderNickname = Util.CapitalizeNames(s1);
				RSPCore.instance.GenerateOrUpdateSpiderNotification();
				PostNamingFunctions();
			});
		}
		else
		{
			PostNamingFunctions();
		}
	}

	/// <summary>
	/// Finishes naming: the first naming of a delivered spider marks it opened and counts it as
	/// collected, and the first two store positions advance their tutorial goals before the game UI
	/// is restored and the data saved.
	/// </summary>
	private void PostNamingFunctions()
	{
		if (string.IsNullOrEmpty(m_SpiderData.m_SpiderNickname))
		{
			m_SpiderData.m_SpiderNickname = m_SpiderInfo.localSpecies;
		}

		if (RSPCore.useAnalytics)
		{
			SpidersMetrics.LogEventWithParameters("SpiderRenamed",
			new Dictionary<string, string>{
				{"Species", m_SpiderInfo.species},
				{"Name", m_SpiderData.m_SpiderNickname},
		});
		}

		if (m_SpiderData.m_FirstTimeDelivery)
		{
			m_SpiderData.m_FirstTimeDelivery = false;
			m_SpiderData.m_IsOpened = true;
			// The returned running total is passed to each of the three collection achievements.
			int counter = SingletonMonoBehaviour<User>.Instance.IncrementSettingCloud("SpidersCollected", 1);
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.Spiders_5, counter);
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.Spiders_10, counter);
			SingletonMonoBehaviour<FFAchievementManager>.Instance.CompleteChallenge(FFAchievement.Spiders_15, counter);
		}

		if (m_SpiderData.m_StoreIndex == 1)
		{
			GoalSystem.instance.ModifyObjectiveValue("NAME_SPIDER", 1, true, true);
		}

		if (m_SpiderData.m_StoreIndex == 2)
		{
			GoalSystem.instance.ModifyObjectiveValue("OPEN_CRATE", 1, true, true);
			GoalSystem.instance.ActivateGoalByID("TUT-RevealARSpider");
			GoalSystem.instance.ActivateGoalsWithObjectiveName("MOLTFULL_BlueFang");
		}

		SingletonMonoBehaviour<UI>.Instance.CurrencyButton.gameObject.SetActive(true);
		SingletonMonoBehaviour<UI>.Instance.MenuBar.gameObject.SetActive(true);
		SingletonMonoBehaviour<GameUI>.Instance.SetupGUI();
		SingletonMonoBehaviour<GameUI>.Instance.SpiderSwapBar.OpenBar();

		if (SingletonMonoBehaviour<TutorialUI>.Instance != null)
		{
			SingletonMonoBehaviour<TutorialUI>.Instance.SetSpiderName();
			if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
			{
				if (m_SpiderData.m_StoreIndex == 1)
				{
					SingletonMonoBehaviour<UI>.Instance.TutorialPopup.DeleteButton();
					SingletonMonoBehaviour<UI>.Instance.TutorialPopup.HideTutorial();
				}
				else if (m_SpiderData.m_StoreIndex == 2)
				{
					SingletonMonoBehaviour<UI>.Instance.TutorialPopup.DeleteButton();
					SingletonMonoBehaviour<UI>.Instance.TutorialPopup.HideTutorial();
				}
			}
		}

		SingletonMonoBehaviour<User>.Instance.SaveSpiderData();
	}

	/// <summary>
	/// Renames an owned spider: an empty entry keeps the current nickname, and analytics and the
	/// notification only update when the new name differs ignoring case. In the editor the name is
	/// reset to the species name without saving.
	/// </summary>
	public void RenameCurrentSpiderPaid()
	{
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			m_SpiderData.m_SpiderNickname = m_SpiderInfo.localSpecies;
		}
		else
		{
			NativeDialogs.Instance.ShowPromptMessageBox("Name your " + m_SpiderInfo.localSpecies, string.Empty, 18, new string[] { "Ok" }, false, (s1, s2) =>
			{
				if (string.IsNullOrEmpty(s1))
				{
					s1 = m_SpiderData.m_SpiderNickname;
				}
				Regex rgx = new Regex("[^a-zA-Z0-9 ]");
				s1 = rgx.Replace(s1, string.Empty);
				if (s1.Length > 18)
					s1 = s1.Substring(0, 18);
				s1 = s1.Trim();

				string capStr = Util.CapitalizeNames(s1);

				if (!m_SpiderData.m_SpiderNickname.Equals(capStr, StringComparison.OrdinalIgnoreCase))
				{
					m_SpiderData.m_SpiderNickname = Util.CapitalizeNames(s1);
					if (RSPCore.useAnalytics)
					{
						SpidersMetrics.LogEventWithParameters("SpiderRenamed",
						new Dictionary<string, string>{
							{"Species", m_SpiderInfo.species},
							{"Name", m_SpiderData.m_SpiderNickname},
						});
					}
					RSPCore.instance.GenerateOrUpdateSpiderNotification();
				}

				SingletonMonoBehaviour<User>.Instance.SaveSpiderData();
			});
		}

	}

	public int GetDecayTimeLeft(float lAttribute, float lDecayPerMinute)
	{
		// Minutes until the attribute hits zero, rounded up, e.g. 75 at 0.5 per minute gives 150.
		return (int)(Mathf.Ceil(lAttribute / lDecayPerMinute));
	}

	/// <summary>
	/// Applies the decay for the whole time since the last recorded session in one step, using the
	/// same rules as DecayUpdate multiplied by the minutes away; a gap of one minute or less is
	/// ignored.
	/// </summary>
	public void UpdateDecayOnReturn()
	{
		if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
		{
			return;
		}

		if (DateTime.Now.Subtract(SingletonMonoBehaviour<User>.Instance.m_LastOnTime).TotalMinutes > 1)
		{
			TimeSpan timeAway = DateTime.Now.Subtract(SingletonMonoBehaviour<User>.Instance.m_LastOnTime);

			for (int i = 0; i < m_SpiderDataList.Count; i++)
			{
				// Only opened spiders decay; special spiders keep mood and health, but their
				// screen condition and humidity still change.
				if (m_SpiderDataList[i].m_IsOpened)
				{
					if (m_SpiderDataList[i].m_Mood - SpiderAttributeData.GetNewDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange) * (float)timeAway.TotalMinutes > 0
						&& !m_SpiderDataList[i].m_IsSpecial)
					{
						m_SpiderDataList[i].m_Mood -= SpiderAttributeData.GetNewDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange) * (float)timeAway.TotalMinutes;
					}
					else if (!m_SpiderDataList[i].m_IsSpecial)
					{
						m_SpiderDataList[i].m_Mood = 0;
					}

					if (m_SpiderDataList[i].m_Health - SpiderAttributeData.GetNewDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange) * (float)timeAway.TotalMinutes > 0
						&& !m_SpiderDataList[i].m_IsSpecial)
					{
						m_SpiderDataList[i].m_Health -= SpiderAttributeData.GetNewDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange) * (float)timeAway.TotalMinutes;
					}
					else if (!m_SpiderDataList[i].m_IsSpecial)
					{
						m_SpiderDataList[i].m_Health = 0;
					}

					// Screen condition rises by a fixed amount per minute and is capped at 100;
					// from 0 it reaches the cap after about 960 minutes.
					if (m_SpiderDataList[i].m_ScreenCondition + 0.104166664f * (float)timeAway.TotalMinutes < 100)
					{
						m_SpiderDataList[i].m_ScreenCondition += 0.104166664f * (float)timeAway.TotalMinutes;
					}
					else
					{
						m_SpiderDataList[i].m_ScreenCondition = 100;
					}

					if (m_SpiderDataList[i].m_Humidity - SpiderAttributeData.GetHumidityDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange) * (float)timeAway.TotalMinutes > 0)
					{
						m_SpiderDataList[i].m_Humidity -= SpiderAttributeData.GetHumidityDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange) * (float)timeAway.TotalMinutes;
					}
					else
					{
						m_SpiderDataList[i].m_Humidity = 0;
					}
				}
			}

			// Resetting the last-on time stops the same gap from being applied again, and play
			// time is added up from the game time since the last pause mark, which is then moved
			// to now.
			SingletonMonoBehaviour<User>.Instance.SetDate(DateTime.Now, ref SingletonMonoBehaviour<User>.Instance.m_LastOnTime, "LastOnTimeString");
			SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalTimePlayed", SingletonMonoBehaviour<User>.Instance.GetFloat("TotalTimePlayed") + (Time.time - RSPCore.instance.m_LastPauseTime));
			RSPCore.instance.m_LastPauseTime = Time.time;
		}
	}

	/// <summary>
	/// Runs for as long as the object lives, applying one minute's decay per 60-second wait; the
	/// loop body is skipped before the tutorial is complete, but the roster alerts and play time
	/// still update on every pass.
	/// </summary>
	public IEnumerator DecayUpdate()
	{
		while (true)
		{
			if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
			{
				for (int i = 0; i < m_SpiderDataList.Count; i++)
				{
					if (m_SpiderDataList[i].m_IsOpened)
					{
						if (m_SpiderDataList[i].m_Mood - SpiderAttributeData.GetNewDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange) > 0
							&& !m_SpiderDataList[i].m_IsSpecial)
						{
							m_SpiderDataList[i].m_Mood -= SpiderAttributeData.GetNewDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange);
						}
						else if (!m_SpiderDataList[i].m_IsSpecial)
						{
							m_SpiderDataList[i].m_Mood = 0;
						}

						if (m_SpiderDataList[i].m_Health - SpiderAttributeData.GetNewDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange) > 0
							&& !m_SpiderDataList[i].m_IsSpecial)
						{
							m_SpiderDataList[i].m_Health -= SpiderAttributeData.GetNewDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange);
						}
						else if (!m_SpiderDataList[i].m_IsSpecial)
						{
							m_SpiderDataList[i].m_Health = 0;
						}

						if (m_SpiderDataList[i].m_ScreenCondition + 0.104166664f < 100)
						{
							m_SpiderDataList[i].m_ScreenCondition += 0.104166664f;
						}
						else
						{
							m_SpiderDataList[i].m_ScreenCondition = 100;
						}

						if (m_SpiderDataList[i].m_Humidity - SpiderAttributeData.GetHumidityDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange) > 0)
						{
							m_SpiderDataList[i].m_Humidity -= SpiderAttributeData.GetHumidityDecayMinute(m_SpiderDataList[i].m_Temp, m_SpiderInfoList[i].temperatureRange);
						}
						else
						{
							m_SpiderDataList[i].m_Humidity = 0;
						}
					}
				}

				SingletonMonoBehaviour<User>.Instance.SetDate(DateTime.Now, ref SingletonMonoBehaviour<User>.Instance.m_LastOnTime, "LastOnTimeString");
			}
			UpdateRosterPolaroids();

			SingletonMonoBehaviour<User>.Instance.SetSettingCloud("TotalTimePlayed", SingletonMonoBehaviour<User>.Instance.GetFloat("TotalTimePlayed") + (Time.time - RSPCore.instance.m_LastPauseTime));
			RSPCore.instance.m_LastPauseTime = Time.time;
			yield return new WaitForSeconds(60);
		}
	}

	/// <summary>
	/// Refreshes the alert on each roster picture; only children named with Unity's clone suffix
	/// are touched, so other children of the grid are skipped.
	/// </summary>
	void UpdateRosterPolaroids()
	{
		if (m_PolaroidGrid == null)
		{
			return;
		}

		foreach (Transform p in m_PolaroidGrid)
		{
			if (p.name.Equals("Polaroid(Clone)"))
			{
				p.GetComponent<RosterPolaroid>().UpdateAlert();
			}
		}
	}
}
