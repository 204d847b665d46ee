// Stand-in for NGUI: UIBasicSprite (the base of UISprite and UITexture), UISprite and UITexture. They keep their
// sprite name, flip, fill amount and texture; there is no atlas data, so a sprite's pixel-perfect size is its size.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Flip
    {
        Nothing,
        Horizontally,
        Vertically,
        Both,
    }

    [SerializeField] private Flip mFlip = Flip.Nothing;
    [SerializeField] private float mFillAmount = 1f;
    [SerializeField] private bool mInvert;

    public Flip flip
    {
        get { return mFlip; }
        set { mFlip = value; }
    }

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    public bool invert
    {
        get { return mInvert; }
        set { mInvert = value; }
    }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] private string mSpriteName = "";
    // Not serialised: a serialised reference would give every sprite a placeholder atlas object.
    private UIAtlas mAtlas;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] private Texture mTexture;
    [SerializeField] private bool mFixedAspect;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }

    /// <summary>While set, changing the width or the height changes the other one too, keeping their ratio.</summary>
    public bool fixedAspect
    {
        get { return mFixedAspect; }
        set { mFixedAspect = value; }
    }

    public override int width
    {
        get { return base.width; }
        set
        {
            int oldWidth = base.width, oldHeight = base.height;
            base.width = value;
            if (mFixedAspect && oldWidth > 0) base.height = Mathf.RoundToInt(base.width * (float)oldHeight / oldWidth);
        }
    }

    public override int height
    {
        get { return base.height; }
        set
        {
            int oldWidth = base.width, oldHeight = base.height;
            base.height = value;
            if (mFixedAspect && oldHeight > 0) base.width = Mathf.RoundToInt(base.height * (float)oldWidth / oldHeight);
        }
    }

    /// <summary>Sizes the widget to its texture's size in pixels.</summary>
    public override void MakePixelPerfect()
    {
        if (mTexture == null) return;
        SetDimensions(mTexture.width, mTexture.height);
    }
}
