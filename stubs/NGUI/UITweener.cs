// Stand-in for NGUI: UITweener, the base of the tweens. Tweens take no time: a tween played finishes in the next
// frame's Update, after the code that played it has gone on (showing the panel it fades, say): its property goes to
// the end value for the direction played (to when forward, from when reversed) and onFinished runs. Looping tweens
// (Loop, PingPong) never finish: playing one only starts it. Toggle turns the direction round without playing.
using System;
using System.Collections.Generic;
using AnimationOrTween;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Style style = Style.Once;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [SerializeField] private Direction mDirection = Direction.Forward;
    [SerializeField] private float mFactor;

    private bool mFinishPending;

    /// <summary>Forward or Reverse: the way the tween was last played (or toggled).</summary>
    public Direction direction
    {
        get { return mDirection; }
    }

    /// <summary>Where the tween stands between from (0) and to (1).</summary>
    public float tweenFactor
    {
        get { return mFactor; }
        set
        {
            mFactor = Mathf.Clamp01(value);
            Sample(mFactor);
        }
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    public void Play(bool forward)
    {
        mDirection = forward ? Direction.Forward : Direction.Reverse;
        if (style != Style.Once)
        {
            enabled = true;
            return;
        }
        if (!mFinishPending) UnityEngine.StandIn.Engine.NextUpdate(FinishPending);
        mFinishPending = true;
    }

    /// <summary>Puts the tween back at its start for its direction: from when forward, to when reversed.</summary>
    public void ResetToBeginning()
    {
        mFactor = mDirection == Direction.Reverse ? 1f : 0f;
        Sample(mFactor);
    }

    /// <summary>Turns the direction round; the tween plays that way the next time it is played.</summary>
    public void Toggle()
    {
        mDirection = mDirection == Direction.Reverse ? Direction.Forward : Direction.Reverse;
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }

    /// <summary>Runs onFinished.</summary>
    private void Finish()
    {
        try
        {
            EventDelegate.Execute(onFinished);
        }
        catch (Exception e)
        {
            // In the game a tween finishes in its own Update, so a failing handler does not stop the script that
            // started the tween.
            Debug.LogException(e);
        }
    }

    private void FinishPending()
    {
        if (!mFinishPending || this == null) return;
        mFinishPending = false;
        mFactor = mDirection == Direction.Reverse ? 0f : 1f;
        Sample(mFactor);
        enabled = false;
        Finish();
    }

    /// <summary>Sets the tweened property to its value at that factor (0: from, 1: to).</summary>
    protected abstract void Sample(float factor);
}
