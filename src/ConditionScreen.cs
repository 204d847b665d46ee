/*
 * Runs the spider conditions screen, where the player reads and changes the habitat humidity and
 * temperature. Init hides the other game UI, fills in localised text and shows the stored values.
 * On first use it starts the conditions tutorial, and otherwise it plays the humidity warning.
 * SetHumidity and SetTemperature clamp each value, write it back into the shared spider data and
 * refresh the bar and label. FinishButton restores the hidden UI, saves the spider data and
 * reopens the menu bar.
 */
using UnityEngine;
using System.Collections;

public class ConditionScreen : MonoBehaviour 
{
	[SerializeField] private UIProgressBar m_HumidityBar = null;
	[SerializeField] private UILabel m_HumidityLevel = null;
	[SerializeField] private UIProgressBar m_TemperatureBar = null;
	[SerializeField] private UILabel m_TemperatureLevel = null;
	[SerializeField] private GameObject m_ThermostatDial = null;
	[SerializeField] private TweenPosition m_HumidityWarningTween = null;
	[SerializeField] private UILabel m_HumidityWarningText = null;

	public void Init()
	{
		// turn off some gui elements. 
		// WARNING: This could result in issues if we use this page with a menu bar. Should work but who knows?
		GameUI.Instance.SpiderAttributeGrid.gameObject.SetActive(false);
		GameUI.Instance.ARButton.gameObject.SetActive(false);
		GameUI.Instance.SpiderSwapBar.gameObject.SetActive(false);
		UI.Instance.QuestButton.gameObject.SetActive(false);
		UI.Instance.StoreButton.gameObject.SetActive(false);
        
        gameObject.transform.FindChild("Humidity").FindChild("Header").GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Humidity);
        gameObject.transform.FindChild("Temperature").FindChild("Header").GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Temperature);
		// The localised warning has its "{N}" placeholder replaced with the spider's nickname.
		m_HumidityWarningText.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.HumidityWarning).Replace("{N}", SpiderDataController.Instance.m_SpiderData.m_SpiderNickname);
        
		// Passing the stored values through the setters clamps them and writes them back, so
		// out-of-range saved data is corrected before it is shown.
		SetHumidity(SpiderDataController.Instance.m_SpiderData.m_Humidity);
		SetTemperature((SpiderDataController.Instance.m_SpiderData.m_Temp));
		
		// Degrees of dial rotation per unit of the temperature range, for example 36 when MinTemp
		// is 20 and MaxTemp is 30.
		float rotation_value = 360f / (SpiderDataController.Instance.m_SpiderData.m_MaxTemp - SpiderDataController.Instance.m_SpiderData.m_MinTemp);
		m_ThermostatDial.transform.eulerAngles = new Vector3(0.0f, 0.0f, (SpiderDataController.Instance.m_SpiderData.m_MaxTemp - SpiderDataController.Instance.m_SpiderData.m_MinTemp - SpiderDataController.Instance.m_SpiderData.m_Temp) * rotation_value) ; 
		
		// The warning tween is rewound on every Init so that it can play again. It only moves
		// forward when the tutorial is already complete.
		m_HumidityWarningTween.ResetToBeginning();

		if(!User.Instance.GetBool("ConditionTutorialComplete"))
		{
			TutorialUI.Instance.Init();
			TutorialUI.Instance.GoToConditionsTutorial();
			// The sub-tutorial starts after a delay rather than straight away. See
			// HoldTutorialActivation.
			StartCoroutine(HoldTutorialActivation());
		}
		else
		{
			m_HumidityWarningTween.PlayForward();
		}
	}

	/// <summary>
	/// Waits 0.75 seconds after the conditions tutorial is set up before it starts the tutorial
	/// popup's sub-tutorial.
	/// </summary>
	private IEnumerator HoldTutorialActivation()
	{
		yield return new WaitForSeconds(0.75f);
		UI.Instance.TutorialPopup.StartSubTutorial();
	}

	public void FinishButton()
	{
		// attempt to fade out the tutorial hand/GFX if these are in use.
		// this function will only fade out if the current tutorial active is the associated tutorial
		if(!User.Instance.GetBool("ConditionTutorialComplete"))
		{
			UI.Instance.TutorialPopup.HideMenu();
			// The tutorial is marked complete through the cloud-backed setting, so later calls to
			// Init take the warning-tween branch.
			User.Instance.SetSettingCloud("ConditionTutorialComplete", true);
			GameUI.Instance.ConditionScreen.gameObject.SetActive(false);
		}

		// These steps undo what Init hid. The grid is rebuilt, the swap bar and store button are
		// re-initialised, and then the changed humidity and temperature are saved.
		GameUI.Instance.SpiderAttributeGrid.gameObject.SetActive(true);
		GameUI.Instance.SpiderAttributeGrid.SetupGrid();
		GameUI.Instance.ARButton.gameObject.SetActive(true);
		GameUI.Instance.SpiderSwapBar.Init();
		UI.Instance.QuestButton.gameObject.SetActive(true);
		UI.Instance.StoreButton.Init();		
        
        User.Instance.SaveSpiderData();
        
		UI.Instance.MenuBar.OpenBar(null);
		gameObject.SetActive(false);
	}

	public void IncreaseHumidity()
	{
		// Each press adds 6 percentage points. SetHumidity caps the result, so 97 becomes 103, is
		// stored as 100 and is shown as "100%".
		float spiderHumidity = SpiderDataController.Instance.m_SpiderData.m_Humidity + 6.0f;
		
		SetHumidity(spiderHumidity);
		
		// adding spray code to humidity logic
		if(HumiditySprayer.instance != null)
		{
			HumiditySprayer.instance.Spray();
		}
		
		// During the tutorial, a press only advances the tutorial when the current tutorial tag is
		// the humidity sprayer step.
		if(!User.Instance.GetBool("ConditionTutorialComplete") && TutorialUI.Instance.GetTutorialTag().Equals("SpiderTutorial_HumiditySprayer"))
		{
			UI.Instance.TutorialPopup.ResetLeftHand();
			UI.Instance.TutorialPopup.InstantSkip();
		}
	}

	public void SetHumidity(float lPercentage)
	{
		// Converts the percentage to a 0..1 bar fraction and clamps it. The stored humidity is
		// rebuilt from the clamped fraction, so it always stays within 0..100.
		float humidityValue = lPercentage / 100.0f;
		if(humidityValue > 1.0f)
		{
			humidityValue = 1.0f;
		}
		else if(humidityValue < 0.0f)
		{
			humidityValue = 0.0f;
		}
		
		m_HumidityBar.value = humidityValue;
		SpiderDataController.Instance.m_SpiderData.m_Humidity = humidityValue * 100.0f;
		
		UpdateHumidityText();
	}
	
	private void UpdateHumidityText()
	{
		// The cast drops the fraction, so 45.9 is shown as "45%".
		int humidityDisplay = (int)SpiderDataController.Instance.m_SpiderData.m_Humidity;
		
		m_HumidityLevel.text = humidityDisplay + "%";
	}
	
	public void SetTemperature(float lTemp)
	{	
		float temperatureValue = lTemp;
		// Clamps the value to the spider's MinTemp..MaxTemp range before storing it.
		if(temperatureValue < SpiderDataController.Instance.m_SpiderData.m_MinTemp)
		{
			temperatureValue = SpiderDataController.Instance.m_SpiderData.m_MinTemp;
		}
		else if(temperatureValue > SpiderDataController.Instance.m_SpiderData.m_MaxTemp)
		{
			temperatureValue = SpiderDataController.Instance.m_SpiderData.m_MaxTemp;
		}
		
		SpiderDataController.Instance.m_SpiderData.m_Temp = temperatureValue;
		
		// Position of the value within the range, for example (25 - 20) / (30 - 20) = 0.5 on the
		// bar.
		float barValue = (temperatureValue - SpiderDataController.Instance.m_SpiderData.m_MinTemp) / (SpiderDataController.Instance.m_SpiderData.m_MaxTemp - SpiderDataController.Instance.m_SpiderData.m_MinTemp);
		m_TemperatureBar.value = barValue;
		
		UpdateTemperatureText();
	}
	
	private void UpdateTemperatureText()
	{
		int temperatureDisplay = (int)SpiderDataController.Instance.m_SpiderData.m_Temp;
		// Character 176 is the degree sign, so 25.7 is shown as "25°C".
		char degree = (char)176;
		string degreeString = temperatureDisplay.ToString() + degree + "C";
		
		m_TemperatureLevel.text = degreeString.ToString();
	}

	/// <summary>
	/// Adds a context-menu entry so the screen can be opened through the popup tester.
	/// </summary>
	[ContextMenu ("ShowTest")]
	private void ShowTest()
	{
		PopupTester.Instance.PopupTest(ShowTestHold);
	}

	public void ShowTestHold()
	{
		// Goes through the GameUI reference to the screen, activating it before Init so that its
		// coroutines can run.
		GameUI.Instance.ConditionScreen.gameObject.SetActive(true);
		GameUI.Instance.ConditionScreen.Init();
	}
}
