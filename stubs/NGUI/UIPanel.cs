// Stand-in for NGUI: UIPanel, which holds widgets and clips them to its region, and UIRoot, the top of the UI
// with the height the UI is laid out for. They keep their values; nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth;
    // The clipping region, centred on the panel: a 1024x768 screen (the game lays its UI out 768 units high).
    [SerializeField] private float mClipWidth = 1024f;
    [SerializeField] private float mClipHeight = 768f;

    public float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>The corners of the clipping region in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            float x = mClipWidth * 0.5f, y = mClipHeight * 0.5f;
            Transform t = transform;
            return new Vector3[]
            {
                t.TransformPoint(new Vector3(-x, -y, 0f)),
                t.TransformPoint(new Vector3(-x, y, 0f)),
                t.TransformPoint(new Vector3(x, y, 0f)),
                t.TransformPoint(new Vector3(x, -y, 0f)),
            };
        }
    }
}

public class UIRoot : MonoBehaviour
{
    /// <summary>The height of the screen in UI units: the game lays its UI out for 768.</summary>
    public int manualHeight = 768;
}
