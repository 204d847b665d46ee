/*
 * Plays a sprite sheet of uvTileX by uvTileY tiles by moving a one-tile window over the renderer's
 * main texture, at fps frames a second, shifted by frameOffset.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SpriteSheetAnimator : BaseObject 
{
	public int uvTileX;
	public int uvTileY;
	public int fps;
	
	public int frameCount		= -1;
	public int frameOffset;

	int _lastIndex				= -1;
	Vector2 _size;
	Renderer _myRenderer;
	float _timer;
	
	protected override void CustomStart ()
	{
		base.CustomStart ();
		
		// -1 means every tile is a frame.
		if (frameCount == -1)
		{
			frameCount = uvTileX * uvTileY;
		}
		
		_size	= new Vector2( 1.0f/uvTileX, 1.0f/uvTileY );
		_myRenderer	= GetComponent<Renderer>();
		if (_myRenderer == null)
		{
			enabled	= false;
		}
	}

	protected override void CustomUpdate ()
	{
		base.CustomUpdate ();

		_timer	+= Time.deltaTime;

		_UpdateMaterialProperties();
	}

	protected void _UpdateMaterialProperties()
	{
		int unstaggeredIndex = (int)(_timer * fps) % frameCount;
		int index			= unstaggeredIndex + frameOffset;

		// Material writes happen only when the frame changes.
		if (index != _lastIndex)
		{
			int uIndex = (int)(index % uvTileX);
	        int vIndex = (int)(index / uvTileX);

	        // For example, with 4 by 2 tiles, index 5 is column 1, row 1 from the top, giving
	        // offset (0.25, 0), the bottom row, since UV y starts at the bottom.
	        Vector2 offset = new Vector2(uIndex * _size.x, 1.0f - _size.y - vIndex * _size.y);
			if (_myRenderer == null)	_myRenderer	= GetComponent<Renderer>();
			_myRenderer.material.SetTextureOffset("_MainTex", offset);
			_myRenderer.material.SetTextureScale("_MainTex", _size);

			_lastIndex = index;
		}
	}

	public void SetFrame(int frame)
	{
		frameOffset	= Mathf.Clamp(frame, 0, frameCount-1);
		_timer		= 0;
	}
}
