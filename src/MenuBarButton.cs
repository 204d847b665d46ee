/*
 * Menu bar button: shows an icon on a coloured disc and runs a stored callback when pressed.
 */
using UnityEngine;
using System;

public class MenuBarButton : MonoBehaviour
{
    #region Interface Functions
    [SerializeField] private UISprite m_Icon        = null;
    [SerializeField] private UISprite m_ColorDisc   = null;
    public System.Action m_Callback = null;

    public void Init(string lName, Color lColour, string lIcon, float lIconScale, System.Action lCallback)
    {
        // MenuBar finds buttons by this object name to check for duplicates and to remove them.
        name = lName;

        m_Icon.spriteName = lIcon;
        m_Icon.transform.localScale = new Vector3(lIconScale, lIconScale, 1.0f);

        m_ColorDisc.color = lColour;

        m_Callback = lCallback;
    }

    public void OnPress()
    {
        if (m_Callback != null) { m_Callback(); }
    }

    #endregion
}
