/*
 * Shows one food choice in the feeding popup, and either feeds the spider or unlocks the food
 * early. Init reads the food's name and unlock level, sizes the icon, and loads price and eating
 * time from FoodData. It decides lock state from the passed flag or the player level, then draws
 * the matching look. The button event spends coins to feed when unlocked, or gems to unlock when
 * locked. Unlocks are recorded in the spider data slot that matches the heal amount.
 */
using UnityEngine;

public class FoodButton : MonoBehaviour
{
    [SerializeField]
    [HideInInspector]
    private bool m_isUnlocked;

    [SerializeField]
    [HideInInspector]
    private string m_FoodName;

    [SerializeField]
    [HideInInspector]
    private int m_FoodUnlockLvl;

    [SerializeField]
    [HideInInspector]
    private float m_HealAmount;

    [SerializeField]
    [HideInInspector]
    private int m_UnlockPrice;

    [SerializeField]
    [HideInInspector]
    private int m_FeedPrice;

    [SerializeField]
    [HideInInspector]
    private float m_TimeToEat;

    [SerializeField]
    private UISprite m_Icon;

    [SerializeField]
    private UISprite m_Price;

    [SerializeField]
    private GameObject m_Lock;

    [SerializeField]
    private UISprite m_Colour;

    [SerializeField]
    private UILabel m_Text;

    /// <summary>
    /// lFood is {name, unlock level}; the level must parse as an int. lSpiderUnlockCheck true skips
    /// the level check.
    /// </summary>
    public void Init(string[] lFood, float lHeal, bool lSpiderUnlockCheck)
    {
        m_FoodName = lFood[0];
        m_FoodUnlockLvl = int.Parse(lFood[1]);
        // The food's first goal is turned on once the player level reaches the unlock level.
        if (m_FoodUnlockLvl <= SingletonMonoBehaviour<User>.Instance.GetInt("Level"))
        {
            GoalSystem.instance.ActivateGoal(SingletonMonoBehaviour<FoodData>.Instance.GetFirstGoal(m_FoodName));
        }
        m_Icon.spriteName = m_FoodName;
        m_Icon.MakePixelPerfect();
        if (m_FoodName.Equals("Cricket"))
        {
            // After pixel-perfect sizing, a Cricket icon is halved and others are taken to three
            // quarters. The division is integer, so a 130 wide icon becomes 32 * 3 = 96.
            m_Icon.width = m_Icon.width / 2;
            m_Icon.height = m_Icon.height / 2;
        }
        else
        {
            m_Icon.width = (m_Icon.width / 4) * 3;
            m_Icon.height = (m_Icon.height / 4) * 3;
        }
        m_HealAmount = lHeal;
        // Early unlocks always cost 5, and LockedSettings shows it beside the gem sprite.
        m_UnlockPrice = 5;
        m_FeedPrice = SingletonMonoBehaviour<FoodData>.Instance.GetCost(m_FoodName);
        m_TimeToEat = SingletonMonoBehaviour<FoodData>.Instance.GetTime(m_FoodName);
        if (lSpiderUnlockCheck)
        {
            m_isUnlocked = true;
        }
        else
        {
            CheckIfUnlocked();
        }
        if (m_isUnlocked)
        {
            UnlockedSettings();
        }
        else if (!m_isUnlocked)
        {
            LockedSettings();
        }
    }

