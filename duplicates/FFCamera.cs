/*
 * Shakes or sways the object this component sits on, each effect a coroutine that offsets the
 * position from where it stood when the effect began and restores it at the end. Shake and Sway
 * share one duration and one elapsed-time counter, which StopEffect rewrites, and a duration of -1
 * keeps an effect going until StopEffect gives it an end. Both fade through the same damper, and
 * sway holds still while a shake runs.
 */
using UnityEngine;
using System.Collections;

// Base class for a game camera
public class FFCamera : MonoBehaviour
{
    public bool isEffectActive { get; private set; }
    protected Camera _cam;

    private float _effectDuration;
    private float _effectMagnitude;
    private float _effectElapsedTime;

    private bool _shakeActive;
    private Coroutine _shakeRoutine;
    private Vector3 _shakeStartPos;

    protected virtual void CustomAwake()
    {
        // Looks on this object first, then its children, so the Camera may sit on a child of the
        // moved object.
        _cam = GetComponent<Camera>();
        if(_cam == null)
            _cam = GetComponentInChildren<Camera>();
    }

    // Quickly displace the camera in a random direction for a short period
    public void Shake(float strength, float duration)
    {
        // A new shake replaces a running one, and the position is restored first so the new shake
        // does not take the displaced position as its origin.
        if(_shakeActive && _shakeRoutine != null)
        {
            StopCoroutine(_shakeRoutine);
            transform.position = _shakeStartPos;
        }

        _shakeActive = true;
        _effectDuration = duration;
        _effectMagnitude = strength;

        _shakeRoutine = StartCoroutine(_Shake());
    }

    // Gently move the camera back and forth along its local axes
    public void Sway(float duration, float xStrength, float xSpeed, float yStrength, float ySpeed, float zStrength, float zSpeed)
    {
        _effectDuration = duration;

        StartCoroutine(_Sway(xStrength, xSpeed, yStrength, ySpeed, zStrength, zSpeed));
    }

    // Reset the effect counter to end after given seconds elapse from now.
    public void StopEffect(float overTime)
    {
        // Example: 6 seconds in with overTime 2, the duration becomes 8, so the percent is 0.75
        // and the damper's fade from full strength to zero spans those 2 seconds.
        _effectDuration = _effectElapsedTime + overTime;
    }

    private IEnumerator _Sway(float xd, float xs, float yd, float ys, float zd, float zs)
    {
        _effectElapsedTime = 0;

        Vector3 originalCamPos = transform.position;
        // A duration of -1 means run until StopEffect sets a finite one.
        while(_effectElapsedTime < _effectDuration || _effectDuration == -1)
        {
            // Don't interfere with shake effect, they fight each other
            if(!_shakeActive)
            {
                _effectElapsedTime += Time.deltaTime;

                float damper = _StandardDamper(_GetPercentageComplete());

                float waveX = Mathf.Sin(_effectElapsedTime * xs) * damper;
                float waveY = Mathf.Sin(_effectElapsedTime * ys) * damper;
                float waveZ = Mathf.Sin(_effectElapsedTime * zs) * damper;

                // Offsets follow the transform's current axes and are added to the start position,
                // so they do not pile up from frame to frame.
                transform.position = originalCamPos + transform.right * waveX * xd + transform.up * waveY * yd + transform.forward * waveZ * zd;
            }
            yield return null;
        }
        transform.position = originalCamPos;
    }

    private IEnumerator _Shake()
    {
        _effectElapsedTime = 0;

        Vector3 originalCamPos = transform.position;
        _shakeStartPos = originalCamPos;
        while(_effectElapsedTime < _effectDuration || _effectDuration == -1)
        {
            _effectElapsedTime += Time.deltaTime;

            float damper = _StandardDamper(_GetPercentageComplete());

            float x = Mathfx.RandomUnitScalar();
            float y = Mathfx.RandomUnitScalar();
            float z = Mathfx.RandomUnitScalar();
            x *= _effectMagnitude * damper;
            y *= _effectMagnitude * damper;
            z *= _effectMagnitude * damper;

            transform.position = originalCamPos + new Vector3(x, y, z);
            yield return null;
        }
        transform.position = originalCamPos;

        // Cleared only after the position is restored, which lets a waiting sway resume.
        _shakeActive = false;
    }

    private float _GetPercentageComplete()
    {
        // An endless effect reports 0, which keeps the damper at full strength.
        return _effectDuration == -1 ? 0 : _effectElapsedTime / _effectDuration;
    }

    // The values should go from 1 -> 0 as the effect reaches its duration.
    private float _StandardDamper(float percent)
    {
        // Full strength until three quarters done, then a linear drop: percent 0.5 gives 1, 0.875
        // gives 0.5, 1 gives 0.
        return 1 - Mathf.Clamp(4 * percent - 3f, 0, 1);
    }
}
