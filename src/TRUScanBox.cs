/*
 * A crate that the player taps in AR. Each frame, a new first touch is cast as a ray through the
 * main camera. If any hit is this object, the unlock sequence starts and the collider is turned
 * off. The sequence swaps the visuals, plays particles and a sound, and waits one second. Then, if
 * the Scaleform UI exists, it closes the tutorial, disables the scan target, records the unlock in
 * player data and the spider database, and shows the unlock popup.
 */
using UnityEngine;
using System.Collections;

public class TRUScanBox : BaseObject
{
	public GameObject hideOnPoke;
	public GameObject showOnPoke;

	public TRUScanBoxUIPlane uiPlane;
	public ParticleSystem burstParticles;

	protected override void CustomUpdate ()
	{
		base.CustomUpdate ();
		
		if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began) {
			_Tap (Util.ScreenToViewport(Input.touches[0].position));
		}
	}
	
	private void _Tap (Vector3 coords)
	{
		Debug.Log ("Testing tap");

		// The ray reaches 512 units, and a mask of -1 includes every layer.
		RaycastHit[] hits = Physics.RaycastAll (Camera.main.ViewportPointToRay(coords), 512f, -1);

		foreach (RaycastHit rh in hits) {
			Debug.Log ("Tab result");
			if (rh.collider.gameObject == base.gameObject) {
				Debug.Log ("Result is good.");
				StartCoroutine (CompleteUnlock ());

				// With the collider off, later taps cannot hit this object, so the unlock starts
				// once per tap that reaches it.
				collider.enabled = false;
			}
		}
	}

	private IEnumerator CompleteUnlock ()
	{
		uiPlane.gameObject.SetActive (false);
		
		hideOnPoke.SetActive (false);
		showOnPoke.SetActive (true);

		burstParticles.Play ();
		
		UISoundPlayer.PlaySound ("Crate_Explode");

		yield return new WaitForSeconds (1f);
		
		// Every step after the wait depends on the Scaleform instance. Without it, the unlock is
		// not recorded.
		if (ScaleformMovie.instance != null) {
			ScaleformMovie.instance.CloseTutorialBox ();
			
			var scanTarget = FindObjectOfType<TRUScanTarget> ();
			if (scanTarget != null) {
				scanTarget.enabled = false;
			}
			
			Player.instance.data.SetData ("TruSpiderUnlocked", true);
			if (RSPCore.useAnalytics) {
				FFFlurry.LogEvent ("TRU-Spider Unlocked");
			}

			SpiderInfoDatabase.SetSpiderLockState ("ToySpider", "Purchased");
			TRUScannerUI.didJustUnlockTRUSpider = true;

			ScaleformMovie.instance.HideAnywhereHand ();
			
			ScaleformMovie.instance.CallMovieMethod ("ShowUnlockTRUPopup", string.Empty);
		}
		
	}
}
