// Stand-in for NGUI: UIWidget, the base of everything NGUI draws. It keeps its colour (and so its alpha), depth and
// size; nothing is drawn, so it has no draw call.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] private Color mColor = Color.white;
    [SerializeField] private int mDepth;
    [SerializeField] private int mWidth = 100;
    [SerializeField] private int mHeight = 100;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public virtual int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(value, 0); }
    }

    public virtual int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(value, 0); }
    }

    /// <summary>The draw call that renders this widget: none, as nothing is drawn.</summary>
    public UIDrawCall drawCall
    {
        get { return null; }
    }

    public void SetDimensions(int w, int h)
    {
        mWidth = Mathf.Max(w, 0);
        mHeight = Mathf.Max(h, 0);
    }

    /// <summary>Sizes the widget to its art. A widget with no art of its own keeps its size.</summary>
    public virtual void MakePixelPerfect()
    {
    }
}
