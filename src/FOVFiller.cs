using UnityEngine;

/// <summary>
/// Fov filler.
/// Scales a quad inline with the AR camera, allowing for patching and texture painting.
/// </summary>
public class FovFiller : Billboard
{
	public float distance;

	private float _fov;
	private bool _camSetup = false;

	public float boostScalar = 1f;

	protected override void CustomAwake()
	{
		base.CustomAwake();
	}
	protected override void CustomUpdate()
	{
		base.CustomUpdate();

		if(!_camSetup)
		{
			return;
		}

		// Runs in both Update and LateUpdate, so the quad still follows the camera after the
		// camera has moved this frame.
		float dist = cam.nearClipPlane + distance;
		transform.position = cam.transform.position + cam.transform.forward * dist;
		// Frustum height at dist is 2·tan(fov/2)·dist. At 60° and dist 1 that is about 1.155;
		// width is that times aspect.
		float h = Mathf.Tan( cam.fieldOfView * Mathf.Deg2Rad * 0.5f ) * dist * 2f;
		transform.localScale = new Vector3( h * cam.aspect, h, 1f ) * boostScalar;
	}
	/// <summary>
	/// Fixes jitter as game object lags a few frames behind the camera otherwise.
	/// </summary>
	protected override void CustomLateUpdate()
	{
		base.CustomLateUpdate();

		if(!_camSetup)
		{
			return;
		}

		float dist = cam.nearClipPlane + distance;
		transform.position = cam.transform.position + cam.transform.forward * dist;
		float h = Mathf.Tan( cam.fieldOfView * Mathf.Deg2Rad * 0.5f ) * dist * 2f;
		transform.localScale = new Vector3( h * cam.aspect, h, 1f ) * boostScalar;
	}

	protected override void OnCameraSet()
	{
		// Parented to the camera so it moves with the camera between the explicit repositions.
		transform.parent = cam.transform;

		// Both updates do nothing until a camera is set.
		_camSetup = true;
	}
}
