/*
 * Opens the gem-to-coin conversion card for a given coin amount. The test hooks open it with 50 or
 * 400 coins.
 */
using UnityEngine;

public class ConvertPopup : UISlideCard
{
    [SerializeField]
    ConvertGems m_ConvertGems;

    public void StartPopup(int lCoins)
    {
        m_ConvertGems.Init( lCoins );
        ShowMenu();
    }

    public void TEST()
    {
        StartPopup(50);
    }

    [ContextMenu("ShowTest")]
    void ShowTest()
    {
        PopupTester.Instance.PopupTest( ShowTestHold );
    }

    public void ShowTestHold()
    {
        StartPopup(400);
    }

}
