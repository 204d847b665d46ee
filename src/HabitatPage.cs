/*
 * Fills the habitat page with a localised header and the current spider's habitat text. The
 * background is loaded from Resources, under Habitats/InfoBackgrounds, using the spider's
 * habitatImage name.
 */
using UnityEngine;

public class HabitatPage : MonoBehaviour {
	[SerializeField] private UILabel m_Header;
	[SerializeField] private UILabel m_Description;
	[SerializeField] private UITexture m_BGOverlay;

	public void Init() {
		m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.InfoPopup_Habitat );
		m_Description.text = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.habitatDetail;
		m_BGOverlay.mainTexture = Resources.Load<Texture>( "Habitats/InfoBackgrounds/" + SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.habitatImage );
	}
}
