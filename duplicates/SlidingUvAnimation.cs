/*
 * Scrolls this object's material texture each frame by speed times frame time. Each offset
 * component that passes plus or minus one is wrapped back by one, so 1.2 becomes 0.2.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SlidingUvAnimation : BaseObject
{
	#region Variables

	public Vector2 speed;

	Renderer _renderer;
	Material _material;
	Vector2 _offset;

	#endregion
	#region UNITY Runtime

	protected override void CustomAwake()
	{
		base.CustomAwake();

		_renderer = GetComponent<Renderer>();
		// The shared material is edited, so every renderer using it scrolls too.
		_material = _renderer.sharedMaterial;
		_offset = _material.mainTextureOffset;
	}


	protected override void CustomUpdate()
	{
		base.CustomUpdate();

		_offset += speed * Time.deltaTime;

		if (_offset.x > 1)
		{
			_offset.x -= 1;
		}
		if (_offset.x < -1)
		{
			_offset.x += 1;
		}

		if (_offset.y > 1)
		{
			_offset.y -= 1;
		}
		if (_offset.y < -1)
		{
			_offset.y += 1;
		}

		_material.mainTextureOffset = _offset;
	}

	#endregion
}
