// Stand-in for NGUI: UIScrollView (a panel whose content is scrolled by moving the panel's transform),
// UIDragScrollView (lets dragging an item scroll its view) and SpringPanel (moves a panel to a target position).
// Nothing is dragged here; the positions move when the scripts ask.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
    }

    public Movement movement = Movement.Horizontal;

    // Where the content sits unscrolled: the position the view had when it woke.
    private Vector3 mRestPosition;
    private bool mHasRest;

    private void Awake()
    {
        mRestPosition = transform.localPosition;
        mHasRest = true;
    }

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    /// <summary>The box around the active widgets below the view, in the view's own space.</summary>
    public Bounds bounds
    {
        get
        {
            bool any = false;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            Vector3 ownScale = transform.lossyScale;
            foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
            {
                if (w.gameObject == gameObject) continue;
                Vector3 centre = transform.InverseTransformPoint(w.transform.position);
                Vector3 scale = w.transform.lossyScale;
                float hx = 0.5f * w.width * (ownScale.x == 0f ? 0f : Mathf.Abs(scale.x / ownScale.x));
                float hy = 0.5f * w.height * (ownScale.y == 0f ? 0f : Mathf.Abs(scale.y / ownScale.y));
                Vector3 lo = new Vector3(centre.x - hx, centre.y - hy, centre.z);
                Vector3 hi = new Vector3(centre.x + hx, centre.y + hy, centre.z);
                if (!any)
                {
                    min = lo;
                    max = hi;
                    any = true;
                }
                else
                {
                    min = new Vector3(Mathf.Min(min.x, lo.x), Mathf.Min(min.y, lo.y), Mathf.Min(min.z, lo.z));
                    max = new Vector3(Mathf.Max(max.x, hi.x), Mathf.Max(max.y, hi.y), Mathf.Max(max.z, hi.z));
                }
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    /// <summary>Scrolls back to the start: the view returns to its unscrolled position.</summary>
    public void ResetPosition()
    {
        if (!mHasRest)
        {
            mRestPosition = transform.localPosition;
            mHasRest = true;
        }
        transform.localPosition = mRestPosition;
    }
}

public class UIDragScrollView : MonoBehaviour
{
    // Not serialised: a serialised reference would give every item a placeholder scroll view of its own.
    private UIScrollView mScrollView;

    public UIScrollView scrollView
    {
        get { return mScrollView; }
        set { mScrollView = value; }
    }
}

[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
    public float strength = 10f;

    private Vector3 mTarget;

    /// <summary>Springs the panel's object to the local position: it is there at once, and is put back there on
    /// the next frame if a script moves it away meanwhile (as a spring would pull it back).</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.mTarget = pos;
        sp.strength = strength;
        go.transform.localPosition = pos;
        sp.enabled = true;
        return sp;
    }

    private void Update()
    {
        transform.localPosition = mTarget;
        enabled = false;
    }
}
