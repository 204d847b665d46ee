/*
 * After the base per-frame update, key A calls StopEffect(1) only while an effect is active, and
 * key S calls StopEffect(0) at any time.
 */
using UnityEngine;

public class FFTestCam : FFCamera {

	protected override void CustomUpdate ()
	{
		base.CustomUpdate ();

		if(Input.GetKeyDown(KeyCode.A) && isEffectActive)
		{
			StopEffect(1f);
		}

		if(Input.GetKeyDown(KeyCode.S))
		{
			StopEffect(0f);
		}
	}
}
