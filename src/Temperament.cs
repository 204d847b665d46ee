/*
 * Fills the temperament panel for the currently selected spider: a localised header, one of
 * several spider images chosen by temperament, and three stat bars labelled speed, aggression and
 * venom. Init resets the bars to zero, and IncreaseBars later fills them toward the spider's
 * values with one coroutine per bar.
 */
using UnityEngine;
using System.Collections;

public class Temperament : MonoBehaviour
{
  
    [SerializeField]
    private UILabel m_Header;

    [SerializeField]
    private UILabel m_Description;

    /// <summary>
    /// Indexed directly by temperament: 0 aggressive, 1 docile, 2 fast, 3 very aggressive, so the
    /// array needs at least four entries.
    /// </summary>
    [SerializeField]
    private GameObject[] m_Spider;

    [SerializeField]
    private GameObject m_SpeedBar;

    [SerializeField]
    private GameObject m_AggressionBar;

    [SerializeField]
    private GameObject m_VenomBar;

    public void Init()
    {
        string lTemper = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperamentMain;
        m_Description.text = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperamentDetail;

        // The switch matches the exact upper-case strings from the spider info; an unlisted value
        // falls to default, leaving the header and images as they were.
        switch (lTemper)
        {
            case "DOCILE":

                m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Temperament) + ": " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Temperament_Docile);

                // Every image is hidden first so that only the one chosen below stays visible.
                foreach (GameObject lObject in m_Spider)
                {
                    lObject.SetActive(false);
                }

                m_Spider[1].SetActive(true);
                
                break;
            case "DOCILE, SLOW":
                
                m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Temperament) + ": " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Temperament_Docile) + ", " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Temperament_Slow);

                foreach (GameObject lObject in m_Spider)
                {
                    lObject.SetActive(false);
                }

                m_Spider[1].SetActive(true);
                
                break;
            case "AGGRESSIVE":

                m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Temperament) + ": " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Temperament_Aggressive);

                foreach (GameObject lObject in m_Spider)
                {
                    lObject.SetActive(false);
                }

                m_Spider[0].SetActive(true);
                
                break;
            case "VERY AGGRESSIVE":

                m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Temperament) + ": " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Temperament_VeryAggressive);

                foreach (GameObject lObject in m_Spider)
                {
                    lObject.SetActive(false);
                }

                m_Spider[3].SetActive(true);
                break;

            case "FAST":

                m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Temperament) + ": " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Temperament_Fast);

                foreach (GameObject lObject in m_Spider)
                {
                    lObject.SetActive(false);
                }

                m_Spider[2].SetActive(true);
                break;
            // "FAST AGGRESSIVE" reuses the fast image (index 2) while the header names both
            // traits.
            case "FAST AGGRESSIVE":

                m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Temperament) + ": " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Temperament_Fast) + ", " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Temperament_Aggressive);

                foreach (GameObject lObject in m_Spider)
                {
                    lObject.SetActive(false);
                }

                m_Spider[2].SetActive(true);
                break;
            
            default:
                break;
        }

        // Bars are zeroed here so they start empty until IncreaseBars runs.
        m_SpeedBar.GetComponentInChildren<UIProgressBar>().value = 0;
        m_AggressionBar.GetComponentInChildren<UIProgressBar>().value = 0;
        m_VenomBar.GetComponentInChildren<UIProgressBar>().value = 0;

        m_SpeedBar.GetComponentInChildren<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Speed);
        m_AggressionBar.GetComponentInChildren<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Aggression);
        m_VenomBar.GetComponentInChildren<UILabel>().text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Venom);
    }

    /// <summary>
    /// Each bar is zeroed again before its coroutine starts, so calling this again replays the fill
    /// from empty.
    /// </summary>
    public void IncreaseBars()
    {
        m_SpeedBar.GetComponentInChildren<UIProgressBar>().value = 0;
        StartCoroutine(IncreaseSpeedBar());

        m_AggressionBar.GetComponentInChildren<UIProgressBar>().value = 0;
        StartCoroutine(IncreaseAggroBar());

        m_VenomBar.GetComponentInChildren<UIProgressBar>().value = 0;
        StartCoroutine(IncreaseVenomBar());
    }

    IEnumerator IncreaseSpeedBar()
    {
        // Adds 0.01 per frame until the value reaches the spider's speed stat; a target of 0.5
        // takes about 50 frames and can overshoot by less than one step.
        while (m_SpeedBar.GetComponentInChildren<UIProgressBar>().value < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperamentSpeed)
        {
            m_SpeedBar.GetComponentInChildren<UIProgressBar>().value += 0.01f;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator IncreaseAggroBar()
    {
        // Same fill as the speed bar, stopping at the spider's aggression value.
        while (m_AggressionBar.GetComponentInChildren<UIProgressBar>().value < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperamentAggro)
        {
            m_AggressionBar.GetComponentInChildren<UIProgressBar>().value += 0.01f;
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator IncreaseVenomBar()
    {
        // Same fill again, stopping at the spider's venom value; a target of 0 or less leaves the
        // bar empty.
        while (m_VenomBar.GetComponentInChildren<UIProgressBar>().value < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperamentVenom)
        {
            m_VenomBar.GetComponentInChildren<UIProgressBar>().value += 0.01f;
            yield return new WaitForEndOfFrame();
        }
    }
}
