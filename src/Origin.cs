/*
 * Fills an origin info popup from the current spider record held by SpiderDataController. It sets
 * a localised header, puts the temperature and humidity bounds into the origin text, and shows or
 * hides the extra panels by species. The first origin-detail value picks which side the text sits
 * on, and together with the second it places the location marker.
 */
using UnityEngine;

public class Origin : MonoBehaviour {
	[SerializeField]
	private UILabel    m_Header;
	[SerializeField]
	private GameObject m_Description;
	[SerializeField]
	private GameObject m_Location;
	[SerializeField]
	private GameObject m_Classified;
	[SerializeField]
	private GameObject m_ZombieLocations;
	
	public void Init()
	{
		m_Header.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.InfoPopup_Origin);
		
		// {T1} and {T2} take elements 0 and 1 of temperatureRange, so both ranges need at least
		// two entries or indexing throws; for example "{T1}-{T2}" with [20, 28] becomes "20-28".
		string text = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.originText.Replace("{T1}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperatureRange[0].ToString ());
		text = text.Replace ("{T2}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperatureRange[1].ToString ());
		text = text.Replace ("{H1}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.humidityRange[0].ToString ());
		text = text.Replace ("{H2}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.humidityRange[1].ToString ());
		
		m_Description.GetComponent<UILabel>().text = text;
		
		// The sign of the marker's x picks the side for the text, placing it opposite the marker;
		// exactly zero keeps whatever positions the labels already had.
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.originDetail[0] > 0)
		{
			m_Description.transform.localPosition = new Vector3 (-240, m_Description.transform.localPosition.y, m_Description.transform.localPosition.z);
			m_Header.transform.localPosition = new Vector3(-370, m_Header.transform.localPosition.y, m_Header.transform.localPosition.z);
		}
		else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.originDetail[0] < 0)
		{
			m_Description.transform.localPosition = new Vector3 (234.2f, m_Description.transform.localPosition.y, m_Description.transform.localPosition.z);
			m_Header.transform.localPosition = new Vector3(99.5f, m_Header.transform.localPosition.y, m_Header.transform.localPosition.z);
		}
		
		// Species is matched by exact, case-sensitive string equality, and any other value hides
		// both panels.
		if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species == "Robot")
		{
			m_Classified.SetActive (true);
			m_ZombieLocations.SetActive (false);
		}
		else if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species == "Zombie")
		{
			m_Classified.SetActive (false);
			m_ZombieLocations.SetActive (true);
		}
		else
		{
			m_Classified.SetActive (false);
			m_ZombieLocations.SetActive (false);
		}
		
		// originDetail is used directly as local x and y, so [150, -40] places the marker at (150,
		// -40, 0).
		m_Location.transform.localPosition = new Vector3(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.originDetail[0], SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.originDetail[1], 0);
	}
}
