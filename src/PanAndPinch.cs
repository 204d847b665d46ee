using UnityEngine;

/// <summary>
/// Singleton component that turns mouse and touch gestures into per-frame pan and zoom amounts, in
/// viewport units.
/// </summary>
public sealed class PanAndPinch  : BaseObject
{
	private static PanAndPinch _instance;

	/// <summary>
	/// Created lazily on first access as a new GameObject; never created otherwise.
	/// </summary>
	public static PanAndPinch instance {
		get {
			if ( _instance == null ) {
				_instance = new GameObject("PanAndPinch").AddComponent<PanAndPinch>() as PanAndPinch;
			}
			return _instance;
		}
	}

	private const float DEBUG_SIZE = 6f;
		
	public float panSensitivity = 1f;			// How quickly the pan follows the gesture
	public float zoomSensitivity = 1f;			// How quickly the zoom follows the gesture
	public float minPanThreshold = 0f;			// Minimum amount the finger has to move before considering it a Pan gesture, 1 = full screen width/height
	
	public bool enablePanDuringZoom;			// Allow zooming by pinch and panning by one finger at the same time
	
	private Vector2 _touchPos1;					// Position of 1st finger touch
	private Vector2 _touchPos2;					// Position of 2nd finger touch
	private Vector2 _touchMid;					// Mid-point between the fingers
	private Vector2 _deltaPan;					// Total distance panned for the update
	private Vector2 _tmpVector;					// Cache used when calculating gestures
	private float _fingerDistance;				// Distance between the two fingers while zooming
			
	public Vector2 deltaPan {
		get { return _deltaPan; }
	}

	public float deltaZoom { get; private set; }

	// Overridden update will check for any mouse or touch gestures and update the DeltaPan/Zoom properties accordingly
	protected override void CustomUpdate ()
	{
		base.CustomUpdate();
		
		// Both outputs are reset every frame, so readers see only this frame's gesture and zero
		// when there is none.
		_deltaPan = Vector2.zero;
		deltaZoom = 0f;

		// Read mouse input
		if (Input.GetMouseButton(2) || Input.GetAxis("Mouse ScrollWheel") != 0) {
			if (Input.GetMouseButtonDown (2)) {
				_touchPos1 = Util.ScreenToViewport (Input.mousePosition);
			} else if (Input.GetMouseButton (2)) {
				_tmpVector = Util.ScreenToViewport (Input.mousePosition);
				
				// The previous position only advances once the threshold is passed, so slow drags
				// build up until they exceed it.
				if ((_tmpVector - _touchPos1).magnitude > minPanThreshold)	{
					_deltaPan = (_tmpVector - _touchPos1) * panSensitivity;
					_touchPos1 = _tmpVector;

					// Y is flipped so an upward drag gives a negative vertical pan, as in the
					// touch branches.
					_deltaPan.y *= -1;
				}
			}

			// Scroll up gives a positive axis value, so it becomes a negative zoom; for example
			// 0.1 with sensitivity 2 gives -0.2.
			deltaZoom = Input.GetAxis("Mouse ScrollWheel") * -zoomSensitivity;
		} else {
			// Read touch input - pan gestures
			if (Input.touchCount == 1)	{
				if (Input.touches[0].deltaPosition.magnitude > minPanThreshold)	{
					_touchPos1 = Util.ScreenToViewport(Input.touches[0].position);
					_deltaPan = Util.ScreenToViewport(Input.touches[0].deltaPosition) * panSensitivity;
					_deltaPan.y *= -1;
				}
			}
			// Read touch input - pinch gestures
			else if (Input.touchCount >= 2)	{
				// Update touch positions
				var pos1 = Util.ScreenToViewport(Input.touches[0].position);
				var pos2 = Util.ScreenToViewport(Input.touches[1].position);
				
				// Get distance between fingers and the mid-point between them
				float distance = (pos2 - pos1).magnitude;
				var mid = pos1 + (pos2 - pos1) * 0.5f;
				
				// Skipped on the frame either finger lands, because _touchMid and _fingerDistance
				// still hold stale values from the last pinch.
				if (Input.touches[0].phase != TouchPhase.Began && Input.touches[1].phase != TouchPhase.Began) {
					// Pan
					if (enablePanDuringZoom) {
						_deltaPan = (mid - _touchMid) * panSensitivity;
						_deltaPan.y *= -1;
					}
					
					// Zoom
					deltaZoom = Util.ScreenToViewport(Input.touches[0].deltaPosition - Input.touches[1].deltaPosition).magnitude * zoomSensitivity * (distance < _fingerDistance ? 1 : -1);
				}
				
				// Stored every frame, including Began frames, so the next frame compares against
				// this one.
				_touchPos1 = pos1;
				_touchPos2 = pos2;
				_touchMid = mid;
				_fingerDistance = distance;
			}
		}
		
		Vector3 pos = _transform.position;
		_transform.position = pos;
	}

	private void OnGUI ()
	{
		if (debugMode) {
			GUILayout.Label("Delta Pan: " + deltaPan);
			GUILayout.Label("Delta Zoom: " + deltaZoom);
			
			if (Input.touchCount >= 1)	{ 
				GUI.color = Color.red;
				Vector3 vPos = Util.ViewportToScreen(_touchPos1);
				_DrawGUIBox(Util.ViewportToScreen(_touchPos1));
			}
			if (Input.touchCount >= 2) {
				GUI.color = Color.green;
				Vector3 vPos = Util.ViewportToScreen(_touchPos2);
				_DrawGUIBox(Util.ViewportToScreen(_touchPos2));
				
				GUI.color = Color.blue;
				_DrawGUIBox(Util.ViewportToScreen(_touchMid));
			}
		}
	}

	private void _DrawGUIBox (Vector3 pos)
	{
		// GUI y runs top-down while screen y runs bottom-up, hence Screen.height - y; the box is
		// DEBUG_SIZE*2 wide, centred on pos.
		GUI.DrawTexture(new Rect(pos.x - DEBUG_SIZE, Screen.height - pos.y - DEBUG_SIZE, DEBUG_SIZE*2, DEBUG_SIZE*2), Util.pixel);
	}
}
