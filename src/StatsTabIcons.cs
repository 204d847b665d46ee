/*
 * Fills the icon discs on the stats page with numbers and visuals read from the
 * SpiderDataController singleton. Each disc GameObject needs a "Detail/Text" label for its number.
 * The growth disc also has three coloured circles, and the mood disc also tints a "Colour" sprite
 * and swaps an "Icon" sprite. Numbers are truncated to whole values rather than rounded. Init
 * draws every disc once and keeps no state, so calling it again redraws from current data.
 */
using UnityEngine;

public class StatsTabIcons : MonoBehaviour
{
	[SerializeField] private GameObject m_GrowthLevel;
	[SerializeField] private GameObject m_Mood;
	[SerializeField] private GameObject m_WellBeing;
	[SerializeField] private GameObject m_Humidity;
	[SerializeField] private GameObject m_Temperature;
	[SerializeField] private GameObject m_ScreenCondition;
	
	
	public void Init()
	{
		SetupGrowthDisc();
		SetupMoodDisc();
		SetupWellBeingDisc();
		SetupHumidityDisc();
		SetupTemperatureDisc();
		SetupScreenDisc();
	}
	
	private void SetupGrowthDisc()
	{
		var exp = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderExp;
		// m_SpiderExp is printed with its own ToString, without the int cast that the other discs
		// use.
		var expToString = exp.ToString() + "%";
		var lifeStage = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_CurrentLifeStage;
		
		m_GrowthLevel.transform.FindChild("Detail").transform.FindChild("Text").GetComponent<UILabel>().text = expToString;
		var highlight = new Color(1f, 0.8f, 0f);
		var normal = new Color(0.11f, 0.08f, 0.05f);
		
		// The circles fill upward from Young: stage 1 lights Young, stage 2 lights Young and
		// Medium, stage 3 lights all three, and stage 0 or any other value lights none.
		switch(lifeStage)
		{
			case 3 : 
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Old").GetComponent<UISprite>().color = highlight;
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Medium").GetComponent<UISprite>().color = highlight;
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Young").GetComponent<UISprite>().color = highlight;
				break;
			case 2 : 
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Old").GetComponent<UISprite>().color = normal;
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Medium").GetComponent<UISprite>().color = highlight;
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Young").GetComponent<UISprite>().color = highlight;
				break;
			case 1 : 
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Old").GetComponent<UISprite>().color = normal;
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Medium").GetComponent<UISprite>().color = normal;
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Young").GetComponent<UISprite>().color = highlight;
				break;
			case 0 : 
			default :
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Old").GetComponent<UISprite>().color = normal;
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Medium").GetComponent<UISprite>().color = normal;
				m_GrowthLevel.transform.FindChild("GrowthCircles").transform.FindChild("Young").GetComponent<UISprite>().color = normal;
				break;
		}
	} 
	
	private void SetupMoodDisc()
	{
		float mood = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Mood;
		// Casting to int truncates, so a mood of 59.9 shows "59%".
		var moodToString = ((int)mood).ToString() + "%";
		
		m_Mood.transform.FindChild("Detail").transform.FindChild("Text").GetComponent<UILabel>().text = moodToString;
		
		// These colour bands use 30 and 60, not the 33 and 66 of the text labels, so a mood of 32
		// gets the middle colour while the text panel reads Unhappy.
		int sad = 30;
		int happy = 60;

		if (mood <= sad)
		{
			m_Mood.transform.FindChild("Colour").GetComponent<UISprite>().color = new Color(0.65f, 0.17f, 0.17f);
		}
		else if(mood <= happy && mood > sad)
		{
			m_Mood.transform.FindChild("Colour").GetComponent<UISprite>().color = new Color(0.65f, 0.4f, 0.17f);
		}
		else if(mood > happy)
		{
			m_Mood.transform.FindChild("Colour").GetComponent<UISprite>().color = new Color(0.51f, 0.65f, 0.16f);
		}
		
		// The icon index is the tens digit of the mood: 47.5 becomes 4.75, which truncates to 4
		// and gives happiness_005. Moods from 90 up give index 9, 10 or higher, and all of these
		// show happiness_010. A mood above -10 but below 0 also truncates to 0.
		float mood2 = mood / 10;
		int index = (int)mood2;
		
		switch (index) 
		{
			case 0:  m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_001"; 
				break;     
			case 1:  m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_002"; 
				break;        
			case 2:  m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_003"; 
				break;        
			case 3:  m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_004"; 
				break;        
			case 4:  m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_005"; 
				break;        
			case 5:  m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_006"; 
				break;        
			case 6:  m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_007"; 
				break;        
			case 7:  m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_008"; 
				break;        
			case 8:  m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_009"; 
				break;       
			case 9:  m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_010"; 
				break;
			case 10:  m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_010"; 
				break;            
			default: m_Mood.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = "happiness_010"; 
				break;                       
		}
	}
	
	private void SetupWellBeingDisc()
	{
		float wellBeing = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health;
		// The percent truncates, so health 66.9 shows "66%" here while the well-being page, which
		// rounds up, shows 67%.
		var wellBeingToString = ((int)wellBeing).ToString() + "%";
		
		m_WellBeing.transform.FindChild("Detail").transform.FindChild("Text").GetComponent<UILabel>().text = wellBeingToString;
	}
	
	private void SetupHumidityDisc()
	{
		// Humidity is printed raw with a percent sign, with no scaling to the spider's range.
		float humidity = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Humidity;
		var humidityToString = ((int)humidity).ToString() + "%";
		
		m_Humidity.transform.FindChild("Detail").transform.FindChild("Text").GetComponent<UILabel>().text = humidityToString;
	}
	
	private void SetupTemperatureDisc()
	{
		float temp = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Temp;
		// The degree sign is appended as a char, and the value truncates toward zero, so 24.9
		// shows "24°C" and -0.5 shows "0°C".
		char degrees = '°';
		var tempToString = ((int)temp).ToString() + degrees + "C";
		
		m_Temperature.transform.FindChild("Detail").transform.FindChild("Text").GetComponent<UILabel>().text = tempToString;
	}
	
	private void SetupScreenDisc()
	{
		float screenCondition = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition;
		// Uses the same truncated percent format as the health and humidity discs.
		var scrnCondToString = ((int)screenCondition).ToString() + "%";
		
		m_ScreenCondition.transform.FindChild("Detail").transform.FindChild("Text").GetComponent<UILabel>().text = scrnCondToString;
	}
}
