/*
 * A billboard that turns about the vertical axis each late update to face the main camera, staying
 * upright. Play starts its "Base Stack" legacy animation.
 */
using UnityEngine;
using System.Collections;

public class TRUScanBoxUIPlane : BaseObject
{
	const string ANIM_NAME = "Base Stack";

	private Animation _anim;

	protected override void CustomAwake ()
	{
		base.CustomAwake ();

		_anim = GetComponent<Animation> ();
	}
	
	protected override void CustomLateUpdate ()
	{
		base.CustomLateUpdate ();

		var direction = Camera.main.transform.position - _transform.position;
		// Zeroing y removes the height difference, so the plane only turns around the vertical
		// axis and never tilts.
		direction.y = 0;
		
		_transform.rotation = Quaternion.LookRotation (direction, Vector3.up);
	}

	public void Play ()
	{
		_anim.Play (ANIM_NAME);
	}
}
