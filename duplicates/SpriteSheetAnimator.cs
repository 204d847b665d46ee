/*
 * Steps a renderer's main texture through a grid of uvTileX by uvTileY tiles at fps frames per
 * second, scaling the texture to one tile and moving its offset. A frameCount of -1 means the
 * whole grid, and the material is only touched when the frame index changes.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SpriteSheetAnimator : BaseObject
{
	public int uvTileX, uvTileY, fps, frameOffset, frameCount = -1;

	private int _lastIndex = -1;

	private Vector2 _size;
	private Renderer _myRenderer;
	private float _timer;

	protected override void CustomStart()
	{
		base.CustomStart();

		if (frameCount == -1)
			frameCount = uvTileX * uvTileY;

		_size = new Vector2(1f / uvTileX, 1f / uvTileY);

		_myRenderer = renderer;
		if (_myRenderer == null)
			enabled = false;
	}

	protected override void CustomUpdate()
	{
		base.CustomUpdate();

		_timer += Time.deltaTime;
		_UpdateMaterialProperties();
	}

	public void SetFrame(int frame)
	{
		frameOffset = Mathf.Clamp(frame, 0, frameCount - 1);
		_timer = 0f;
	}

	protected void _UpdateMaterialProperties()
	{
		// For example, with fps 10, _timer 0.35, frameCount 8, frameOffset 2 and uvTileX 4, the
		// index is 3 % 8 + 2 = 5, which is column 1, row 1 counted from the top.
		int index = (int)(_timer * fps) % frameCount + frameOffset;

		if (index != _lastIndex)
		{
			int u = index % uvTileX;
			int v = index / uvTileX;

			Vector2 offset = new Vector2(u * _size.x, 1f - _size.y - v * _size.y);

			if (_myRenderer == null)
				_myRenderer = renderer;

			_myRenderer.material.SetTextureOffset("_MainTex", offset);
			_myRenderer.material.SetTextureScale("_MainTex", _size);

			_lastIndex = index;
		}
	}
}
