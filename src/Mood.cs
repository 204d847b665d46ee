/*
 * Shows the spider's mood (0 to 100) on a stats panel and lets the player refill it. The colour
 * tint, mood label and cheer-up price all use the same bands, split at 33 and 66, and the face
 * sprite changes every 10 points. Init fills every child widget once, and UpdateHappinessGUI
 * redraws everything except the header after a change. The progress bar is filled only by
 * SetHappinessValue, which runs a per-frame coroutine. All child widgets are found by name on each
 * call, so the named children must exist under this object.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Stats panel for the spider's mood, from 0 to 100. Mood is split into three bands: up to 33,
/// above 33 up to 66, and above 66.
/// </summary>
public class Mood : MonoBehaviour
{
    /// <summary>
    /// Holds a fraction from 0 to 1; IncreaseBar fills it towards mood divided by 100.
    /// </summary>
    [SerializeField] private UIProgressBar m_LevelProgress;
    [SerializeField] private GameObject m_CheerUpOn;
    [SerializeField] private GameObject m_CheerUpOff;

    /// <summary>
    /// Updated only while the cheer-up button is enabled, so when mood is above 99 it keeps the
    /// last price that was set.
    /// </summary>
    private int m_CheerUpPrice = 0;
    /// <summary>
    /// Null until SetHappinessText has run, which Init does.
    /// </summary>
    private string m_Happiness;

	/// <summary>
	/// Init does not call SetHappinessValue, so the bar is not filled here and a caller has to
	/// start it separately.
	/// </summary>
	public void Init()
	{
        SetUpMoodDisc();
        SetHeader();
        SetHappinessText();
        HappinessLevelText();
        SetCheerUpButton();
	}

    /// <summary>
    /// Returns the text set by the last SetHappinessText call, or null if that method has not run
    /// yet.
    /// </summary>
    public string GetHappyText()
    {
        return m_Happiness;
    }

    /// <summary>
    /// The header text comes only from localisation and does not depend on mood, so it is set once
    /// in Init and not here.
    /// </summary>
    public void UpdateHappinessGUI()
    {
        SetUpMoodDisc();
        SetHappinessText();
        HappinessLevelText();
        SetCheerUpButton();
    }

    /// <summary>
    /// Charges the price set by the last SetCheerUpButton call. The price starts at 0 until that
    /// method has run.
    /// </summary>
    public void CheerUpButton()
    {
        // If the check passes, mood is set to 100. The refresh below then moves SetCheerUpButton
        // to the Off object, because 100 is above 99.
        if (SingletonMonoBehaviour<PlayerDataController>.Instance.GemCheck(m_CheerUpPrice))
        {
			SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood = 100;
			SetHappinessValue();
			UpdateHappinessGUI();
		}
    }

	/// <summary>
	/// Tints the disc by mood band and picks one face per 10 points of mood. For example mood 47
	/// gives 4, which is happiness_005. Values of 90 and above all use happiness_010.
	/// </summary>
	private void SetUpMoodDisc()
	{
        // FindChild returns null for a missing child, and the .gameObject access here would then
        // throw.
        GameObject icon = gameObject.transform.FindChild("SpiderIcon").gameObject;
        float mood_03 = 33;
        float mood_07 = 66;

        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood <= mood_03)
        {
            icon.transform.FindChild("Colour").GetComponent<UISprite>().color = new Color(0.65f, 0.17f, 0.17f);
        }
        else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood <= mood_07 && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood > mood_03)
        {
            icon.transform.FindChild("Colour").GetComponent<UISprite>().color = new Color(0.65f, 0.4f, 0.17f);
        }
        else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood > mood_07)
        {
            icon.transform.FindChild("Colour").GetComponent<UISprite>().color = new Color(0.51f, 0.65f, 0.16f);
        }
  
        // The cast truncates toward zero, so mood 100 gives 10 and lands on the case 10 branch.
        float iconNum = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood / 10f;
        int intNum = (int)iconNum;

        switch (intNum)
        {
        case 0:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_001";
            break;
        case 1:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_002";
            break;
        case 2:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_003";
            break;
        case 3:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_004";
            break;
        case 4:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_005";
            break;
        case 5:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_006";
            break;
        case 6:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_007";
            break;
        case 7:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_008";
            break;
        case 8:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_009";
            break;
        case 9:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_010";
            break;
        case 10:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_010";
            break;
        default:
            icon.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_010";
            break;
        }
	}

	private void SetHeader()
	{
		// A colon is appended to the localised word, so the header reads as a label.
		string text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Mood) + ":";
		gameObject.transform.FindChild("Header").GetComponent<UILabel>().text = text;
    }

    private void SetHappinessText()
    {
        string mood = string.Empty;
        float mood_03 = 33;
        float mood_07 = 66;
        
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood <= mood_03)
        {
            mood = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Unhappy);
        }
        else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood <= mood_07 && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood > mood_03)
        {
            mood = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Bored);
        }
        else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood > mood_07)
        {
            mood = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Happy);
        }

        // Caching the text here lets GetHappyText return it without a lookup. If no band matches,
        // it is cached as empty.
        m_Happiness = mood;
        gameObject.transform.FindChild("HappinessText").GetComponent<UILabel>().text = mood;
    }

	public void SetHappinessValue()
	{
		// Resetting to zero makes the bar animate from empty each time instead of from its last
		// value.
		m_LevelProgress.value = 0f;
		StartCoroutine(IncreaseBar());
	}

	private IEnumerator IncreaseBar()
	{
		// The check runs before each step, so the last step can pass the target by up to 0.025. A
		// full bar takes 40 frames. At mood 0 the loop never runs and the bar stays empty.
		while (m_LevelProgress.value < (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood / 100f))
		{
			m_LevelProgress.value += .025f;
			yield return new WaitForEndOfFrame();
		}

	}
    
    /// <summary>
    /// Mood is rounded up, unlike growth, so 99.2 shows as 100% even though the cheer-up button is
    /// still enabled.
    /// </summary>
    private void HappinessLevelText()
    {
        // Ceil rounds any fraction up, so 42.1 shows as 43%, while a whole number such as 42 stays
        // 42%.
        float progress = Mathf.Ceil(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood);
        int progressValue = (int)progress;
        string progressText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Happiness) + ": " + progressValue.ToString() + "%";
        gameObject.transform.FindChild("HappinessLevel").GetComponent<UILabel>().text = progressText;
    }

    /// <summary>
    /// Cheer-up is enabled at mood 99 or below. A lower mood costs more gems: 3, 2 or 1 gems across
    /// the three bands.
    /// </summary>
    private void SetCheerUpButton()
    {
        bool bolEnablePress = false;

        // Both On and Off objects get the label, because either one may be shown.
        m_CheerUpOn.transform.FindChild("Text").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_CheerUp);
        m_CheerUpOff.transform.FindChild("Text").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_CheerUp);
        
        // A mood between 99 and 100 matches none of these checks, so the button goes inactive.
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood <= 99) 
        {
            bolEnablePress = true;
        }

        if (bolEnablePress) 
        {
            // Only one of the two button objects is active at a time.
            m_CheerUpOn.SetActive(true);
            m_CheerUpOff.SetActive(false);

            // The thresholds match those in SetUpMoodDisc and SetHappinessText, so the price
            // follows the colour band. For example, mood 20 costs 3, mood 50 costs 2 and mood 80
            // costs 1.
            float mood_03 = 33;
            float mood_07 = 66;
            if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood <= mood_03)
            {
                m_CheerUpPrice = 3;
                // The price label is written only on the On object, because the Off object is
                // shown just when no purchase is possible.
                m_CheerUpOn.transform.FindChild("Price").gameObject.GetComponent<UILabel>().text = m_CheerUpPrice.ToString();
            }
            else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood <= mood_07 && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood > mood_03)
            {
                m_CheerUpPrice = 2;
                m_CheerUpOn.transform.FindChild("Price").gameObject.GetComponent<UILabel>().text = m_CheerUpPrice.ToString();
            }
            else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood > mood_07)
            {
                m_CheerUpPrice = 1;
                m_CheerUpOn.transform.FindChild("Price").gameObject.GetComponent<UILabel>().text = m_CheerUpPrice.ToString();
            }
        }
        else 
        {
			// m_CheerUpPrice is not reset here, so CheerUpButton would still check the last
			// enabled price if called while the button is off.
			m_CheerUpOn.SetActive(false);
			m_CheerUpOff.SetActive(true);
        }
    }
}
