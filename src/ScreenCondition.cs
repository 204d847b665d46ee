/*
 * Passes initialisation to the GameUI screen-condition popup.
 */
using UnityEngine;

public class ScreenCondition : MonoBehaviour 
{
    private Color m_ScreenDirt;
    public void Init()
    {
        SingletonMonoBehaviour<GameUI>.Instance.ScreenConditionPopup.Init();
    }
}
