/*
 * Fills the info page with the current spider's magnified picture and local species name. It also
 * sets up the five tab unlockers, which all receive the same data-piece total.
 */
using UnityEngine;

public class Info : MonoBehaviour {
	[SerializeField] private UITexture m_SpiderImage;
	[SerializeField] private UILabel m_Header;
	[SerializeField] private TabUnlocker m_Habitat;
	[SerializeField] private TabUnlocker m_Origin;
	[SerializeField] private TabUnlocker m_Description;
	[SerializeField] private TabUnlocker m_Size;
	[SerializeField] private TabUnlocker m_Temperament;

	public void Init() {
		GetSpiderPicture( SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.species );
		m_SpiderImage.MakePixelPerfect();
		m_Header.text = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.localSpecies;

		// The total grows by five for each store index step. A store index of 0 gives 5, and an
		// index of 2 gives (2+1)*5 = 15.
		int _dataPieceTotal = ( SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex + 1 )*5;

		m_Habitat.Init( _dataPieceTotal );
		m_Origin.Init( _dataPieceTotal );
		m_Description.Init( _dataPieceTotal );
		m_Size.Init( _dataPieceTotal );
		m_Temperament.Init( _dataPieceTotal );
	}

	private void GetSpiderPicture( string lSpecies ) {
		string _defaultSpiderName = "Debug";
		// A species with no picture falls back to "Debug". If "Debug" is also missing, the check
		// on the species name stops further recursion and a null texture is assigned.
		Texture2D _spiderTexture = Resources.Load<Texture2D>( "Spiders/" + lSpecies + "/Magnified" );
		if( !lSpecies.Equals( _defaultSpiderName )
		    && _spiderTexture == null ) {
			GetSpiderPicture( _defaultSpiderName );
		}
		else {
			m_SpiderImage.mainTexture = _spiderTexture;
		}
	}
}
