// Stand-in for the Mathfx script (Unity wiki): Mathfx, interpolation helpers. Hermite eases between two values with
// the smoothstep curve 3t^2 - 2t^3; RandomUnitScalar is a random value in [-1, 1].
using UnityEngine;

public class Mathfx
{
    public static float Hermite(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    }

    public static float RandomUnitScalar()
    {
        return Random.Range(-1.0f, 1.0f);
    }
}
