using UnityEngine;

public static class FuzzMath {
	/// <summary>
	/// Wrap the specified lAngleIn.
	/// </summary>
	/// <param name='lAngleIn'>
	/// Wrap Euler angle (-180.0,180.0]
	/// </param>
	public static float WrapAngle180( float lAngleIn ) {
		//Catch the Easy cases first
		while ( lAngleIn < -180.0f ) {
			// Loops rather than using modulo so any finite input works; for example, -540 becomes
			// -180 after one step.
			lAngleIn += 360.0f;
		}
		// Exactly 180 stays as is, while -180 is also returned unchanged, so both ends of the
		// range can come back.
		while ( lAngleIn > 180.0f ) {
			lAngleIn -= 360.0f;
		}
		
		return lAngleIn;
	}
	
	/// <summary>
	/// Interpolates over 1/lScale seconds of real time from lStartTime, ignoring Time.timeScale;
	/// with lScale 2 it reaches lMax after 0.5 s.
	/// </summary>
	public static float LerpTime( float lMin, float lMax, float lStartTime, float lScale ) {
		if ( (Time.realtimeSinceStartup - lStartTime) * lScale < 1.0f ) {
			// When lMin is greater than lMax, the interpolation runs from lMin down toward lMax;
			// Lerp with reversed ends and an inverted t gives the same value.
			if ( lMin > lMax ) {
				return Mathf.Lerp( lMax, lMin, 1.0f - (Time.realtimeSinceStartup - lStartTime) * lScale );
			} else {
				return Mathf.Lerp( lMin, lMax, (Time.realtimeSinceStartup - lStartTime) * lScale );
			}
		} else {
			// Once elapsed time times lScale reaches 1, the result is held at lMax.
			return lMax;
		}
	}
}
