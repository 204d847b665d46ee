/*
 * Fills a panel of heading and value label pairs that describe the current spider. Each serialized
 * GameObject carries a UILabel for the localised heading, which gets a trailing colon, and a child
 * named "Tab" whose UILabel gets the value. Values come from the SpiderDataController singleton
 * and become localised words: growth stage through a switch, and health, mood, temperature,
 * humidity and screen condition by sorting into three bands. Init and UpdateText rewrite every
 * label from current data and nothing is cached between calls, so either can be called again to
 * refresh the panel.
 */
using UnityEngine;

public class SpiderStatsInfo : MonoBehaviour
{
	/// <summary>
	/// Each of these needs a UILabel of its own and a child named "Tab" with a UILabel, because the
	/// setup methods call GetComponent on the FindChild result with no null check.
	/// </summary>
	[SerializeField] private GameObject m_SpeciesText;
	[SerializeField] private GameObject m_GrowthLevelText;
	[SerializeField] private GameObject m_HealthText;
	[SerializeField] private GameObject m_HappinessText;
	[SerializeField] private GameObject m_TemperatureText;
	[SerializeField] private GameObject m_HumidityText;
	[SerializeField] private GameObject m_ScreenConditionText;
	
	public void Init()
	{
		UpdateText();
	}
	
	/// <summary>
	/// Rewrites all six heading and value pairs from the current singleton data; Init does nothing
	/// but make this call.
	/// </summary>
	public void UpdateText()
	{
		SetupSpeciesText();
		SetupGrowthText();
		SetupHealthText();
		SetupHappinessText();
		SetupTemperatureText();
		SetupHumidityText();
		SetupScreenCondText();
	}
	
	private void SetupSpeciesText() 
	{
		string heading = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Species) + ":";
		// localSpecies is shown as it is, with no localisation lookup, unlike every other value on
		// the panel.
		string species = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.localSpecies;	
		
		m_SpeciesText.GetComponent<UILabel>().text = heading;
		
		m_SpeciesText.transform.FindChild("Tab").GetComponent<UILabel>().text = species;
	}
	
	private void SetupGrowthText() 
	{
		string heading = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_GrowthLevel) + ":";
		string growthLevel = string.Empty;
	
		m_GrowthLevelText.GetComponent<UILabel>().text = heading;
		
		int lifeStage = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage;
		// Stage 0 and any value outside 1 to 3 leave the value empty; stages 1, 2 and 3 map to the
		// spiderling, juvenile and adult entries.
		switch(lifeStage)
		{
		case 0 :
			break;
		case 1 : growthLevel = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Spiderling);
			break;
		case 2 : growthLevel = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Juvenile);
			break;
		case 3 : growthLevel = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Adult);
			break;
		default : break;
		}
		// The value label is written even when it is empty, so a stage with no entry clears any
		// text left from an earlier update.
		m_GrowthLevelText.transform.FindChild("Tab").GetComponent<UILabel>().text = growthLevel;
	}
	
	private void SetupHealthText()
	{
		string heading = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Health) + ":";
		
		m_HealthText.GetComponent<UILabel>().text = heading;
		
		string health = string.Empty;
		// Each band includes its upper limit: 33 or less is Poorly, above 33 up to 66 is the
		// Hungry entry, and above 66 is Healthy, so 66 gives Hungry and 66.1 gives Healthy.
		float unHealthy = 33f;
		float healthy = 66f;
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health <= unHealthy)
		{
			health = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Poorly);
		}
		else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health <= healthy && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health > unHealthy)
		{
			health = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Hungry);
		}
		else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health > healthy)
		{
			health = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Healthy);
		}
		m_HealthText.transform.FindChild("Tab").GetComponent<UILabel>().text = health;
	}
	
	private void SetupHappinessText()
	{
		string heading = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Happiness) + ":";
		
		m_HappinessText.GetComponent<UILabel>().text = heading;
		
		string happiness = string.Empty;
		// Mood uses the same three bands as health: a mood of 20 reads Unhappy, 50 reads Bored and
		// 80 reads Happy.
		float sad = 33f;
		float happy = 66f;
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood <= sad)
		{
			happiness = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Unhappy);
		}
		else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood <= happy && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood > sad)
		{
			happiness = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Bored);
		}
		else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood > happy)
		{
			happiness = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Happy);
		}
		m_HappinessText.transform.FindChild("Tab").GetComponent<UILabel>().text = happiness;	
	}
	
	private void SetupTemperatureText() 
	{
		string heading = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Temperature) + ":";
		
		m_TemperatureText.GetComponent<UILabel>().text = heading;		
		
		// Temperature is rescaled to the spider's own min to max span before banding. With min 20
		// and max 30, a temp of 25 gives 0.5 (Warm) and a temp of 23 gives 0.3 (Cold). Values
		// below the min scale negative and read Cold, and values above the max scale past 1 and
		// read Hot.
		float scaled = (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Temp - SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_MinTemp) / (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_MaxTemp - SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_MinTemp);
		float unsuitable = 0.33f;
		float suitable = 0.66f;
		string temperature = string.Empty;
		if (scaled <= unsuitable)
		{
			temperature = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Cold);
		}
		else if (scaled <= suitable && scaled > unsuitable)
		{
			temperature = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Warm);
		}
		else if (scaled > suitable)
		{
			temperature = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Hot);
		}
		m_TemperatureText.transform.FindChild("Tab").GetComponent<UILabel>().text = temperature;
	}
	
	private void SetupHumidityText()
	{
		string heading = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Humidity) + ":";
		
		m_HumidityText.GetComponent<UILabel>().text = heading;		
		// Humidity is banded on its raw value and is not rescaled like temperature: 33 or less is
		// Dry, up to 66 is Damp, and above that is Humid.
		float dry = 33f;
		float damp = 66f;
		string humidity = string.Empty;
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Humidity <= dry)
		{
			humidity = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Dry);
		}
		else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Humidity <= damp && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Humidity > dry)
		{
			humidity = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Damp);
		}
		else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Humidity > damp)
		{
			humidity = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Humid);
		}
		m_HumidityText.transform.FindChild("Tab").GetComponent<UILabel>().text = humidity;
	}
	
	private void SetupScreenCondText() 
	{
		string heading = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_ScreenCondition) + ":";

		m_ScreenConditionText.GetComponent<UILabel>().text = heading;		
		string screenCond = string.Empty;
		// Low values are the good end here: 33 or less reads Clean, up to 66 reads Dirty, and
		// above 66 reads Filthy.
		float clean = 33f;
		float dirty = 66f;
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition <= clean)
		{
			screenCond = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Clean);
		}
		else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition <= dirty && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition > clean)
		{
			screenCond = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Dirty);
		}
		else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition > dirty)
		{
			screenCond = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Filthy);
		}
		m_ScreenConditionText.transform.FindChild("Tab").GetComponent<UILabel>().text = screenCond;	
	}
}
