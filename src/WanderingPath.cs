/*
 * Keeps a ring of waypoints around this object that moves in and out. Each of the density
 * waypoints sits at an evenly spaced angle. Its distance from the centre is radius +
 * wanderStrength * sin(phase), where the phase starts at random and advances by wanderSpeed cycles
 * per second. Each path adds itself to a static list on awake, and GetPath hands paths to flyers
 * by index or at random.
 */
using UnityEngine;
using System.Collections.Generic;

public class WanderingPath : BaseObject
{
	private static List<WanderingPath> _allPaths = new List<WanderingPath>();

	public float radius;
	public float wanderStrength;
	public float wanderSpeed;

	private Transform[] _waypoints;
	private float[] _deltas;
	private float _thetaStep;

	[HideInInspector]
	public int density = 16;

	public Color debugColour = Color.white;

	protected override void CustomAwake ()
	{
		base.CustomAwake ();

		if (_allPaths.Contains (this)) {
			return;	
		}

		_allPaths.Add (this);

		_waypoints = new Transform[density];
		_deltas = new float[density];

		// For example, a density of 16 gives waypoints 22.5 degrees apart.
		_thetaStep = 360f / density;

		for (int i = 0; i < density; i++) {
			_waypoints [i] = new GameObject ("_waypoint" + i).transform;
			_waypoints [i].parent = _transform;
			_deltas [i] = UnityEngine.Random.Range (0f, Mathf.PI * 2f);
			_SetPosition (_waypoints [i], _deltas [i], _thetaStep * i);
		}
	}
	
	protected override void CustomUpdate ()
	{
		base.CustomUpdate ();

		for (int i = 0; i < _waypoints.Length; i++) {
			// With wanderSpeed 0.25, each waypoint makes one full swing every 4 seconds.
			// Subtracting 2π keeps the phase small.
			_deltas [i] += (Mathf.PI * 2f) * Time.deltaTime * wanderSpeed;

			if (_deltas [i] > (Mathf.PI * 2f)) {
				_deltas [i] -= (Mathf.PI * 2f);
			}

			_SetPosition (_waypoints [i], _deltas [i], _thetaStep * i);
		}
	}

	protected override void DrawDebug ()
	{
		base.DrawDebug ();

		if (_waypoints != null && _waypoints.Length >= 2) {
			for (int i = 0; i < _waypoints.Length; i++) {
				int n = i + 1;
				// The last waypoint links back to the first, which closes the debug ring.
				if (i + 1 == _waypoints.Length) {
					n = 0;
				}

				Util.DrawCircle (_waypoints[i].position, wanderStrength * 0.5f, 8, debugColour);

				Debug.DrawLine (_waypoints[i].position, _waypoints[n].position, debugColour);
			}
		}
	}

	public Vector3 GetWaypointPosition (int waypointIdx)
	{
		if (_waypoints == null || _waypoints.Length == 0) {
			return Vector3.zero;	
		}

		// Out-of-range indices are not wrapped with a modulo. Any negative index gives the last
		// waypoint, and any index that is too large gives the first.
		if (waypointIdx < 0) {
			waypointIdx = _waypoints.Length - 1;
		}
		if (waypointIdx >= _waypoints.Length) {
			waypointIdx = 0;	
		}

		return _waypoints[waypointIdx].position;
	}
	
	private void _SetPosition (Transform t, float delta, float theta)
	{
		// With radius 9 and wanderStrength 2, each waypoint swings between 7 and 11 units from the
		// centre.
		var pos = Vector3.forward * (radius + wanderStrength * Mathf.Sin (delta));
		pos = _transform.position + Quaternion.AngleAxis (theta, Vector3.up) * pos;
		t.position = pos;
	}

	public static WanderingPath GetPath (int index = -1)
	{
		if (_allPaths == null || _allPaths.Count == 0) {
			return null;
		}

		// An index of -1 means random. Values below -1 become 0, and values past the end become
		// the last path.
		if (index < -1) {
			index = 0;
		} else if (index >= _allPaths.Count) {
			index = _allPaths.Count - 1;	
		}

		// The random choice uses Unity's integer Range, which leaves out its upper bound. With 3
		// paths it picks index 0 or 1, and with one path it picks 0.
		return _allPaths [index == -1 ? UnityEngine.Random.Range (0, _allPaths.Count - 1) : index];
	}
}
