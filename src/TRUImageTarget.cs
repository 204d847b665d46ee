using UnityEngine;

/// <summary>
/// Toy spider version of the image target. Pauses and resumes the game
/// as the target is lost and found.
/// </summary>
public class TRUImageTarget : FFARImageTarget
{
	public static bool BoxTargetVisible = false;
	
	
	#region Mono and Vuforia Methods

	/// <summary>
	/// Also sets BoxTargetVisible; called directly from TargetFound when no controller exists yet.
	/// </summary>
	protected override void TargetCreated ()
	{
		base.TargetCreated ();
		
		Debug.Log ("TRUImage target created: " + transform.name);
		
		if (ARTestController.instance != null) {
			ARTestController.instance.NewTargetFound (this.gameObject);
		}
		BoxTargetVisible = true;
	}

	protected override void TargetLost ()
	{
		base.TargetLost ();
		
		Debug.Log ("TRUImage target lost: " + transform.name);
		
		// Losing the tracked target pauses an active game; TargetFound resumes it.
		if (TRUController.instance != null && TRUController.instance.gameActive) {
			TRUController.instance.Pause ();
		}
		
		if (TRUBox.showingHand) {
			ScaleformMovie.instance.HideAnywhereHand ();
		}
		BoxTargetVisible = false;
	}
	
	protected override void TargetFound ()
	{
		base.TargetFound ();

		Debug.Log ("TRUImage target found: " + transform.name);

		if (TRUController.instance != null) {
			if (TRUController.instance.gameActive) {
				TRUController.instance.Resume ();
			}
		} else {
			// With no controller, treat the first sighting as creation so the test controller sees
			// it.
			TargetCreated ();
		}
		BoxTargetVisible = true;
	}

	protected override void CustomUpdate ()
	{
		base.CustomUpdate ();

		//cheap fix for not getting the target found message sometimes
		if (TRUController.instance != null && TRUController.instance.paused && beingTracked) {
			TRUController.instance.Resume ();
		}
	}
	
	#endregion
}
