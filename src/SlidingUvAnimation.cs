/*
 * Scrolls the renderer's main texture offset by speed per second, wrapping each axis by one unit
 * once it goes past ±1.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SlidingUvAnimation: BaseObject 
{
	public Vector2 speed;

	private Renderer _renderer;
	private Material _material;

	private Vector2 _offset;

	protected override void CustomAwake () 
	{
		base.CustomAwake();
		
		_renderer 	= GetComponent<Renderer>();
		// This is the shared material, so every renderer that uses it scrolls as well.
		_material 	= _renderer.sharedMaterial;
		_offset = _material.mainTextureOffset;
	}
	
	protected override void CustomUpdate () 
	{
		base.CustomUpdate();

		_offset += speed * Time.deltaTime;

		// Example: an x offset of 1.02 wraps to 0.02.
		if (_offset.x > 1.0f)
			_offset.x -= 1.0f;

		if (_offset.x < -1.0f)
			_offset.x += 1.0f;

		if (_offset.y > 1.0f)
			_offset.y -= 1.0f;

		if (_offset.y < -1.0f)
			_offset.y += 1.0f;
		
		_material.mainTextureOffset = _offset;
	}
}
