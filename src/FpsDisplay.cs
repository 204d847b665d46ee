/*
 * Keeps a running average of frames per second and draws it in a label centred at the top of the
 * screen.
 */
using UnityEngine;

public class FpsDisplay : BaseObject
{
	public float updateInterval = 0.5f;
	public Color	colour = Color.white;

	float	_accum = 0f;
	int		_frames = 0;
	Rect	_rect;
	Rect	_labelRect;
	float	_timeleft;
	Transform	_target;
	float 	_fps;

	protected override void CustomAwake()
	{
		base.CustomAwake();

		_rect = new Rect(10, 10, 125, 25);
		_rect.x = Screen.width * 0.5f - _rect.width * 0.5f;
	}

	protected override void CustomUpdate()
	{
		base.CustomUpdate();

		_timeleft -= Time.deltaTime;
		// Adds this frame's rate, scaled by timeScale. For example, 30 frames at 1/60 s each total
		// 1800, which averages to 60.
		_accum += Time.timeScale/Time.deltaTime;
		++_frames;

		// _timeleft starts at 0, so the first frame publishes a reading at once.
		if( _timeleft <= 0.0 )
		{
			_fps = _accum/_frames;
			_timeleft = updateInterval;
			_accum = 0f;
			_frames = 0;
		}
	}

	void OnGUI()
	{
		Color prev = GUI.color;
		GUI.color = Util.InvertColour(colour);
		GUI.DrawTexture(_rect, Util.pixel);
		GUI.color = colour;
		GUI.Label(_rect, "Avg FPS: "+_fps);
		GUI.color = prev;
	}
}//END_class FpsDisplay
