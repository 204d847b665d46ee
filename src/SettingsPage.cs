/*
 * Options page for child lock, music, restoring purchases, Facebook login and copying the
 * anonymous ID. Init reads the stored settings, places each slider from its stored bool and then
 * applies it through UpdateChildLock or UpdateMusic, which colour the labels and write the setting
 * back with SetSettingCloud. m_InitialSetup blocks analytics events and music changes while Init
 * applies the stored values. EndOfInitialSetup clears it after a frame end, so only later slider
 * moves count as player actions.
 */
using UnityEngine;
using System.Collections;
using System;

public class SettingsPage : MonoBehaviour
{
	[SerializeField]
    UILabel m_VersionLabel;
	
	[SerializeField]
	UILabel m_FuzzNetID;
	
	
	private UISlider 	m_ChildLockSlider;
	private UILabel 	m_childLockOn;
	private UILabel 	m_ChildLockOff;
	private UILabel 	m_ChildLockDescription;

	private UISlider 	m_MusicSlider;
	private UILabel 	m_MusicOn;
	private UILabel 	m_MusicOff;

	/// <summary>
	/// The selected option's label is white; the other uses the dark colour.
	/// </summary>
	private Color 		m_OnTextColour = new Color(1.0f,1.0f,1.0f);
	private Color 		m_OffTextColor = new Color(0.16f,0.14f,0.07f);
	
	/// <summary>
	/// True while Init applies stored values; only then do the Update methods skip logging events
	/// and starting or stopping music.
	/// </summary>
	private bool		m_InitialSetup = true;

	public void Init()
	{
		// Set again on each Init, so reopening the page applies stored values without firing
		// events.
		m_InitialSetup = true;
        m_VersionLabel.text = string.Format("v{0}", BuildConfig.GetData("AppVersion"));
		string lAnonmousIdentifier = string.Empty;
		
		// The identifier is read through an out parameter and shown as "ID: " followed by it.
		User.Instance.GetSetting("AnonymousIdentifier", out lAnonmousIdentifier);
		m_FuzzNetID.text = "ID: " + lAnonmousIdentifier;


        float lChildLockDefault = 0.0f;;
        if(User.Instance.GetBool("ChildLockActive") == true)
        {
            lChildLockDefault = 1.0f;
        }
        else
        {
            lChildLockDefault = 0.0f;
        }

		GameObject lChildLock = gameObject.transform.FindChild("ChildLock").gameObject;
		
		m_childLockOn = lChildLock.transform.FindChild("On").GetComponent< UILabel >();
		m_childLockOn.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.On );
		
