/*
 * Moves the camera's transform around a captured start position to produce shake and sway effects,
 * each run as a coroutine. Both effects read the shared _effectDuration and _effectElapsedTime, so
 * StopEffect shortens whichever effect is running by setting the end time relative to the time
 * already elapsed. A duration of -1 runs an effect until StopEffect is called. While a shake is
 * active, sway keeps counting down but pauses its motion. Both effects fade out over the last
 * quarter of their duration through _StandardDamper.
 */
using UnityEngine;
using System.Collections;

public class FFCamera: BaseObject 
{
	protected Camera _cam;

	private float _effectDuration;
	private float _effectMagnitude;
	private float _effectElapsedTime;

	private bool _shakeActive;
	private Coroutine _shakeRoutine;
	private Vector3 _shakeStartPos;

	public bool isEffectActive{ get; private set; }
	
	protected override void CustomAwake()
	{
		base.CustomAwake();
		_cam = GetComponent<Camera>();
		if(_cam == null ) _cam = GetComponentInChildren<Camera>();
	}

	public void Shake(float strength, float duration)
	{
		// Restarting a shake first restores the position saved by the previous shake, so offsets
		// do not pile up.
		if(_shakeActive && _shakeRoutine != null)
		{
			StopCoroutine(_shakeRoutine);
			_transform.position = _shakeStartPos;
		}

		_shakeActive = true;

		_effectDuration = duration;
		_effectMagnitude = strength;

		_shakeRoutine = StartCoroutine(_Shake());
	}

	public void Sway(float duration, float xStrength, float xSpeed, float yStrength, float ySpeed, float zStrength, float zSpeed)
	{
		_effectDuration = duration;

		StartCoroutine(_Sway(xStrength, xSpeed, yStrength, ySpeed, zStrength, zSpeed));
	}

	public void StopEffect(float overTime)
	{
		// With 2 seconds elapsed and overTime 1, the duration becomes 3, so the effect ends one
		// second later.
		_effectDuration = _effectElapsedTime + overTime;
	}

	IEnumerator _Sway(float xd, float xs, float yd, float ys, float zd, float zs)
	{
		_effectElapsedTime = 0;
		Vector3 startPos = _transform.position;
		
		while (_effectElapsedTime < _effectDuration || _effectDuration == -1)
		{
			if(!_shakeActive)
			{
				_effectElapsedTime += Time.deltaTime;
				float damper = _StandardDamper(_GetPercentageComplete());

				float sine1 = Mathf.Sin(_effectElapsedTime * xs) * damper;
				float sine2 = Mathf.Sin(_effectElapsedTime * ys) * damper; 
				float sine3 = Mathf.Sin(_effectElapsedTime * zs) * damper; 

				_transform.position = startPos + (_transform.right * sine1 * xd) + (_transform.up * sine2 * yd) + (_transform.forward * sine3 * zd);
			}
			yield return null;
		}
		
		_transform.position = startPos;
	}

	IEnumerator _Shake()
	{
		_effectElapsedTime = 0;
		Vector3 startPos = _transform.position;
		_shakeStartPos = startPos;
		float damper;
		
		while (_effectElapsedTime < _effectDuration || _effectDuration == -1)
		{
			_effectElapsedTime += Time.deltaTime;
			damper = _StandardDamper(_GetPercentageComplete()	);
			
			float quake_x = Mathfx.RandomUnitScalar();
			float quake_y = Mathfx.RandomUnitScalar();
			float quake_z = Mathfx.RandomUnitScalar(); 
			
			quake_x *= _effectMagnitude * damper;
			quake_y *= _effectMagnitude * damper;
			quake_z *= _effectMagnitude * damper;
			
			_transform.position = startPos + new Vector3(quake_x, quake_y, quake_z);
			yield return null;
		}
		
		_transform.position = startPos;
		_shakeActive = false;
	}

	float _GetPercentageComplete()
	{
		return _effectDuration == -1 ? 0 : _effectElapsedTime / _effectDuration;
	}

	float _StandardDamper(float percent)
	{
		// Returns 1 up to 75% complete, then falls linearly to 0: 87.5% gives 0.5 and 100% gives
		// 0.
		return 1 - Mathf.Clamp(4 * percent - 3, 0f, 1f);
	}
}
