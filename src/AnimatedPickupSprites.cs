/*
 * A sprite-sheet pickup that stays hidden until SetTextureType gives it the gold sheet, the XP
 * sheet or a random gem sheet, then shows it and draws its current frame at once.
 */
using UnityEngine;

public class AnimatedPickupSprites : SpriteSheetAnimator 
{
	public Texture2D goldTexture;
	public Texture2D xpTexture;
	public Texture2D[] gemTextures;

	MeshRenderer _meshRenderer;
	protected override void CustomAwake ()
	{
		base.CustomAwake ();
		SpriteSheetAnimator animator	= GetComponent<SpriteSheetAnimator>();
		if (animator != null)
		{
			// A random start frame from 0 to 8 keeps pickups out of step with each other.
			animator.frameOffset	= UnityEngine.Random.Range(0, 9);
		}

		_meshRenderer = GetComponent<MeshRenderer>();
		_meshRenderer.enabled = false;
	}

	public void SetTextureType(Pickup.PickupType type)
	{
		// Any other type leaves the texture null.
		Texture2D texture = null;
		switch(type)
		{
		case Pickup.PickupType.Gem:
			texture = gemTextures[ Mathf.FloorToInt(UnityEngine.Random.value * gemTextures.Length)];
			break;
		case Pickup.PickupType.Gold:
			texture = goldTexture;
			break;
		case Pickup.PickupType.XP:
			texture = xpTexture;
			break;
		}

		_meshRenderer.material.mainTexture = texture;
		_meshRenderer.enabled = true;
		
		_UpdateMaterialProperties();
	}
}
