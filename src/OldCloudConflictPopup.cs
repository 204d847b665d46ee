/*
 * Lets the player choose between local and cloud save data, each summarised as a grid of
 * timestamp, coins, gems and spiders owned. StartPopup stores the callback, fills both grids and
 * shows the card. Each button sends the callback a fixed string naming the choice, then hides the
 * card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OldCloudConflictPopup : UISlideCard
{
	[SerializeField]
	private UILabel m_Header;
	[SerializeField]
	private UILabel m_Description;
	[SerializeField]
	private UILabel m_LocalDataText;
	[SerializeField]
	private UILabel m_CloudDataText;
	
	[SerializeField]
	private GameObject m_DataItemTemplate;
	[SerializeField]
	private UIGrid m_LocalGrid;
	[SerializeField]
	private UIGrid m_CloudGrid;
	
	/// <summary>
	/// Receives either "Use local data" or "Use cloud data", the only two strings this class
	/// passes.
	/// </summary>
	private System.Action<string> m_ButtonCallBack;
    private bool m_DisplayDate = true;

    public void StartPopup( GoalDataController.GameData lLocal, GoalDataController.GameData lCloud, System.Action<string> lButtonCallBack )
	{
        Debug.Log( "CLOUD CONFLICT POPUP CALLED" );
        m_ButtonCallBack = lButtonCallBack;

        //IF local is null then there is no save file, 
        if ( lLocal == null )
        {
            // With no local save, the cloud data is chosen at once and the card is never filled or
            // shown.
            Debug.Log( "No local data so defaulting to cloud data" );
            m_ButtonCallBack( "Use cloud data" );
            return;
        }

		m_Header.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.CloudConflict );
        m_Description.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.CloudConflict_Description );
        m_LocalDataText.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.CloudConflict_UseLocalData );
        m_CloudDataText.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.CloudConflict_UseCloudData );

        // If both saves share a calendar day, the rows show times of day, since the dates would
        // match.
        if ( lLocal.timestamp.ToShortDateString() == lCloud.timestamp.ToShortDateString() )
        {
            m_DisplayDate = false;
        }
        else
        {
            m_DisplayDate = true;
        }

        Populate(m_LocalGrid, lLocal);
        Populate(m_CloudGrid, lCloud);
        
        ShowMenu();
	}
	
	public void ButtonEvent_LocalDataButton()
	{
		m_ButtonCallBack( "Use local data" );
		HideMenu();
	}
	
	public void ButtonEvent_CloudDataButton()
	{
		m_ButtonCallBack( "Use cloud data" );
		HideMenu();
	}

    protected void Populate( UIGrid lGrid, GoalDataController.GameData lDoc )
    {
        ClearGrid( lGrid );

        DateTime lTimestamp = lDoc.timestamp;

        if ( m_DisplayDate )
        {
            CreateItem( lGrid.transform, string.Empty, lTimestamp.ToShortDateString() );
        }
        else
        {
            CreateItem( lGrid.transform, string.Empty, lTimestamp.ToShortTimeString() );
        }
        
        
        // All three stat rows are always created from playerInfo and playerStats, so a document
        // must have both set.
        CreateItem( lGrid.transform, "Coin64", lDoc.playerInfo.GetInt( "UserCurrencyPoints" ).ToString() );
        CreateItem( lGrid.transform, "Gem", lDoc.playerInfo.GetInt( "UserHardCurrency" ).ToString() );
        CreateItem( lGrid.transform, "tab_icon_growth", lDoc.playerStats.spidersOwned.ToString() );
        PopulationComplete( lGrid );
    }

    private void CreateItem( Transform lGrid, string lIconName, string lDataText )
	{
		GameObject item = Instantiate(m_DataItemTemplate) as GameObject;
        item.GetComponent<ConflictDataItem>().Initialise( lGrid.transform, lIconName, lDataText );
	}
	
	public void ClearGrid( UIGrid lGrid )
	{
		int i = 0;
		List<GameObject> clearObjects = new List<GameObject>();
		
		Transform lGridTransform = lGrid.transform;
		if ( lGridTransform.childCount > 0 )
		{
			// Children are listed first and destroyed in a second pass, so the index loop reads a
			// fixed set.
			for( i = 0; i < lGridTransform.childCount; ++i)
			{
				clearObjects.Add( lGridTransform.GetChild(i).gameObject );
			}	
			
			for (i = 0; i < clearObjects.Count; ++i)
			{
				GameObject.Destroy( clearObjects[i] );
			}
			
			PopulationComplete( lGrid );
		}
	}
	
	private void PopulationComplete( UIGrid lGrid )
	{
		// Flags and runs a reposition so the grid lays out its current children straight away.
		lGrid.repositionNow = true;
		lGrid.Reposition();
	}
}