		m_ChildLockOff = lChildLock.transform.FindChild("Off").GetComponent< UILabel >();
		m_ChildLockOff.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Off );
		
		
		m_ChildLockSlider = lChildLock.GetComponentInChildren< UISlider >();
		m_ChildLockSlider.value = lChildLockDefault;


		m_ChildLockDescription = lChildLock.transform.FindChild("Description").GetComponent< UILabel >();
		
		// Runs once with the stored value, which also writes that same value back with
		// SetSettingCloud.
		UpdateChildLock();
		

        float lMusicDefault;
        if(User.Instance.GetBool("MusicActive") == true)
        {
            lMusicDefault = 1.0f;
        }
        else
        {
            lMusicDefault = 0.0f;
        }


        GameObject lMusic = gameObject.transform.FindChild("Music").gameObject;
		
		m_MusicOn = lMusic.transform.FindChild("On").GetComponent< UILabel >();
		m_MusicOn.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.On );
		
		m_MusicOff = lMusic.transform.FindChild("Off").GetComponent< UILabel >();
		m_MusicOff.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Off );
		
		
		m_MusicSlider = lMusic.GetComponentInChildren<UISlider>();
		m_MusicSlider.value = lMusicDefault;
		
		UpdateMusic();
		

      	gameObject.transform.FindChild("RestorePurchases").FindChild("Text").GetComponent< UILabel >().text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.RestorePurchases );
      	
		if(FFFacebook.IsLoggedIn() == true)
		{
			gameObject.transform.FindChild("FacebookConnect").FindChild("Text").GetComponent< UILabel >().text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.LogOut );
		}
      	else
      	{
      		gameObject.transform.FindChild("FacebookConnect").FindChild("Text").GetComponent< UILabel >().text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Connect );
      	}

        gameObject.transform.FindChild("Header").GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Options);
    }
    /// <summary>
    /// Waits for the end of the frame before clearing the flag, so slider changes during the
    /// opening frame are still treated as setup.
    /// </summary>
    public IEnumerator EndOfInitialSetup()
    {
        yield return new WaitForEndOfFrame();

        if (m_InitialSetup)
        {
            Debug.Log("[settings]m_InitialSetup = false");
            m_InitialSetup = false;
        }
    }
	
	public void UpdateChildLock() 
	{
		// The cast truncates, so only a value of exactly 1 counts as on; for example 0.6 becomes 0
		// and takes the off branch.
		int lValue = (int)m_ChildLockSlider.value;
		
		if(lValue == 1)
		{
			m_childLockOn.color = m_OnTextColour;
			m_ChildLockOff.color = m_OffTextColor;

			m_ChildLockDescription.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Options_ChildLockOn );
			
			User.Instance.SetSettingCloud("ChildLockActive", true);

            if (m_InitialSetup == false && RSPCore.useAnalytics)
            {
                SpidersMetrics.LogEvent("ChildMode On", false);
            }
		}
		else if(lValue == 0)
		{ 
			m_ChildLockOff.color = m_OnTextColour;
			m_childLockOn.color = m_OffTextColor;
			
			m_ChildLockDescription.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Options_ChildLockOff );

			User.Instance.SetSettingCloud("ChildLockActive", false);

            if (m_InitialSetup == false && RSPCore.useAnalytics)
            {
                SpidersMetrics.LogEvent("ChildMode Off", false);
            }
        }
	}

	public void UpdateMusic()
	{
		int lValue = (int)m_MusicSlider.value;
		
		if(lValue == 1)
		{
			m_MusicOn.color = m_OnTextColour;
			m_MusicOff.color = m_OffTextColor;
			
			User.Instance.SetSettingCloud("MusicActive", true);

			if(m_InitialSetup == false)
			{
				if(RSPCore.useAnalytics)
				{
					SpidersMetrics.LogEvent("Music ON", false);
				}

				// Music restarts only when the menu UI exists and the roster or store menu is
				// active, with a sound chosen to match that screen.
				if(MenuUI.Instance != null)
				{
					if(MenuUI.Instance.RosterMenu.gameObject.activeInHierarchy == true)
					{
						GameController.Instance.m_AmbientMusic = FFPooledAudio.FFAudioPoolManager.Instance.Play("AmbientMusic", "Roster");
					}
					else if(MenuUI.Instance.StoreMenu.gameObject.activeInHierarchy == true)
					{
						GameController.Instance.m_AmbientMusic = FFPooledAudio.FFAudioPoolManager.Instance.Play("AmbientMusic", "Store");
					}
				}
			}
		}
		else if(lValue == 0)
		{
			m_MusicOff.color = m_OnTextColour;
			m_MusicOn.color = m_OffTextColor;
			
			User.Instance.SetSettingCloud("MusicActive", false);
			
			if(m_InitialSetup == false)
			{
				if(RSPCore.useAnalytics)
				{
					SpidersMetrics.LogEvent("Music OFF", false);
				}

				// Turning music off stops the current ambient track if one is playing.
				if(GameController.Instance.m_AmbientMusic != null)
				{
					GameController.Instance.m_AmbientMusic.Stop();	
				}
			}
		}
	}  

	//  Restore Purchases
	public void ButtonEvent_RestorePurchases()
	{
		// The callback shows a localised alert saying whether the restore succeeded.
		Action<bool> lSuccess = (bool success) =>
		{
			if(success == true)
			{
				UI.Instance.TextAlertPopup.StartPopup(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.PurchasesRestored));
			}
			else
			{
				UI.Instance.TextAlertPopup.StartPopup(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.UnableToRestorePurchases));
			}
		};

		BrivaRo.Store.IAPManager.Instance.Provider.RestorePurchases(lSuccess);
	}
	
	/// <summary>
	/// Logs out or starts a login depending on the current state, switches the button label to the
	/// opposite action and closes the settings popup.
	/// </summary>
	public void ButtonEvent_FacebookButton()
	{
		if(FFFacebook.IsLoggedIn() == true)
		{
			FFFacebook.Logout();
			
            gameObject.transform.FindChild("FacebookConnect").FindChild("Text").GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Connect );
			
			MenuUI.Instance.SettingsPopup.StopPopup();
		}
		else
		{
			FFFacebook.Login( VelreLorFacebook.READ_PERMISSIONS );
			
			gameObject.transform.FindChild("FacebookConnect").FindChild("Text").GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.LogOut );
			
			MenuUI.Instance.SettingsPopup.StopPopup();
		}
	}

	/// <summary>
	/// Copies the same anonymous identifier that Init shows to the system clipboard.
	/// </summary>
	public void ButtonEvent_CopyIDToClipboard()
    {
		string anonUserId = string.Empty;
		User.Instance.GetSetting("AnonymousIdentifier", out anonUserId);
		UniClipboard.SetText(anonUserId);
    }
}
