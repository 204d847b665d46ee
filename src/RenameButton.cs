/*
 * A slide-in card that, when shown, prompts the player to rename their spider by its local species
 * name.
 */
using UnityEngine;

public class RenameButton : UISlideCard
{
    [SerializeField]
    UILabel m_RenameText;

    public void StartPopup()
    {
        m_RenameText.text = "Rename your " + SpiderDataController.Instance.m_SpiderInfo.localSpecies;
        ShowMenu();
    }

    public void StopPopup()
    {
        HideMenu();
    }
}
