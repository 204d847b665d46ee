/*
 * Tints the info popup's six colour-coded sections from hex colour strings. ChangeColours takes
 * one string per section and passes each one to a private helper. The helper converts the string
 * with HexToColor.HexConverter and writes the result to every sprite of that section. Nothing is
 * cached, so each call converts every string again.
 */
using UnityEngine;

public class ChangeColour : MonoBehaviour {
	/// <summary>
	/// Each of the six sections has a tab, and each section except info also has an unlock disc, a
	/// slice of the main disc and a page background. Info has a tab and a background only.
	/// </summary>
	[Header( "-= Tabs =-" )]
	[SerializeField] private UISprite m_InfoTab;
	[SerializeField] private UISprite m_HabitatTab;
	[SerializeField] private UISprite m_OriginTab;
	[SerializeField] private UISprite m_DescriptionTab;
	[SerializeField] private UISprite m_SizeTab;
	[SerializeField] private UISprite m_TempermentTab;

	[Header( "-= Unlock Discs =-" )]
	[SerializeField] private UISprite m_HabitatDisc;
	[SerializeField] private UISprite m_OriginDisc;
	[SerializeField] private UISprite m_DescriptionDisc;
	[SerializeField] private UISprite m_SizeDisc;
	[SerializeField] private UISprite m_TempermentDisc;

	[Header( "-= Main Discs Slice =-" )]
	[SerializeField] private UISprite m_HabitatSlice;
	[SerializeField] private UISprite m_OriginSlice;
	[SerializeField] private UISprite m_DescriptionSlice;
	[SerializeField] private UISprite m_SizeSlice;
	[SerializeField] private UISprite m_TempermentSlice;

	[Header( "-= Page Background =-" )]
	[SerializeField] private UISprite m_InfoBG;
	[SerializeField] private UISprite m_HabitatBG;
	[SerializeField] private UISprite m_OriginBG;
	[SerializeField] private UISprite m_DescriptionBG;
	[SerializeField] private UISprite m_SizeBG;
	[SerializeField] private UISprite m_TempermentBG;

	/// <summary>
	/// The arguments follow the section order: info, habitat, origin, description, size,
	/// temperament. The sections are tinted in that same order.
	/// </summary>
	public void ChangeColours( string lInfoColour, string lHabitatColour, string lOriginColour, string lDescriptionColour, string lSizeColour, string lTempermentColour ) {
		ChangeInfoColour( lInfoColour );
		ChangeHabitatColour( lHabitatColour );
		ChangeOriginColour( lOriginColour );
		ChangeDescriptionColour( lDescriptionColour );
		ChangeSizeColour( lSizeColour );
		ChangeTempermentColour( lTempermentColour );
	}
	
	/// <summary>
	/// Info has no disc or slice, so only its tab and page background take the colour.
	/// </summary>
	private void ChangeInfoColour( string lColour ) {
		m_InfoTab.color = HexToColor.HexConverter( lColour );
		m_InfoBG.color = HexToColor.HexConverter( lColour );
	}

	/// <summary>
	/// The tab, unlock disc, main-disc slice and page background all get the same colour. The
	/// string is converted once for each sprite rather than once for the section, and the same
	/// holds for every helper below.
	/// </summary>
	private void ChangeHabitatColour( string lColour ) {
		m_HabitatTab.color = HexToColor.HexConverter( lColour );
		m_HabitatDisc.color = HexToColor.HexConverter( lColour );
		m_HabitatSlice.color = HexToColor.HexConverter( lColour );

		m_HabitatBG.color = HexToColor.HexConverter( lColour );
	}
	
	private void ChangeOriginColour( string lColour ) {
		m_OriginTab.color = HexToColor.HexConverter( lColour );
		m_OriginDisc.color = HexToColor.HexConverter( lColour );
		m_OriginSlice.color = HexToColor.HexConverter( lColour );

		m_OriginBG.color = HexToColor.HexConverter( lColour );
	}

	private void ChangeDescriptionColour( string lColour ) {
		m_DescriptionTab.color = HexToColor.HexConverter( lColour );
		m_DescriptionDisc.color = HexToColor.HexConverter( lColour );
		m_DescriptionSlice.color = HexToColor.HexConverter( lColour );

		m_DescriptionBG.color = HexToColor.HexConverter( lColour );
	}

	private void ChangeSizeColour( string lColour ) {
		m_SizeTab.color = HexToColor.HexConverter( lColour );
		m_SizeDisc.color = HexToColor.HexConverter( lColour );
		m_SizeSlice.color = HexToColor.HexConverter( lColour );

		m_SizeBG.color = HexToColor.HexConverter( lColour );
	}
	
	private void ChangeTempermentColour( string lColour ) {
		m_TempermentTab.color = HexToColor.HexConverter( lColour );
		m_TempermentDisc.color = HexToColor.HexConverter( lColour );
		m_TempermentSlice.color = HexToColor.HexConverter( lColour );

		m_TempermentBG.color = HexToColor.HexConverter( lColour );
	}
}
