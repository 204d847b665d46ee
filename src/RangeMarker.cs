/*
 * Tests whether a point lies within range of this transform, and pulls points outside onto the
 * circle's edge.
 */
using UnityEngine;

public class RangeMarker : MonoBehaviour {

	public float range;
	
	public bool InRage(Vector3 position)
	{
		// Compares squared distances; a point exactly at range counts as inside.
		return (position - transform.position).sqrMagnitude <= (range * range);
	}

	public Vector3 MinToRange(Vector3 position)
	{
		if (InRage(position))
			return position;

		// Example: with range 2, a point 5 units away moves to 2 units in the same direction.
		return transform.position + Vector3.Normalize(position - transform.position) * range;
	}

	private void DrawDebug()
	{
		Util.DrawCircle(transform.position, range, 64, Color.cyan);
	}
}
