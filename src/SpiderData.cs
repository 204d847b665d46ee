/*
 * Holds the saved state of one spider: store flags, life stage and XP, care attributes, timers,
 * notification data and leftover food debris. Each DateTime is kept beside a string copy in the
 * invariant culture; the Set methods write both, and the FromFile methods rebuild the DateTime
 * from the string or seed a default when it is empty. RemoveFoodDebris and StopMolt also act
 * through SpiderDataController.Instance's current spider data.
 */
using System;
using System.Globalization;
using UnityEngine;

[Serializable]
public class SpiderData
{
	/// <summary>
	/// Values of m_CurrentLifeStage: 1 to 3, each molt moving up one stage.
	/// </summary>
	public enum SpiderLifeStages
	{
		Baby = 1,
		Young = 2,
		Adult = 3
	}

	// Store 
	public int m_StoreIndex;

	//Rewards
	public string m_LastRewardString;
	/// <summary>
	/// Rebuilt from m_LastRewardString by SetRewardDateFromFile; set it through SetRewardDate so
	/// the string stays in step.
	/// </summary>
	public DateTime m_LastReward;

	public int m_RewardLevel;
	public int m_ARRewardLevel;
	public int m_ARCrateStars;
	
	// Spider Liferstage
	public string m_SpiderNickname;
	/// <summary>
	/// AddXP compares this with 3, so at the Adult stage full XP no longer flags a molt.
	/// </summary>
	public int m_CurrentLifeStage;
	public int m_SpiderExp;
	public bool m_FirstTimeDelivery;
	public bool m_IsMolting;
	public bool m_NeedsToMolt;
	public bool m_IsFeeding;
	
	// Store Related.
	public bool m_IsOpened;
	public bool m_IsBought;
	public bool m_IsSpecial;
	public bool m_IsLocked;
	public bool m_NeedsHelp;
	public int m_UnlockPrice;
	public int m_BuyPrice;
	public bool m_HabitatCheck;
	public bool m_OriginCheck;
	public bool m_DescriptionCheck;
	public bool m_SizeCheck;
	public bool m_TemperamentCheck;

	// Attributes Data
	public float m_Mood;
	public float m_Health;
	public float m_Temp;
	public float m_MinTemp;
	public float m_MaxTemp;
	public float m_Humidity;
	public float m_ScreenCondition;
	public float m_TimerCountdown;
	public float m_TimerDuration;
	
	public string m_TimerLeaveString;
	/// <summary>
	/// Paired with m_TimerLeaveString in the same way as m_LastReward; SetTimerLeaveFromFile
	/// defaults it to the current time.
	/// </summary>
	public DateTime m_TimerLeaveTime;
	public string m_TimerText;

	
	public string m_NotificationID;
	public int m_NotificationTimeLeftMins;
	public string m_NotificationBody;

	public bool[] m_FoodUnlocked;
	
	//Food Debris
	public string m_FoodID;
	public string m_FoodName;
   	public Vector3 m_FoodPos;
	public Vector3 m_FoodRot;

	public SpiderData(){}

	// Sets the new Food Debris values from DeadFoodPickup.
	public void AddFoodDebris(DeadFoodPickup deadFood)
	{
		m_FoodName = deadFood.name;
		m_FoodPos = deadFood.transform.position;
		m_FoodRot = deadFood.transform.eulerAngles;
		m_FoodID = deadFood.id;
	}
	
	// Clears the Food Debris values.
	public void RemoveFoodDebris(DeadFoodPickup deadFood)
	{
		m_FoodName = string.Empty;
		m_FoodPos = Vector3.zero;
		m_FoodRot = Vector3.zero;
		m_FoodID = string.Empty;
		
		// The mood boost goes to SpiderDataController's current spider data, raised by
		// m_REMAINS_CLEAR_HAPPINESS_BOOST (10).
		SpiderDataController.Instance.IncreaseAttributeValue(ref SpiderDataController.Instance.m_SpiderData.m_Mood, SpiderAttributeData.m_REMAINS_CLEAR_HAPPINESS_BOOST);
	}

	public void StopMolt(){
		m_IsMolting = false;
		
		// The notification is identified by a name and a number built from the store index, e.g.
		// index 3 gives "Molting_3" and 103.
		NotificationHelper.CancelNotification("Molting_" + SpiderDataController.Instance.m_SpiderData.m_StoreIndex.ToString(), SpiderDataController.Instance.m_SpiderData.m_StoreIndex + 100);
		
		Debug.Log("MOLTING HAS ENDED.");
	}


	public void AddXP(int lValue)
	{
		// XP is capped at 100: from 98, adding 5 gives 103, so the else branch sets 100; landing
		// on exactly 100 also takes the else branch.
		if(m_SpiderExp + lValue < 100)
			m_SpiderExp += lValue;
		else{
			m_SpiderExp = 100;
			// A molt is flagged only once and only below the Adult stage; the popup shows only
			// after the tutorial and while the game UI is active.
			if(!m_NeedsToMolt && m_CurrentLifeStage < 3){
				m_NeedsToMolt = true;
				if(User.Instance.GetBool("TutorialComplete") && GameUI.Instance != null && GameUI.Instance.gameObject.activeSelf){
					GameUI.Instance.MoltPopup.StartPopup(m_SpiderNickname);
				}
			}
		}
	}

	public void SetRewardDateFromFile()
	{
		// SetRewardDate writes the invariant culture; a value written in the current culture
		// still reads.
		if(!string.IsNullOrEmpty(m_LastRewardString))
			m_LastReward = User.ParseStoredDate(m_LastRewardString);
		else
			SetRewardDate(DateTime.Today.AddDays(-1));	//Set to yesterday to inforce first time login
	}
	
	public void SetRewardDate(DateTime lTime)
	{
		m_LastReward = lTime;
		m_LastRewardString = m_LastReward.ToString(CultureInfo.InvariantCulture);
	}
	
	public void SetTimerLeaveFromFile()
	{
		if(!string.IsNullOrEmpty(m_TimerLeaveString))
			m_TimerLeaveTime = User.ParseStoredDate(m_TimerLeaveString);
		else
			SetTimerLeave(DateTime.Now);
	}
	
	public void SetTimerLeave(DateTime lTime)
	{
		m_TimerLeaveTime = lTime;
		m_TimerLeaveString = m_TimerLeaveTime.ToString(CultureInfo.InvariantCulture);
	}
}
