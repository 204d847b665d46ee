using UnityEngine;

/// <summary>
/// Toggles the renderer on and off every 0.75 seconds.
/// </summary>
public class FlashingMesh : MonoBehaviour {

	MeshRenderer _renderer;
	
	float _timer;
	float _interval = 0.75f;

	// Use this for initialization
	void Start () 
	{
		_renderer = GetComponent<MeshRenderer>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		_timer += Time.deltaTime;
		
		if (_timer >= _interval)
		{
			// Subtracting rather than resetting keeps leftover time, so the blink rate holds
			// steady under frame hitches.
			_timer -= _interval;
			
			_renderer.enabled = !_renderer.enabled;
		}
	}
} // End of script
