// Stand-in for NGUI: UIButton and UIEventTrigger. They keep the handlers the scene and the scripts give them
// (lists of EventDelegate); a click is delivered by running a list, e.g. EventDelegate.Execute(button.onClick).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] private bool mIsEnabled = true;
    // Not serialised: a serialised reference would give every button a placeholder object. Nothing is tinted.
    private GameObject mTweenTarget;

    /// <summary>Whether the button takes clicks.</summary>
    public bool isEnabled
    {
        get { return mIsEnabled && enabled; }
        set { mIsEnabled = value; }
    }

    /// <summary>The object whose colour the button tints when pressed or disabled.</summary>
    public GameObject tweenTarget
    {
        get { return mTweenTarget; }
        set { mTweenTarget = value; }
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onPress = new List<EventDelegate>();
}
