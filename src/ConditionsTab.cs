/*
 * Shows the spider enclosure's temperature and humidity as words, numeric labels and animated
 * progress bars, all read from the shared SpiderDataController spider data. Init must run first:
 * it is the only place m_TempAsValue, the temperature as a fraction of the min–max range, is
 * computed, and the band text and temperature bar both read it. UpdateTempGUI and
 * UpdateHumidityGUI refresh the labels and restart the matching bar fill after a setting changes.
 * ChangeSettingsButton hands control to the game UI's condition screen.
 */
using UnityEngine;
using System.Collections;

public class ConditionsTab : MonoBehaviour
{
	[SerializeField]
	UIProgressBar m_TempBar;

	[SerializeField]
	UIProgressBar m_HumidityBar;
	
	[SerializeField]
	GameObject m_TutorialHand;

    /// <summary>
    /// Last humidity and temperature band words chosen by SetConditionText, returned by the getters
    /// below.
    /// </summary>
    private string m_Humidity;
    private string m_Temp;
    /// <summary>
    /// Temperature within the min–max range as a 0–1 fraction, e.g. temp 25 with min 20 and max 30
    /// gives 0.5; it goes above 1 or below 0 when the temperature lies outside that range.
    /// </summary>
    private float m_TempAsValue;

    public void Init()
    {
        m_TempAsValue = (SpiderDataController.Instance.m_SpiderData.m_Temp - SpiderDataController.Instance.m_SpiderData.m_MinTemp) / (SpiderDataController.Instance.m_SpiderData.m_MaxTemp - SpiderDataController.Instance.m_SpiderData.m_MinTemp);

        SetHeader();
        SetConditionText();
        TempLevelText();
        HumidityLevelText();
		SetButtonText();
    }
	
	void SetHeader()
    {
        string lConditionHeader = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Conditions) + ":";
		
		gameObject.transform.FindChild("Header").GetComponent< UILabel >().text = lConditionHeader;
    }
	
	void SetButtonText()
	{
		string lChangeSettings = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.SpiderStats_ChangeSettings);
		gameObject.transform.FindChild("ChangeSettings").GetComponentInChildren<UILabel>().text = lChangeSettings;
	}

    /// <summary>
    /// Puts temperature and humidity each into one of three bands split at 33 and 66, caches both
    /// words and shows them joined by a space.
    /// </summary>
    void SetConditionText()
    {
        string lConditionText;
		float lLow = 33f;
		float lHigh = 66f;


		string lTemp = string.Empty;
		// Turns the fraction into a percentage so it shares the humidity thresholds: 0.5 becomes
		// 50, which falls in the warm band.
		float lTempPercent = m_TempAsValue * 100f;
		
		if(lTempPercent <= lLow)
		{
			lTemp = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.SpiderStats_Cold );
		}
		else if(lTempPercent <= lHigh && lTempPercent > lLow)
		{
			lTemp = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.SpiderStats_Warm );
		}
		else if(lTempPercent > lHigh)
		{
			lTemp = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.SpiderStats_Hot );	
		}
		
		
		string lHumidity = string.Empty;
		
		// Humidity is compared directly against 33 and 66, so it is read as already being on a
		// 0–100 scale.
		if(SpiderDataController.Instance.m_SpiderData.m_Humidity <= lLow)
		{
			lHumidity = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.SpiderStats_Dry );
		}
		else if(SpiderDataController.Instance.m_SpiderData.m_Humidity <= lHigh && SpiderDataController.Instance.m_SpiderData.m_Humidity > lLow)
		{
			lHumidity = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.SpiderStats_Damp );
		}
		else if(SpiderDataController.Instance.m_SpiderData.m_Humidity > lHigh)
		{
			lHumidity = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.SpiderStats_Humid );	
		}


		
        m_Temp = lTemp;
        m_Humidity = lHumidity;
		lConditionText = lTemp + " " + lHumidity;

        gameObject.transform.FindChild("ConditionText").GetComponent< UILabel >().text = lConditionText;
    }

	/// <summary>
	/// Shows the pointing hand only until the stored "ConditionTutorialComplete" flag is true.
	/// </summary>
	public void ActivateTutorialHand()
	{
        if(User.Instance.GetBool("ConditionTutorialComplete")== true)
		{
			m_TutorialHand.SetActive(false);
		}
		else
		{
			m_TutorialHand.SetActive(true);
		}
	}

    /// <summary>
    /// Closes the menu bar and hides the hand before opening and initialising the condition screen.
    /// </summary>
    public void ChangeSettingsButton()
    {
        UI.Instance.MenuBar.CloseBar();
		m_TutorialHand.SetActive(false);
        GameUI.Instance.ConditionScreen.gameObject.SetActive(true);
        GameUI.Instance.ConditionScreen.Init();
    }

    public string GetHumidityText()
    {
        return m_Humidity;
    }
	
	public void UpdateHumidityGUI()
	{
		SetConditionText();
		HumidityLevelText();
		SetHumidityValue();
	}

    /// <summary>
    /// Resets the bar to empty so the coroutine below animates it up from zero.
    /// </summary>
    public void SetHumidityValue()
    {
        m_HumidityBar.value = 0.0f;

        StartCoroutine(IncreaseHumidityBar());
    }

    /// <summary>
    /// Adds 0.025 per frame until the bar reaches humidity divided by 100; it stops on the first
    /// step at or past the target, so the bar can overshoot by up to one step.
    /// </summary>
    IEnumerator IncreaseHumidityBar()
    {
        while(m_HumidityBar.value < (SpiderDataController.Instance.m_SpiderData.m_Humidity / 100))
        {
            m_HumidityBar.value += 0.025f;
            yield return new WaitForEndOfFrame();
        }
    }

    void HumidityLevelText()
    {
		float lHumidity = SpiderDataController.Instance.m_SpiderData.m_Humidity;
		// The cast truncates toward zero, so 57.8 is shown as "57%".
		int lHumidityInt = (int)lHumidity;
		
		string lHumidityGUI = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.SpiderStats_Humidity ) + ": " + lHumidityInt.ToString () + "%";
        
		gameObject.transform.FindChild("HumidityLevel").GetComponent< UILabel >().text = lHumidityGUI;
    }

    public string GetTempText()
    {
        return m_Temp;
    }
	
	public void UpdateTempGUI()
	{
		SetConditionText();
		TempLevelText();
		SetTempValue();
	}

    public void SetTempValue()
    {
        m_TempBar.value = 0.0f;
        
		StartCoroutine(IncreaseTempBar());
    }

    /// <summary>
    /// Same fill as the humidity bar, using the fraction cached in Init, so a full bar takes 40
    /// frames.
    /// </summary>
    IEnumerator IncreaseTempBar()
    {
        while(m_TempBar.value < m_TempAsValue)
        {
            m_TempBar.value += 0.025f;
            yield return new WaitForEndOfFrame();
        }
    }

    void SetMinMaxTemp(float lMin, float lMax)
    {
        SpiderDataController.Instance.m_SpiderData.m_MinTemp = lMin;
        SpiderDataController.Instance.m_SpiderData.m_MaxTemp = lMax;
    }

    void TempLevelText()
    {
		// Truncated like humidity: 23.7 displays as "23°C".
		int lInt = (int)SpiderDataController.Instance.m_SpiderData.m_Temp;
		char lSymbolConverter = '°';
		string lTempLevelText = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.SpiderStats_Temperature ) + ": " + lInt.ToString () + lSymbolConverter + "C";
        gameObject.transform.FindChild("TempLevel").GetComponent< UILabel >().text = lTempLevelText;
    }
}
