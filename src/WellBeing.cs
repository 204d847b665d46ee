/*
 * Drives the well-being page: a health word, a rounded-up percentage, an animated progress bar and
 * a gem-priced full-heal button, all read from the spider's health in SpiderDataController.
 * SetHealthButton stores the price in m_HealPrice, and HealButton later charges that price.
 * SetHealthText stores the word that GetHealthText returns. A successful heal sets health to 100,
 * restarts the bar animation from zero and runs the label and button setup again.
 */
using System.Collections;
using UnityEngine;

public class WellBeing : MonoBehaviour
{
	[SerializeField] private UIProgressBar m_LevelProgress;
	[SerializeField] private UISprite m_IconFill;
	[SerializeField] private GameObject m_FullHealthOn;
	[SerializeField] private GameObject m_FullHealthOff;
	
	/// <summary>
	/// Stays zero until SetHealthButton runs, and keeps its previous value when health is above 99
	/// and the paid button is hidden.
	/// </summary>
	private int m_HealPrice;
	
	/// <summary>
	/// Holds the last word chosen by SetHealthText; it is null before Init runs.
	/// </summary>
	private string m_Health;
	
	public void Init() 
	{
		SetHeader();
		SetHealthText();			
		HealthLevelText();
		SetHealthButton();
	}
	
	public string GetHealthText()
	{
		return m_Health;
	}
	
	/// <summary>
	/// Refreshes everything except the header and the bar; the bar only animates through
	/// SetHealthValue.
	/// </summary>
	public void UpdateHappinessGUI()
	{
		SetHealthText();
		HealthLevelText();
		SetHealthButton();
	}
	
	public void HealButton()
	{
		// The heal price comes from SetHealthButton, so it must run first. The labels and
		// button are refreshed after a heal.
		if(SingletonMonoBehaviour<PlayerDataController>.Instance.GemCheck(m_HealPrice))
		{
			// Health is set straight to 100, so after the refresh the full-health button switches
			// to its off state.
			SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health = 100;
			SetHealthValue();
			UpdateHappinessGUI();
		}
	}
	
	private void SetHeader()
	{
		string wellbeingHeader = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_WellBeing) + ":";
		
		gameObject.transform.FindChild("Header").GetComponent<UILabel>().text = wellbeingHeader;
	}
	
	private void SetHealthText()
	{
		string health = string.Empty;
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
		m_Health = health;
		gameObject.transform.FindChild("HealthText").GetComponent<UILabel>().text = health;
	}
	
	public void SetHealthValue()
	{
		// The bar and the icon fill restart from 0 on every call, so the animation replays from
		// empty.
		m_LevelProgress.value = 0;
		m_IconFill.fillAmount = 0;
		StartCoroutine(IncreaseBar());
	}
	
	private IEnumerator IncreaseBar()
	{
		// Both fills grow by 0.025 at the end of each frame until the bar reaches health/100, so
		// full health takes 40 frames. The check runs before each step, which means the bar can
		// finish up to one step past the target. The icon fill just follows the same steps.
		while(m_LevelProgress.value < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health / 100)
		{
			m_LevelProgress.value += 0.025f;
			m_IconFill.fillAmount += 0.025f;
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	private void HealthLevelText()
	{
		// Health is rounded up, so 66.2 reads "67%".
		float wellBeing = Mathf.Ceil(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health);
		int wellBeingString = (int)wellBeing;

		var wellBeingResults = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Health) + ": " + wellBeingString.ToString() + "%";
		gameObject.transform.FindChild("HealthLevel").GetComponent<UILabel>().text = wellBeingResults;
	}
	
	private void SetHealthButton()
	{
        var fullHealthON = false;
                
		m_FullHealthOn.transform.FindChild("Text").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_FullHealth);
		m_FullHealthOff.transform.FindChild("Text").GetComponent<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_FullHealth);
        
        // Health above 99 counts as full, so 99.5 shows the off button with no price.
        if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health <= 99)
        {
            fullHealthON = true;
        }
        
        if(fullHealthON)
        {
			m_FullHealthOn.SetActive(true);
			m_FullHealthOff.SetActive(false);
			//HealthPrice
			float unHealthy = 33f;
			float healthy = 66f;
			// Lower health costs more to restore: 33 or less costs 3, above 33 up to 66 costs 2,
			// and above 66 costs 1.
			if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health <= unHealthy)
			{
				m_HealPrice = 3;		
				m_FullHealthOn.transform.FindChild("Price").gameObject.GetComponent<UILabel>().text = m_HealPrice.ToString();
			}
			else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health <= healthy && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health > unHealthy)
			{
				m_HealPrice = 2;
				m_FullHealthOn.transform.FindChild("Price").gameObject.GetComponent<UILabel>().text = m_HealPrice.ToString();
			}
			else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_Health > healthy)
			{
				m_HealPrice = 1;
				m_FullHealthOn.transform.FindChild("Price").gameObject.GetComponent<UILabel>().text = m_HealPrice.ToString();
			}
		}
		else
		{
			m_FullHealthOn.SetActive(false);
			m_FullHealthOff.SetActive(true);
		}
	}
}
