/*
 * Uses the GameObject's name as the screen name for UIScreenBase.
 */
using UnityEngine;

public class UIScreen : UIScreenBase
{
// Members =====================================================================================
    #region Members

    protected override string m_ScreenName {
        get { return gameObject.name; }
    }

    #endregion
}
