/*
 * Fills the size panel for the currently selected spider: a header with the localised size class,
 * the detail text, a per-species size picture, and either a hand or, for the "Robot" species, a
 * person figure for scale. The hand image is resized according to the size class.
 */
using UnityEngine;

public class Size : MonoBehaviour
{
  
    [SerializeField]
    private UILabel m_Header;

    [SerializeField]
    private UILabel m_Description;

    [SerializeField]
    private GameObject m_Spider;

    [SerializeField]
    private GameObject m_Hand;

    [SerializeField]
    private GameObject m_Person;

    public void Init()
    {
        // Size class and detail text both come from the currently selected spider's info record.
        string lSize = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.sizeMain;
        m_Description.text = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.sizeDetail;

        this.GetSpiderPicture(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species);

        // Only the "Robot" species shows the person figure; every other species shows the hand.
        if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species != "Robot")
        {
            m_Person.SetActive(false);
            m_Hand.SetActive(true);
            switch (lSize)
            {
                case "SMALL":

                    m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Size) + ": " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Size_Small);

                    // The hand is drawn largest for SMALL (503×424) and smallest for LARGE
                    // (307×259); MEDIUM and any unrecognised value use 400×337.
                    m_Hand.GetComponent<UITexture>().SetDimensions(503, 424);
                    break;
                case "MEDIUM":

                    m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Size) + ": " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Size_Medium);

                    m_Hand.GetComponent<UITexture>().SetDimensions(400, 337);
                    break;
                case "LARGE":

                    m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Size) + ": " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Size_Large);

                    m_Hand.GetComponent<UITexture>().SetDimensions(307, 259);
                    break;
                // Any size string other than the three known values is shown as Medium.
                default:

                    m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Size) + ": " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Size_Medium);

                    m_Hand.GetComponent<UITexture>().SetDimensions(400, 337);
                    break;
            }
        }
        else
        {
            m_Person.SetActive(true);
            m_Hand.SetActive(false);
        }
    }

    /// <summary>
    /// Loads "Spiders/&lt;species&gt;/Size" from Resources; if that texture is missing it retries
    /// once with the "Debug" species, and the Debug call assigns whatever it loaded, even null,
    /// which ends the recursion.
    /// </summary>
    private void GetSpiderPicture(string lSpecies)
    {
        Texture2D lTexture;
        
        string lDebug = "Debug";

        lTexture = Resources.Load<Texture2D>("Spiders/" + lSpecies + "/" + "Size");

        if (!lSpecies.Equals(lDebug))
        {
            if (lTexture == null)
            {
                this.GetSpiderPicture(lDebug);
            }
            else
            {
                m_Spider.GetComponent<UITexture>().mainTexture = lTexture;
            }
        }
        else
        {
            m_Spider.GetComponent<UITexture>().mainTexture = lTexture;
        }
    }
}
