// Stand-in for NGUI: the tweens TweenPosition (local position), TweenScale (local scale), TweenAlpha (the alpha of
// the widget or panel on the same object) and TweenFill (the fill amount of the sprite on the same object). See
// UITweener for how they play.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float factor)
    {
        transform.localPosition = from * (1f - factor) + to * factor;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float factor)
    {
        transform.localScale = from * (1f - factor) + to * factor;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Sample(float factor)
    {
        float a = Mathf.Clamp01(from * (1f - factor) + to * factor);
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = a;
            return;
        }
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null) panel.alpha = a;
    }
}

public class TweenFill : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Sample(float factor)
    {
        UIBasicSprite sprite = GetComponent<UIBasicSprite>();
        if (sprite != null) sprite.fillAmount = from * (1f - factor) + to * factor;
    }
}
