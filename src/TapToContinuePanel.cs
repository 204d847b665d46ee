/*
 * Draws a full-screen image that fades in when shown and fades out once the chosen mouse button is
 * pressed, firing OnTapped one time per showing. The caller must call Update each frame for input
 * and fade timing, and call Draw from GUI code. One LerpValueControl times both fades, and _fadeIn
 * decides how Draw turns its value into alpha.
 */
using UnityEngine;

public enum MouseButton {
	Left,
	Right,
	Middle
}

/// <summary>
/// Class for a full screen panel that fades in and out and invokes a callback when tapped
/// </summary>
public class TapToContinuePanel
{
	public Rect rect; 
	public Texture2D image;
	
	public event System.Action OnTapped;
	public MouseButton mouseButtonEmulation = MouseButton.Left;
	
	
	// Controls
	protected LerpValueControl _fadeLerp;
	protected bool _fadeIn;
	protected Color _colour;
	
	/// <summary>
	/// The panel stays active during the fade-out until the lerp value reaches 1.
	/// </summary>
	public bool isActive {get {return _fadeIn || _fadeLerp.value < 1f;}}
	
	public TapToContinuePanel (Texture2D texture, Rect drawRect, float fadeDuration, System.Action tapCallback, bool showImmediate)
	{
		rect = drawRect;
		image = texture;
		if (tapCallback != null) OnTapped += tapCallback;
		
		_fadeLerp = new LerpValueControl(fadeDuration);
		_fadeLerp.ForceValue(1f, false);
		_fadeIn = false;
		_colour = Color.white;
		
		if (showImmediate) Show();
	}
	
	public virtual void Show ()
	{
		_fadeIn = true;
		_fadeLerp.Trigger(0f);
		
		Util.Log("Showing, MouseDown this Frame: " + Input.GetMouseButtonDown((int)mouseButtonEmulation));
	}
	
	public virtual void ForceClose ()
	{
		if (!_fadeIn) return;
		_fadeLerp.Trigger(1f-_fadeLerp.value);
		_fadeIn = false;
	}
	
	public virtual void Update (float deltaTime)
	{
		bool tapped = false;
		Vector2 tapPos = default(Vector2);
		
		if (isActive)
		{
			// check if tapped
			if (Input.GetMouseButtonDown((int)mouseButtonEmulation)) 
			{
				tapped = true;
				tapPos = Input.mousePosition;
			}
			
			// A tap counts only while the panel is shown or fading in, so clicks during the
			// fade-out are ignored.
			if (tapped && _fadeIn && ValidTap(tapPos))
			{
				Util.Log("Panel tapped, closing");
				if (OnTapped != null) OnTapped();
				_fadeLerp.Trigger(1f-_fadeLerp.value);
				_fadeIn = false;
			}
		}
		
		_fadeLerp.Update(deltaTime);
	}
	
	/// <summary>
	/// Subclasses can override this to reject a tap by its screen position.
	/// </summary>
	protected virtual bool ValidTap (Vector2 tapPos)
	{
		return true;
	}
	
	public virtual void Draw ()
	{
		if (isActive)
		{
			Color prevGUIColour = GUI.color;
			// Alpha equals the lerp value while fading in and one minus it while fading out.
			if (_fadeIn) _colour.a = _fadeLerp.value;
			else _colour.a = 1f-_fadeLerp.value;
			
			GUI.color = _colour;
			GUI.DrawTexture(rect, image);
			
			GUI.color = prevGUIColour;
		}
	}
}
