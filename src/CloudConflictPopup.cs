/*
 * Shows side-by-side summaries of a local and a remote cloud document, then passes the one the
 * player picks to a callback supplied by the caller. Initialise must run first to store both
 * documents and the callback. ShowMenu then fills the labels, decides whether each grid's first
 * row shows a date or a time, and builds one grid per document. Each button handler goes through
 * Accept, which invokes the callback, hides the popup (clearing all three stored references) and
 * logs the choice to metrics.
 */
using EvneDor;
using EvneDor.CloudDocument.Core;
using EvneDor.CloudDocument.Local;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// When a local and remote cloud doc don't match, this screen appears to ask which data should be used
/// </summary>
public class CloudConflictPopup : UISlideCard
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

    private Action<CloudDocument> m_AcceptState;
    private CloudDocument m_LocalCloudDocument;
    private CloudDocument m_RemoteCloudDocument;

    /// <summary>
    /// True when the two timestamps fall on different days, so each grid's first row shows the
    /// date. False makes that row show the time of day instead.
    /// </summary>
    private bool m_DisplayDate = true;

    public override void ShowMenu()
    {
        m_Header.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.CloudConflict );
        m_Description.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.CloudConflict_Description );
        m_LocalDataText.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.CloudConflict_UseLocalData );
        m_CloudDataText.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.CloudConflict_UseCloudData );
        // Comparing short date strings picks the finer label. Saves at 10:15 and 18:40 on the same
        // day would read the same as dates, so the times are shown instead.
        if ( FuzzNetTime.ConvertToDateTime( m_LocalCloudDocument.Timestamp, true ).ToShortDateString() == FuzzNetTime.ConvertToDateTime( m_RemoteCloudDocument.Timestamp, true ).ToShortDateString() )
        {
            m_DisplayDate = false;
        }
        else
        {
            m_DisplayDate = true;
        }

        // Both grids are built after m_DisplayDate is set, because Populate reads it for the first
        // row.
        Populate( m_LocalGrid, m_LocalCloudDocument );
        Populate( m_CloudGrid, m_RemoteCloudDocument );

        base.ShowMenu();
    }

    public override void HideMenu()
    {
        m_LocalCloudDocument = null;
        m_RemoteCloudDocument = null;
        m_AcceptState = null;

        base.HideMenu();
    }

    public void Initialise( CloudDocument local, CloudDocument remote, Action<CloudDocument> acceptState )
    {
        // A null document is only logged. Both references are still stored, and
        // IsInitialisedCorrectly reports whether both are set.
        if ( local == null || remote == null )
        {
            Debug.LogError( "Cannot initialise CloudConflictScreen with null cloud documents!" );
        }

        m_LocalCloudDocument = local;
        m_RemoteCloudDocument = remote;
        m_AcceptState = acceptState;
    }

    public bool IsInitialisedCorrectly()
    {
        return m_LocalCloudDocument != null && m_RemoteCloudDocument != null;
    }

    public void ButtonEvent_UseLocalCallback()
    {
        Accept( true );
    }

    public void ButtonEvent_UseCloudCallback()
    {
        Accept( false );
    }

    private void Accept( bool lLocal )
    {
        // The callback runs before HideMenu because HideMenu sets m_AcceptState and both documents
        // to null.
        CloudDocument winner = lLocal ? m_LocalCloudDocument : m_RemoteCloudDocument;
        if ( winner != null )
        {
            m_AcceptState( winner );
        }

        HideMenu();
        Dictionary<string, string> lInfo = new Dictionary<string, string>();
        if ( lLocal )
        {
            lInfo.Add( "Choice", "Local" );
        }
        else
        {
            lInfo.Add( "Choice", "Remote" );
        }
        SpidersMetrics.LogEventWithParameters( "CloudData Conflict", lInfo );
    }


    protected void Populate( UIGrid lGrid, CloudDocument lDoc )
    {
        // Old rows are removed first so that showing the popup again does not stack items.
        ClearGrid( lGrid );

        DateTime lTimestamp = FuzzNetTime.ConvertToDateTime( lDoc.Timestamp, true );

        if ( m_DisplayDate )
        {
            // The timestamp row has an empty icon name, leaving only its text.
            CreateItem( lGrid.transform, string.Empty, lTimestamp.ToShortDateString() );
        }
        else
        {
            CreateItem( lGrid.transform, string.Empty, lTimestamp.ToShortTimeString() );
        }
        // Each stat row is added only when its key exists in Content, and its value is cast to int
        // for display. A document without Gems therefore shows one fewer row.
        if ( lDoc.Content.ContainsKey("Coins"))
        {
            CreateItem( lGrid.transform, "Coin64", ((int)lDoc.Content["Coins"]).ToString() );
        }
        if ( lDoc.Content.ContainsKey( "Gems" ) )
        {
            CreateItem( lGrid.transform, "Gem", ((int)lDoc.Content["Gems"]).ToString() );
        }
        if ( lDoc.Content.ContainsKey( "SpidersCollected" ) )
        {
            CreateItem( lGrid.transform, "tab_icon_growth", ((int)lDoc.Content["SpidersCollected"]).ToString() );
        }
        PopulationComplete( lGrid );
    }

    private void CreateItem( Transform lGrid, string lIconName, string lDataText )
    {
        // The new copy is parented under the grid by ConflictDataItem.Initialise rather than here.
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
            // Children are gathered into a list before any is destroyed, so the count loop reads a
            // hierarchy that is not changing underneath it.
            for ( i = 0; i < lGridTransform.childCount; ++i )
            {
                clearObjects.Add( lGridTransform.GetChild( i ).gameObject );
            }

            for ( i = 0; i < clearObjects.Count; ++i )
            {
                GameObject.Destroy( clearObjects[i] );
            }

            PopulationComplete( lGrid );
        }
    }

    private void PopulationComplete( UIGrid lGrid )
    {
        // Sets the grid's reposition flag and also repositions at once, so added or removed rows
        // are laid out now.
        lGrid.repositionNow = true;
        lGrid.Reposition();
    }
}