    public void ButtonEvent_FeedSpider()
    {
        SpiderData m_SpiderData = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData;
        if (m_isUnlocked)
        {
            if (SingletonMonoBehaviour<PlayerDataController>.Instance.CoinCheck(this.m_FeedPrice))
            {
                UI.DebugLog("Fed Spider!");
                m_SpiderData.m_IsFeeding = true;
                SingletonMonoBehaviour<SpiderDataController>.Instance.IncreaseAttributeValue(ref m_SpiderData.m_Health, this.m_HealAmount);
                SingletonMonoBehaviour<SpiderDataController>.Instance.IncreaseAttributeValue(ref SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood, 5f);
                if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete"))
                {
                    m_SpiderData.AddXP(1);
                }
                m_SpiderData.m_TimerDuration = this.m_TimeToEat;
                SingletonMonoBehaviour<GameUI>.Instance.FoodPopup.StopPopup();
                CrateDeliveryController.instance.StartFoodDrag(m_FoodName);
            }
        }
        else if (SingletonMonoBehaviour<PlayerDataController>.Instance.GemCheck(this.m_UnlockPrice))
        {
            GoalSystem.instance.ActivateGoal(SingletonMonoBehaviour<FoodData>.Instance.GetFirstGoal(m_FoodName));
            UnlockedSettings();
            m_isUnlocked = true;
            // The heal amount picks the flag slot: 25, 50 and 75 go to slots 0, 1 and 2. FoodPopup
            // passes these flags back as lSpiderUnlockCheck.
            switch (((int) m_HealAmount))
            {
                case 25:
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodUnlocked[0] = true;
                    break;

                case 50:
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodUnlocked[1] = true;
                    break;

                case 75:
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodUnlocked[2] = true;
                    break;
            }
            if (RSPCore.useAnalytics)
            {
                // Levels skipped by unlocking early. For example, unlock level 8 at player level 5
                // logs "3".
                int num = m_FoodUnlockLvl - SingletonMonoBehaviour<User>.Instance.GetInt("Level");
                string name = "Food Early Unlock";
                System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();
                parameters.Add("Type", m_FoodName);
                parameters.Add("LevelGap", num.ToString());
                SpidersMetrics.LogEventWithParameters(name, parameters);
            }
            // Saves the spider data with the new unlock flag.
            SingletonMonoBehaviour<User>.Instance.SaveSpiderData(null, null);
        }
    }

    /// <summary>
    /// Reaching the level also sets the spider's flag, so later calls see the food as unlocked.
    /// </summary>
    private void CheckIfUnlocked()
    {
        if (SingletonMonoBehaviour<User>.Instance.GetInt("Level") >= m_FoodUnlockLvl)
        {
            m_isUnlocked = true;
            switch (((int) m_HealAmount))
            {
                case 25:
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodUnlocked[0] = true;
                    break;

                case 50:
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodUnlocked[1] = true;
                    break;

                case 75:
                    SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_FoodUnlocked[2] = true;
                    break;
            }
        }
        else
        {
            m_isUnlocked = false;
        }
    }

    /// <summary>
    /// Locked look: gem price with the unlock cost, lock shown, black icon silhouette, dark
    /// background and an unlock level message.
    /// </summary>
    private void LockedSettings()
    {
        base.gameObject.transform.FindChild("HealthGain").gameObject.SetActive(false);
        m_Price.spriteName = "Gem";
        m_Price.transform.FindChild("Label").GetComponent<UILabel>().text = m_UnlockPrice.ToString();
        m_Price.transform.FindChild("Label").GetComponent<UILabel>().color = new UnityEngine.Color(1f, 1f, 1f);
        m_Lock.SetActive(true);
        m_Icon.color = new UnityEngine.Color(0f, 0f, 0f);
        m_Colour.color = new UnityEngine.Color(0.16f, 0.16f, 0.16f);
        m_Text.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.FoodPopup_UnlockLevel).Replace("{0}", m_FoodUnlockLvl.ToString());
    }

    /// <summary>
    /// Unlocked look: coin price with the feed cost, health gain shown, icon in full colour and the
    /// food's localised name.
    /// </summary>
    private void UnlockedSettings()
    {
        base.gameObject.transform.FindChild("HealthGain").gameObject.SetActive(true);
        m_Price.spriteName = "Coin64";
        m_Price.transform.FindChild("Label").GetComponent<UILabel>().text = m_FeedPrice.ToString();
        m_Price.transform.FindChild("Label").GetComponent<UILabel>().color = new UnityEngine.Color(0f, 0f, 0f);
        m_Lock.SetActive(false);
        m_Icon.color = new UnityEngine.Color(1f, 1f, 1f);
        m_Colour.color = new UnityEngine.Color(0.51f, 0.17f, 0.15f);
        m_Text.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Food_" + m_FoodName);
    }
}
