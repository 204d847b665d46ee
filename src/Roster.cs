/*
 * Builds the roster page as a grid of spider polaroid tiles, one per spider, padded with
 * coming-soon tiles. Populate clears the grid, adds the tiles, marks tutorial targets while the
 * tutorial is incomplete and pads the last row. After a short delay it hands over to
 * PopulationComplete. SetMenuBar fills the shared menu bar with SOCIAL and SETTINGS buttons. The
 * return and hide methods close the bar and the parchment scrolls, then run their follow-up steps
 * in the callback that fires when the scrolls have closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Roster : ParchmentMenu 
{
    /// <summary>
    /// Largest tilt, in degrees either way, given to each tile.
    /// </summary>
    private const float m_ROT_RANGE = 8.0f;

    [SerializeField]
    protected GameObject m_ComingSoonTemplate = null;

    protected override void Populate()
    {
        ClearGrid();

        // The data list and the info list are paired by index, so the info list needs at least as
        // many entries as the data list.
        List<SpiderData> tSpiderDataList = SpiderDataController.Instance.m_SpiderDataList;
        List<SpiderInfo> tSpiderInfoList = SpiderDataController.Instance.m_SpiderInfoList;

        for (int i = 0; i < tSpiderDataList.Count; i++)
        {
            GameObject tSpiderPolaroid = AddSpiderTile(m_TileTemplate, tSpiderDataList[i], tSpiderInfoList[i], "Polaroid_" + tSpiderInfoList[i].habitatImage);

            // Because && binds tighter than ||, the first spider is highlighted when the tutorial
            // number is 0, and the second spider when it is above 0.
            if (i == 0 && TutorialUI.Instance.GetTutorialNumber() == 0 || i == 1 && TutorialUI.Instance.GetTutorialNumber() > 0)
            {
                if (!User.Instance.GetBool("TutorialComplete"))
                {
                    tSpiderPolaroid.transform.FindChild("Frame").FindChild("RightHand").gameObject.SetActive(true);
                    tSpiderPolaroid.transform.FindChild("Frame").FindChild("TutorialGlow").gameObject.SetActive(true);
                    tSpiderPolaroid.transform.FindChild("Frame").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate() { UI.Instance.TutorialPopup.HideTutorial(); }));
                }
            }
            // Once the player has reached the second spider, clicking the first spider's frame
            // also hides the tutorial.
            if (!User.Instance.GetBool("TutorialComplete") && User.Instance.GetBool("GotToSecondSpider") && i == 0)
            {
                tSpiderPolaroid.transform.FindChild("Frame").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate() { UI.Instance.TutorialPopup.HideTutorial(); }));
            }
        }

        // Pads the last row with coming-soon tiles. For example, 4 spiders with 3 per line gives 2
        // padding tiles.
        if (tSpiderDataList.Count % m_Grid.maxPerLine != 0)
        {
            for (int i = tSpiderDataList.Count; i % m_Grid.maxPerLine != 0; i++)
            {
                CreateTile(m_ComingSoonTemplate, "ComingSoonPolaroid");
            }
        }
        // fill grid out with one complete row
        else if (tSpiderDataList.Count % 3 == 0)
        {
            for (int i = 0; i < 3; i++)
            {
                CreateTile(m_ComingSoonTemplate, "ComingSoonPolaroid");
            }
        }

        StartCoroutine(SetupGrid());

        // The scroll animations are pointed at the scroll view's transform after the tiles are in
        // place.
        m_ParchmentScrolls.ScrollView = m_ScrollView.transform;
    }
	private IEnumerator SetupGrid()
	{
		// Waits 0.1 seconds before PopulationComplete runs.
		yield return new WaitForSeconds(0.1f);
		PopulationComplete();
	}
	// We need to wait a frame to ensure that we evaluate the text localisation correctly - something screwy happening here
	protected override void SetMenuBar()
	{
		// Outside the initial load, the bar is closed first and refilled in the close callback, so
		// the buttons appear with the opening slide.
		if(!ChangeScene.Instance.m_InitialLoad)
		{
			// close the bar, THEN fill it (show the cool animation again)
			UI.Instance.MenuBar.CloseBar(delegate()
			{
				UI.Instance.MenuBar.ClearAll();
                
				UI.Instance.MenuBar.AddButton("SOCIAL", "Icon_Trophy", UI.Instance.Colour_Social, 
				                        delegate()
				                        {
					SingletonMonoBehaviour<PlatformSocialButton>.Instance.OnSocialClick();
				}, 0.6f);

				UI.Instance.MenuBar.AddButton("SETTINGS", "icon_settings", UI.Instance.Colour_Transparent, 
				                        delegate()
				                        {
					SingletonMonoBehaviour<MenuUI>.Instance.SettingsPopup.StartPopup();
				}, 0.95f);

				UI.Instance.MenuBar.OpenBar(null);
			});
		}
		else
		{
			// On the initial load, setup is deferred to the end of the frame.
			StartCoroutine(DelayMenuBarSetUp());
		}
	}

	private IEnumerator DelayMenuBarSetUp()
	{
		yield return new WaitForEndOfFrame();
		// Records the bar's resting spot as the closed position before any buttons are added, so
		// later open tweens start from there.
		UI.Instance.MenuBar.CalculateClosedPos();
		UI.Instance.MenuBar.ClearAll();
        
		UI.Instance.MenuBar.AddButton("SOCIAL", "Icon_Trophy", UI.Instance.Colour_Social, 
		                        delegate()
		                        {
			SingletonMonoBehaviour<PlatformSocialButton>.Instance.OnSocialClick();
		}, 0.6f);
		
		UI.Instance.MenuBar.AddButton("SETTINGS", "icon_settings", UI.Instance.Colour_Transparent, 
		                        delegate()
		                        {
			SingletonMonoBehaviour<MenuUI>.Instance.SettingsPopup.StartPopup();
		}, 0.95f);
		
		UI.Instance.MenuBar.OpenBar(null);
	}

	private GameObject AddSpiderTile(GameObject lTileTemplate, SpiderData lSpiderData, SpiderInfo lSpiderInfo, string lBackground)
    {
        // instantiate a new tile
        GameObject tNewTile = CreateTile(lTileTemplate, lSpiderInfo.species + "Polaroid");
        
        // init the tile
        var tPolaroid = tNewTile.GetComponent<RosterPolaroid>();
        tPolaroid.Init(lSpiderData, lSpiderInfo, lBackground);

        // allow drag scrolling
        var tScrollViewComponent = tNewTile.transform.FindChild("Frame").gameObject.AddComponent<UIDragScrollView>();
        // Drags on the frame scroll the roster view.
        tScrollViewComponent.scrollView = m_ScrollView;
        return tNewTile;
    }

    protected override GameObject CreateTile(GameObject lTile, string lPolaroidName = null)
    {
        // instantiate a new tile
        GameObject tNewTile = base.CreateTile(lTile, lPolaroidName);

        // add a random rotation
        Vector3 tForward = tNewTile.transform.localEulerAngles;
        // Each tile gets a z tilt picked at random between -8 and 8 degrees.
        tForward.z = Random.Range(-m_ROT_RANGE, m_ROT_RANGE);
        tNewTile.transform.localEulerAngles = tForward;

        return tNewTile;
    }

    public void ReturnToMenuActive(System.Action lCloseScrollsCallback = null)
    {
        // The bar is left alone during the initial load.
        if (!ChangeScene.Instance.m_InitialLoad)
        {
            UI.Instance.MenuBar.CloseBar(null);
        }
		m_ParchmentScrolls.SetupTweenPointers();
        m_ParchmentScrolls.CloseScrolls(delegate() 
			{ 
				if (lCloseScrollsCallback != null) { lCloseScrollsCallback(); }
                // Animations are paused only after the scrolls have finished closing.
                m_ParchmentScrolls.PauseAnimations();
			});
    }

    public void ReturnToMenuInactive()
    {
        UI.Instance.MenuBar.CloseBar(null);

		m_ParchmentScrolls.SetupTweenPointers();
        m_ParchmentScrolls.CloseScrolls(delegate()
        {
            gameObject.SetActive(false);
            ClearGrid();
            base.HideMenu();                      
        });

        // Animations are paused right after the close starts, not in the close callback as
        // ReturnToMenuActive does.
        m_ParchmentScrolls.PauseAnimations();
    }

    public override void HideMenu()
    {
        UI.Instance.MenuBar.CloseBar(null);
        SingletonMonoBehaviour<FFPooledAudio.FFAudioPoolManager>.Instance.Play( "UISounds", "UIScrollClose");
        m_ParchmentScrolls.CloseScrolls(delegate()
        {
            // The store menu opens only after the scrolls have closed. Any ambient track that is
            // playing is stopped, and the "Store" track starts only if music is enabled.
            SingletonMonoBehaviour<MenuUI>.Instance.StoreMenu.ShowMenu();
			if(GameController.Instance.m_AmbientMusic != null)
			{
				GameController.Instance.m_AmbientMusic.Stop();
			}
			if(User.Instance.GetBool("MusicActive"))
			{
				GameController.Instance.m_AmbientMusic = FFPooledAudio.FFAudioPoolManager.Instance.Play( "AmbientMusic", "Store");
			}
            gameObject.SetActive(false);
            ClearGrid();
            base.HideMenu();
        });
    }
}
