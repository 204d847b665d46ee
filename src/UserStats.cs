/*
 * Fills the user stats panel from stored User values: goals, spiders, play time, coin and gem
 * totals, level and its rank text. Init then initialises every Award under the "Awards" child. The
 * setters are public, so single labels can be refreshed without a full Init.
 */
using UnityEngine;

public class UserStats : MonoBehaviour
{
    [SerializeField]
    UILabel m_Header;

    [Header("-= Stats =-")]
    [SerializeField]
    UILabel m_Goals;
    [SerializeField]
    UILabel m_Spiders;
    [SerializeField]
    UILabel m_TotalTime;
    [SerializeField]
    UILabel m_TotalGold;
    [SerializeField]
    UILabel m_TotalGems;

    [Header("-= Level =-")]
    [SerializeField]
    UILabel m_Level;
    [SerializeField]
    UILabel m_LevelDescription;

    public void Init()
    {
        m_Header.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.QuestPopup_UserStats);

        SetGoals(User.Instance.GetInt("GoalsCompleted"));

        SetSpiders(User.Instance.GetInt("SpidersCollected"));

        // Adds the seconds since the last pause to the saved total, so time from the current
        // session is counted too.
        float lTime = User.Instance.GetFloat("TotalTimePlayed") + (Time.time - RSPCore.instance.m_LastPauseTime);
        SetTotalTime(lTime);

        SetTotalGold(User.Instance.GetInt("TotalCoins"));

        SetTotalGems(User.Instance.GetInt("TotalGems"));

        SetLevel(User.Instance.GetInt("Level"));
        SetLevelDescription();
		
        GameObject lAwardsGO = gameObject.transform.FindChild("Awards").gameObject;
        // GetComponentsInChildren also includes inactive award objects and the Awards object
        // itself.
        Award[] m_Awards = lAwardsGO.GetComponentsInChildren<Award>();
        foreach(Award lAward in m_Awards)
        {
            lAward.GetComponent<Award>().Init();
        }
    }

    public void SetGoals(int lAmount)
    {
        // Each stat shows a localised caption, a line break and the value.
        m_Goals.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.QuestPopup_UserGoals) + ":\r\n" + lAmount.ToString();
    }

    public void SetSpiders(int lAmount)
    {
        m_Spiders.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.QuestPopup_UserSpiders) + ":\r\n" + lAmount.ToString();
    }

    public void SetTotalTime(float lTime)
    {
        m_TotalTime.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.QuestPopup_UserTime) + ":\r\n" + OrganiseTime(lTime);
    }

    public void SetTotalGold(int lAmount)
    {
        m_TotalGold.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.QuestPopup_UserGold) + ":\r\n" + lAmount.ToString();
    }

    public void SetTotalGems(int lAmount)
    {
        m_TotalGems.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.QuestPopup_UserGems) + ":\r\n" + lAmount.ToString();
    }

    public void SetLevel(int lLevel)
    {
        m_Level.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Level) + " " + lLevel.ToString() + ":";
    }

    public void SetLevelDescription()
    {
        // The rank text key is built from the level number: level 3 looks up "Rank_Level3".
        m_LevelDescription.text = LocalisationManager.Instance.GetLocalisation("Rank_Level" + User.Instance.GetInt("Level").ToString());
    }

    /// <summary>
    /// Splits seconds into whole days, hours and minutes, each put into its own localised template
    /// at "{0}". For example, 93784 seconds gives 1.08 days, 26.05 hours modulo 24 = 2.05, and
    /// 1563.07 minutes modulo 60 = 3.07, so it shows 1 day, 2 hours and 3 minutes.
    /// </summary>
    string OrganiseTime(float lTime)
    {
        string lLongTime;

        float m_SecondsInDay = 24 * 60 * 60;
        float m_SecondsInHour = 60 * 60;
        float m_SecondsInMinute = 60;

        float lDays = lTime / m_SecondsInDay;
        float lHours = (lTime / m_SecondsInHour) % 24;
        float lMinutes = (lTime / m_SecondsInMinute) % 60;

        string lDaysText = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Days).Replace("{0}", ((int)lDays).ToString());
        // Hours and minutes get a leading space in the template value; days do not.
        string lHoursText = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Hours).Replace("{0}", " " + ((int)lHours).ToString());
        string lMinutesText = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Minutes).Replace("{0}", " " + ((int)lMinutes).ToString());

        lLongTime = lDaysText + lHoursText + lMinutesText;

        return lLongTime;
    }
}
