/*
 * An AR image target that tracks its own visibility. When found, it shows and replays the UI
 * plane. When lost, it hides the plane and the Scaleform hand pointer. While visible, each late
 * update sends the target's screen position to the hand pointer.
 */
using UnityEngine;

public class TRUScanTarget : FFARImageTarget
{
	private bool _visible = false;
	public TRUScanBoxUIPlane uiPlane;

	protected override void TargetCreated ()
	{
		base.TargetCreated ();
		Debug.Log ("TRUImage target created: " + transform.name);

		_visible = true;
	}
	
	protected override void TargetLost ()
	{
		base.TargetLost ();
		Debug.Log ("TRUImage target lost: " + transform.name);

		_visible = false;
		
		if (ScaleformMovie.instance != null) {
			ScaleformMovie.instance.HideAnywhereHand ();
		}

		if (uiPlane != null) {
			uiPlane.gameObject.SetActive (false);
		}
	}
	
	protected override void TargetFound ()
	{
		base.TargetFound ();
		Debug.Log ("TRUImage target found: " + transform.name);

		_visible = true;

		if (uiPlane != null) {
			uiPlane.gameObject.SetActive (true);
			uiPlane.Play ();
		}
	}

	/// <summary>
	/// Returns true when any TRUScanTarget object is active in the hierarchy and currently tracked.
	/// </summary>
	public static bool ActiveTargetVisible ()
	{
		var allTargets = FindObjectsOfType (typeof (TRUScanTarget)) as TRUScanTarget[];
		foreach (TRUScanTarget t in allTargets) {
			if (t.gameObject.activeInHierarchy && t.beingTracked) {
				return true;
			}
		}
		
		return false;
	}

	protected override void CustomLateUpdate ()
	{
		base.CustomLateUpdate ();

		if (_visible) {
			Vector3 vector = Camera.main.WorldToViewportPoint (_transform.position);
			if (ScaleformMovie.instance != null) {
				// Unity's viewport origin is at the bottom left, so y is flipped before sending. A
				// point at (0.25, 0.8) is sent as "0.25|0.2".
				ScaleformMovie.instance.ShowAnywhereHand (vector.x + "|" + (1- vector.y));
			}
		}
	}
}
