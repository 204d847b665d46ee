/*
 * Turns elapsed time into a progress value between 0 and 1 that rises while lerping. The caller
 * must pass delta time to Update each frame.
 */
using UnityEngine;

public class LerpValueControl {
    #region Interface
    public float lerpDuration;

    public float value {
        get { return Mathf.Clamp01(_lerpTimer / lerpDuration); }
    }
    #endregion

    #region Private vars
    float _lerpTimer;
    bool _isLerping;
    #endregion

    #region Constructor
    public LerpValueControl(float duration) {
        lerpDuration = duration;
        _lerpTimer = 0f;
        _isLerping = false;
    }
    #endregion

    #region Interface functions
    public void Update(float deltaTime) {
        if (!_isLerping)
            return;

        _lerpTimer += deltaTime;

        if (_lerpTimer >= lerpDuration) {
            _lerpTimer = lerpDuration;
            _isLerping = false;
        }
    }
    /// <summary>
    /// Starts part-way through. For example, with a duration of 2, Trigger(0.25) sets the timer to
    /// 0.5, so value reads 0.25 and reaches 1 after 1.5 more seconds.
    /// </summary>
    public void Trigger(float initValue) {
        _lerpTimer = lerpDuration * Mathf.Clamp01(initValue);
        _isLerping = true;
    }
    /// <summary>
    /// Jumps to a value. If continueLerp is false, Update leaves the value where it is.
    /// </summary>
    public void ForceValue(float value, bool continueLerp = false) {
        value = Mathf.Clamp01(value);
        _isLerping = continueLerp;

        _lerpTimer = lerpDuration * value;
    }
    #endregion
}
