// Stand-in for NGUI: UIProgressBar and the bars built on it, UISlider and UIScrollBar. They keep their value
// (0 to 1) and run onChange each time it changes while the bar is active (as NGUI does).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            if (enabled && gameObject.activeInHierarchy) EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
}
