/*
 * Fills the description page for the current spider. The name label is a localised "Name" prefix
 * followed by latinMain, and latinDetail becomes the body text.
 */
using UnityEngine;

public class Description : MonoBehaviour {
	[SerializeField] private UILabel m_SpiderName;
	[SerializeField] private UILabel m_Description;
	[SerializeField] private GameObject m_ScrollImage;
	[SerializeField] private GameObject m_RobotImages;

	public void Init() {
		m_SpiderName.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( LocalisationEnum.Name ) + ": " + SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.latinMain;
		m_Description.text = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.latinDetail;

		// Only the species "Robot" shows the robot images. Every other species shows the scroll
		// image instead.
		if(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species != "Robot"){

			m_RobotImages.SetActive(false);
			m_ScrollImage.SetActive(true);

		}else{

			m_RobotImages.SetActive(true);
			m_ScrollImage.SetActive(false);
		
		}

	}
}
