using UnityEngine;

/// <summary>
/// A value that falls linearly to zero over decayHours from the last timer reset; time is counted
/// in ticks.
/// </summary>
[System.Serializable]
public class DecayingAttribute
{
    public string ID;       //Lets ut make the Life value [0.0,1.0] to make things easier to multiply, instead of using the [0,100]
    public float value;
    public TickTimer timer;

    public float decayHours;

    public DecayingAttribute()
    {
        ID = string.Empty;
        value = 0;
        timer = null;
        decayHours = 0;
    }

    public DecayingAttribute(string id, float initValue, float fullDecayHours)
    {
        ID = id;
        value = initValue;
        decayHours = fullDecayHours;
    }

    //Get the value of the attribute purely based on the time elapsed
    public float GetValue(float hourOffset = 0)
    {
        if (timer == null)
        {
            timer = new TickTimer();
        }

        //Check that the tick of the timer is valid (negative means that time has been set as absent!)
        if (timer.TicksSinceLastReset() < 0)
        {
            return value;
        }


        // 36000000000 ticks is one hour at 10 000 000 ticks a second, scaled by the current value,
        // so a lower start value reaches zero sooner.
        float full = 36000000000f * (decayHours + hourOffset) * value;

        

        if (full == 0) //Ok, debug safety
        {
            return value;
        }

        // E.g. value 1, 12 decay hours, 6 hours elapsed: 1 * (1 - 0.5) = 0.5; the result is
        // floored at 0 and rounded up to two decimals.
        return Mathf.CeilToInt(Mathf.Max(0, value * (1 - timer.TicksSinceLastReset() / full)) * 100) * 0.01f;  //Used the CeilToInt().. So we can keep the two digit precision of the attributes display on the UI (e.g. 0.950)
    }

    public void SetValue(float newValue)
    {
        value = newValue;
        ResetTimer(false);
    }

    /// <summary>
    /// With preserveCurrentValue the decayed value, capped at 1, becomes the new base before the
    /// clock restarts.
    /// </summary>
    public void ResetTimer(bool preserveCurrentValue)
    {
        if (preserveCurrentValue)
        {
            value = Mathf.Min(1, GetValue());
        }

        if (timer == null)
        {
            timer = new TickTimer();
        }
        else
        {
            timer.Reset();
        }
    }

    /// <summary>
    /// The hours are cast to long before multiplying, so fractional hours are dropped; a value of 0
    /// gives zero ticks.
    /// </summary>
    public long TicksToZero(float hourOffset = 0)
    {
        return (long)(36000000000L * (long)(decayHours + hourOffset) * (double)value);
    }

}
