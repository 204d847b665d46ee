/*
 * Drives one tile in the spider swap list. Init stores the spider's data and info and requests its
 * roster image, Update shows an alert while that spider needs attention, and the button event
 * switches habitat to that spider.
 */
using UnityEngine;

public class SpiderSwapButton : MonoBehaviour
{
// Members =====================================================================================
    #region Members

    [SerializeField] private UITexture m_SpiderImage;

    /// <summary>
    /// Displayed width in pixels; the height follows from the texture's aspect ratio.
    /// </summary>
    private const int m_MAX_SPIDER_WIDTH = 125;

    private SpiderData m_SpiderData;
    private SpiderInfo m_SpiderInfo;

    [SerializeField] private GameObject m_Alert;

    #endregion

// Init Method =================================================================================
    #region Init

    public void Init(SpiderData lSpiderData, SpiderInfo lSpiderInfo) {
        m_SpiderData = lSpiderData;
        m_SpiderInfo = lSpiderInfo;

        // Request roster texture.
        SingletonMonoBehaviour<SpiderResources>.Instance.GetRosterImage(lSpiderInfo.species, _DisplayTexture);
    }

    private void Update() {
        if(m_SpiderData == null) {
            // Nothing to check until Init has supplied the data.
            return;
        }
        // Uses the same thresholds as the attribute grid: health or mood under 50, screen
        // condition over 50, or floored temperature or humidity outside the species range. Unlike
        // the grid, no tutorial check applies.
        if(m_SpiderData.m_Health < 50 ||
           m_SpiderData.m_Mood < 50 ||
           m_SpiderData.m_ScreenCondition > 50 ||
           Mathf.Floor(m_SpiderData.m_Temp) < m_SpiderInfo.temperatureRange[0] ||
           Mathf.Floor(m_SpiderData.m_Temp) > m_SpiderInfo.temperatureRange[1] ||
           Mathf.Floor(m_SpiderData.m_Humidity) < m_SpiderInfo.humidityRange[0] ||
           Mathf.Floor(m_SpiderData.m_Humidity) > m_SpiderInfo.humidityRange[1])
        {
            m_Alert.SetActive(true);
        }
        else {
            m_Alert.SetActive(false);
        }
    }
    
    #endregion

// Custom Methods ==============================================================================
    #region Custom Methods

    /// <summary>
    /// Displays the texture.
    /// </summary>
    /// <param name="lTexture">The texture.</param>
    private void _DisplayTexture(Texture2D lTexture) {
        m_SpiderImage.mainTexture = lTexture;
        m_SpiderImage.MakePixelPerfect();
        // After MakePixelPerfect sets the native size, fixing the aspect and then setting the
        // width to 125 scales the height to match, so a 250x100 image becomes 125x50.
        m_SpiderImage.fixedAspect = true;
        m_SpiderImage.width = m_MAX_SPIDER_WIDTH;
    }
    
    #endregion

// UI Methods ==================================================================================
    #region UI Methods

    /// <summary>
    /// Button event to go to spider.
    /// </summary>
    public void ButtonEvent_GoToSpider() {
        SingletonMonoBehaviour<ChangeScene>.Instance.HabitatToHabitat(m_SpiderData, m_SpiderInfo);
    }
    
    #endregion
}
