using UnityEngine;

/// <summary>
/// Base for screens and popups: a named screen that is shown by turning its GameObject on and hidden by
/// turning it off. Subclasses override ShowMenu/HideMenu to add transitions.
/// </summary>
public abstract class UIScreenBase : MonoBehaviour
{
    protected abstract string m_ScreenName { get; }

    public virtual void ShowMenu()
    {
        gameObject.SetActive(true);
    }

    public virtual void HideMenu()
    {
        gameObject.SetActive(false);
    }
}
