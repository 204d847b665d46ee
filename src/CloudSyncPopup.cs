/*
 * Shows a localised notice about cloud sync. Dismissing it starts a cloud sync that applies the
 * downloaded data and marks the menu as synchronising.
 */
using UnityEngine;

public class CloudSyncPopup : UISlideCard
{
    [SerializeField]
    private UILabel m_Header;
    [SerializeField]
    private UILabel m_Description;
    [SerializeField]
    private UILabel m_UpdateText;

    public override void ShowMenu()
    {
        m_Header.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.CloudSync_Header );
        m_Description.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.CloudSync_Description );
        m_UpdateText.text = LocalisationManager.Instance.GetLocalisation( LocalisationEnum.Update );
		
		base.ShowMenu();
	}
	
	public void ButtonEvent_DismissedCallback()
	{
        GameController.Instance.StartCloudSync( new CloudSyncScreens.SyncApplyDownloadedDataState() );
        // This flag is cleared again by the menu-reset action in CloudSynchronisingScreen.
        MenuUI.Instance.m_CloudSynching = true;

        HideMenu();
	}
}
