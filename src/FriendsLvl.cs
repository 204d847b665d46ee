/*
 * Fills the friends-levels page with the user's Facebook friends and their levels. Init shows a
 * connect screen when logged out. When logged in, it shows a waiting screen that checks for the
 * publish_actions permission. With the permission, friend scores are fetched at once. Without it,
 * reauthorization is requested with RauthCallback as its callback, and RauthCallback posts the
 * user's Level before fetching. FacebookScreen reads the fetched scores, and Populate builds one
 * tile per friend under the grid, then repositions the grid and resets the scroll view. Children
 * tagged DoNotShow are toggled so that only one screen is visible.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Facebook.Unity;

public class FriendsLvl : MonoBehaviour 
{
	//SERIALIZED MEMBERS
	[SerializeField]
	protected GameObject m_TileTemplate = null;
	[SerializeField]
	protected UIScrollView m_ScrollView = null;
	[SerializeField]
	protected UIGrid m_Grid = null;
	[SerializeField]
	private UILabel m_Header;

	public void Init()
	{
		m_Header.text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.QuestPopup_FriendsLevels);
		
		//If user is logged in
		if(FFFacebook.IsLoggedIn())
		{
			WaitingScreen();
		}
		else
		{
			//Show button
			ConnectScreen();
		}
	}
	
	/// <summary>
	/// Among the direct children tagged DoNotShow, activates only the one named lSetActive and
	/// deactivates the rest. Untagged children are left alone, and a name that matches none hides
	/// every tagged child.
	/// </summary>
	private void SetScreensToFalse(string lSetActive)
	{
		foreach (Transform child in this.gameObject.transform)
		{
			if (child.tag == "DoNotShow")
			{
				if (!child.name.Equals(lSetActive))
				{
					child.gameObject.SetActive(false);
				}
				else
				{
					child.gameObject.SetActive(true);
				}
			}
		}
	}
	
	private void ConnectScreen()
	{
		SetScreensToFalse("Connect");
		
		//Localise the text
		transform.FindChild("Connect").
				  FindChild("Text").
				  GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.QuestPopup_FriendsConnect);
	}
	
	private void WaitingScreen()
	{
		SetScreensToFalse("Waiting");
		
		//Localise the text
		transform.FindChild("Waiting").
				  FindChild("Text").
				  GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.QuestPopup_Waiting);

	    bool permissionGranted = false;

	    // This runs only on the logged-in path from Init, so CurrentAccessToken is expected to be
	    // set here.
	    Debug.Log("FB PERMISSIONS: " + Utilities.ToCommaSeparateList(AccessToken.CurrentAccessToken.Permissions));
	    foreach (string perm in AccessToken.CurrentAccessToken.Permissions)
	    {
            // Exact, case-sensitive match; the loop stops at the first hit.
            if (perm.Equals("publish_actions"))
            {
                permissionGranted = true;
                break;
            }
	    }

        if (permissionGranted)
        {
            //Get the full list of friends
            VelreLorFacebook.GetFriendScores(FacebookScreen);         
        }
        else
        {
            //Require the publish actions permission
            FFFacebook.ReauthWithPublishPermissions(RauthCallback);
        }
	}
	
	public void RauthCallback()
	{
        // Posts the user's current Level as their score before fetching the friend scores.
        VelreLorFacebook.PostFacebookScore(User.Instance.GetInt("Level"));

		//Get the full list of friends
		VelreLorFacebook.GetFriendScores(FacebookScreen);
	}
	
	public void FacebookScreen()
	{
	    // Returns without touching the page when the header's own active flag is off.
	    if (!m_Header.gameObject.activeSelf) return;

        // A Count of 1 or less shows NoFriends instead of the table. Populate later drops entries
        // with the user's own id or level 0, so the table can still end up empty.
        if (VelreLorFacebook.lastKnownScores != null && VelreLorFacebook.lastKnownScores.Count > 1)
        {
            transform.FindChild("Facebook").FindChild("NoFriends").gameObject.SetActive(false);
            transform.FindChild("Facebook").FindChild("FriendTable").gameObject.SetActive(true);

            //Populate scroll view
            Populate();
        }
        else
        {
            //Something went wrong
            transform.FindChild("Facebook").FindChild("FriendTable").gameObject.SetActive(false);
            transform.FindChild("Facebook").FindChild("NoFriends").gameObject.SetActive(true);
        }
			
			// The Facebook screen is switched on only after its inner table or NoFriends panel has
			// been chosen.
			SetScreensToFalse("Facebook");
	}
	
	protected void Populate()
	{
		ClearGrid();
		
		foreach (VelreLorFacebook.UserScore data in VelreLorFacebook.lastKnownScores)
		{
			if (data.level == 0 || data.id.Equals(AccessToken.CurrentAccessToken.UserId))
			{
				continue;
			}

			GameObject tile = CreateTile(m_TileTemplate, data.name);
			
			//Set Data Name
			tile.transform.FindChild("Name").GetComponent<UILabel>().text = data.name;
			
			//Set Data Level
			tile.transform.FindChild("Level").GetComponent<UILabel>().text = LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Level) + " " + data.level.ToString();

	        string rosette;
	        // Bands match Award's unlock thresholds: below 5 is red, 5-9 bronze, 10-14 silver, and
	        // 15 or more gold. For example, level 12 gets Rosette_Silver.
	        if (data.level < 5)
	        {
	            rosette = "Rosette_Red";
	        }
	        else if (data.level < 10)
	        {
	            rosette = "Rosette_Bronze";
	        }
	        else if (data.level < 15)
	        {
	            rosette = "Rosette_Silver";
	        }
	        else
	        {
	            rosette = "Rosette_Gold";
	        }

			//Set Rosette
			tile.transform.FindChild("Rosette").GetComponent<UISprite>().spriteName = rosette;
		}
		
		PopulationComplete();
	}
	
	public void ButtonPressed()
	{
		// Without a connection this does nothing. Otherwise it starts login with the read
		// permissions and closes the quest popup.
		if (RSPCore.HasNetConnection)
		{
			FFFacebook.Login(VelreLorFacebook.READ_PERMISSIONS);
			UI.Instance.QuestsPopup.StopPopup();
		}
	}

	/// <summary>
	/// Clones the template under the grid and puts it on the UI layer. Local scale is reset to one
	/// because setting parent keeps world scale. A UIDragScrollView is added so that dragging the
	/// tile scrolls m_ScrollView.
	/// </summary>
	protected GameObject CreateTile(GameObject lTile, string lName = null)
	{
		GameObject tile = (GameObject)Instantiate(lTile);
			
		Transform tileTransform = tile.transform;
		tileTransform.parent = m_Grid.transform;
		tileTransform.localScale = Vector3.one;
		tile.layer = LayerMask.NameToLayer("UI");
		
		UIDragScrollView dragScroll = tile.AddComponent<UIDragScrollView>();
		dragScroll.scrollView = m_ScrollView;
		
		
		if (lName != null)
		{
			tile.name = lName;
		}
			
		return tile;
	} 
	
	public void ClearGrid()
	{
		int i = 0;
		// Gathers every grid child before destroying any. With no children, nothing is destroyed
		// and no reposition runs.
		List<GameObject> tempTiles = new List<GameObject>();
		
		Transform mTransform = m_Grid.transform;
		
		//For all the children of the grid
		if (mTransform.childCount > 0)
		{
			//Add all the tiles to the list of temporary tiles
			for (i = 0; i < mTransform.childCount; i++)
			{
				tempTiles.Add(mTransform.GetChild(i).gameObject);
			}
			
			//Destroy all the temporary tiles
			for (i = 0; i < tempTiles.Count; i++)
			{
				Destroy(tempTiles[i]);
			}
			
			PopulationComplete();
		}
	}
	
	protected void PopulationComplete()
	{
		// Each call replaces the reposition handler and repositions at once; the handler then
		// snaps the scroll view back to its start.
		m_Grid.onReposition = new UIGrid.OnReposition(this._OnGridReposition);
		m_Grid.repositionNow = true;
        m_Grid.Reposition();
	}
	
	private void _OnGridReposition()
	{
        m_ScrollView.ResetPosition();
	}
}
