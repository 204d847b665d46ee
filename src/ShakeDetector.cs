using UnityEngine;

/// <summary>
/// Raises the OnShake event when the device acceleration
/// changes sharply compared to its low pass filtered value.
/// </summary>
public class ShakeDetector: BaseObject
{
	private Vector3 acceleration
		,deltaAcceleration;
	
	private static float accelerometerUpdateInterval = 1.0f / 60f;
	
	/// <summary>
	/// Action to execute on shake
	/// </summary>
	public event System.Action OnShake;

	/// <summary>
	/// More shake means more gravitational force is detected...
	/// How hard the device is shaken to get a shake event
	/// </summary>
	private float shakeDetectionThreshold = 2f;

	/// <summary>
	/// How fast will the shake return to rest
	/// </summary>
	private static float lowPassKernelWidthInSeconds = 1;
	/// <summary>
	/// With 1/60 and a width of 1 this is about 0.0167, so each frame moves the filtered value one
	/// sixtieth of the way to the new reading.
	/// </summary>
	private float lowPassFilterFactor = ShakeDetector.accelerometerUpdateInterval / ShakeDetector.lowPassKernelWidthInSeconds;
	private Vector3 lowPassValue = Vector3.zero;

	protected override void CustomStart () 
	{
		base.CustomStart();
		// Squared once here so it can be compared against sqrMagnitude each frame; a threshold of
		// 2 becomes 4.
		shakeDetectionThreshold *= shakeDetectionThreshold;
		// Seeds the filter with the current reading so the first frames do not report a shake from
		// zero.
		lowPassValue = Input.acceleration;
	}
	
	protected override void CustomUpdate () {
		base.CustomUpdate();

		acceleration = Input.acceleration;
		lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
		// Only the part of the acceleration that departs from the slow average counts, so steady
		// gravity is ignored.
		deltaAcceleration = acceleration - lowPassValue;
		
		if (deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold)
		{
			Debug.Log("Shake event detected at time "+Time.time);
			if(this.OnShake!=null)
			{
				this.OnShake();
			}
		}
	}
}
