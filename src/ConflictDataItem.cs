/*
 * Places one summary row under a grid: it reparents the row, resets its scale to one, moves it to
 * the UI layer and sets the icon and text.
 */
using UnityEngine;

public class ConflictDataItem : MonoBehaviour
{
    [SerializeField]
    private UISprite m_Icon;
    [SerializeField]
    private UILabel m_DataText;

    public void Initialise( Transform lParent, string lIconName, string lDataText )
    {
        transform.parent = lParent.transform;
        transform.localScale = Vector3.one;
        gameObject.layer = LayerMask.NameToLayer("UI");

        m_Icon.spriteName = lIconName;
        m_DataText.text = lDataText;
    }
}
