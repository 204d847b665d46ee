/*
 * Damped spring easing value toward target, with both clamped to [-1, 1]. Each Update adds the
 * clamped gap times convergenceSpeed to velocity, moves value by velocity times deltaTime, then
 * scales velocity by dampeningValue.
 */
using UnityEngine;

public class FloatSpring
{
	#region Variables

	private float _value;
	private float _target;
	private float _vel;

	public float value { get { return _value; } }
	public float target { get { return _target; } set { _target = Mathf.Clamp(value, -1.0f, 1.0f); } }
	public float convergenceSpeed = 0.5f;
	public float dampeningValue = 0.75f;

	#endregion
	#region Constructor

	public FloatSpring(float startValue, float convergence, float dampening)
	{
		_value = _target = Mathf.Clamp(startValue, -1.0f, 1.0f);
		convergenceSpeed = Mathf.Clamp(convergence, -1.0f, 1.0f);
		dampeningValue = Mathf.Clamp01(dampening);
	}

	#endregion
	#region Custom Methods

	public void Update(float deltaTime)
	{
		// For target 1, value 0 and speed 0.5, velocity gains 0.5.
		float delta = Mathf.Clamp(_target - _value, -1.0f, 1.0f);
		_vel += delta * convergenceSpeed;

		// Move the spring
		_value += _vel * deltaTime;
		_vel *= dampeningValue;
	}

	#endregion
}
