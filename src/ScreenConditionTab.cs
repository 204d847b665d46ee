/*
 * Shows how dirty the spider's screen is and offers a clean action once it is dirty enough. Every
 * display method reads m_ScreenCondition, a 0–100 dirtiness value, from the SpiderDataController
 * singleton. Init fills the labels and button once, and UpdateDirtGUI refreshes everything except
 * the header. SetDirtValue animates the bar separately.
 */
using System.Collections;
using UnityEngine;

public class ScreenConditionTab : MonoBehaviour
{
    [SerializeField] private UIProgressBar m_LevelProgress;
    [SerializeField] private ScreenCondition m_ScreenCondition;
    [SerializeField] private GameObject m_CleanMeOn;
    [SerializeField] private GameObject m_CleanMeOff;

    /// <summary>
    /// The localised dirt word last shown, returned by GetDirtLevelText. It stays null until Init
    /// runs.
    /// </summary>
    private string m_DirtLevel;

	public void Init()
	{
        SetHeader();
        SetDirtText();
        DirtLevelText();
        SetCleanMeButton();
	}

    public string GetDirtLevelText()
    {
        return m_DirtLevel;
    }

    public void UpdateDirtGUI()
    {
        SetDirtText();
        DirtLevelText();
        SetCleanMeButton();
    }

    public void CleanMeButton()
    {
        // The button only opens the cleaning popup; the dirtiness itself is not changed here.
        SingletonMonoBehaviour<GameUI>.Instance.ScreenConditionPopup.StartPopup();
    }

    private void SetHeader()
    {
        string text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_ScreenCondition);
        gameObject.transform.FindChild("Header").GetComponent<UILabel>().text = text;
    }

    private void SetDirtText()
    {
        string dirt = string.Empty;
        // Up to 33 is Clean, above 33 up to 66 is Dirty, and above 66 is Filthy. For example, 50
        // reads as Dirty and 70 as Filthy.
        float dirty_03 = 33;
        float dirty_07 = 66;
        
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition <= dirty_03)
        {
            dirt = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Clean);
        }
        else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition <= dirty_07 && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition > dirty_03)
        {
            dirt = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Dirty);
        }
        else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition > dirty_07)
        {
            dirt = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Filthy);
        }

        m_DirtLevel = dirt;
        gameObject.transform.FindChild("DirtText").GetComponent<UILabel>().text = dirt;
    }

	/// <summary>
	/// Restarts the bar from zero. Init does not call this, so the bar stays where it was until
	/// this runs.
	/// </summary>
	public void SetDirtValue()
	{
		m_LevelProgress.value = 0f;
		StartCoroutine(IncreaseBar());
	}

	/// <summary>
	/// Steps 0.025 per frame toward dirtiness / 100. For example, 66 stops after 27 steps, once the
	/// bar value passes 0.66.
	/// </summary>
	private IEnumerator IncreaseBar()
	{
		while (m_LevelProgress.value < (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition / 100f))
		{
			m_LevelProgress.value += .025f;
			yield return new WaitForEndOfFrame();
		}

	}
    
    private void DirtLevelText()
    {
        float progress = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition;
        // The cast truncates, so 45.9 displays as 45%.
        int progressValue = (int)progress;
        string progressText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_Dirtiness) + ": " + progressValue.ToString() + "%";
        gameObject.transform.FindChild("DirtLevel").GetComponent<UILabel>().text = progressText;
    }

    private void SetCleanMeButton()
    {
        bool bolEnablePress = false;

        m_CleanMeOn.GetComponentInChildren<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_CleanMe);
        m_CleanMeOff.GetComponentInChildren<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.SpiderStats_CleanMe);
        
        // The clean button turns on at the same threshold, above 33, where the label stops reading
        // Clean.
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_ScreenCondition > 33) 
        {
            bolEnablePress = true;
        }

        if (bolEnablePress) 
        {
            m_CleanMeOn.SetActive(true);
            m_CleanMeOff.SetActive(false);
        }
        else 
        {
            m_CleanMeOn.SetActive(false);
            m_CleanMeOff.SetActive(true);
        }
    }
}
