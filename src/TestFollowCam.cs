/*
 * Draws a blue line from the follower down to y zero, marked by a cross.
 */
using UnityEngine;

public class TestFollowCam : BasicFollower 
{
	protected override void DrawDebug()
	{
		base.DrawDebug();

		Vector3 belowPt = _transform.position;
		belowPt.y = 0;

		Debug.DrawLine(_transform.position, belowPt, Color.blue);
		Util.DrawCross(belowPt, 1, Color.blue);
	}
}
