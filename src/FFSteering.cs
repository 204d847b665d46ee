using UnityEngine;

/// <summary>
/// Steering behaviours: each returns the change of velocity that turns an agent toward its goal.
/// </summary>
public static class FFSteering
{
	/// <summary>
	/// Steers toward target at maxSpeed: the desired velocity (straight at the target, maxSpeed
	/// long) minus the current velocity.
	/// </summary>
	public static Vector3 Seek(Vector3 position, Vector3 velocity, float maxSpeed, Vector3 target)
	{
		Vector3 desired = Vector3.Normalize(target - position) * maxSpeed;
		return desired - velocity;
	}
}
