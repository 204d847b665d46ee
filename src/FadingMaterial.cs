using UnityEngine;

/// <summary>
/// A material whose colour alpha is faded from code. The material is shared, so every renderer
/// using it fades together and the alpha stays where it was left until set again.
/// </summary>
public class FadingMaterial : MonoBehaviour
{
	[SerializeField] private Material m_Material = null;

	/// <summary>
	/// The assigned material, or the shared material of the renderer on this object.
	/// </summary>
	public Material material
	{
		get
		{
			if (m_Material == null)
			{
				Renderer lRenderer = GetComponent<Renderer>();
				if (lRenderer != null)
				{
					m_Material = lRenderer.sharedMaterial;
				}
			}
			return m_Material;
		}
	}

	/// <summary>
	/// 0 is invisible and 1 opaque; values outside are clamped.
	/// </summary>
	public float alpha
	{
		get
		{
			return material != null ? material.color.a : 0f;
		}
		set
		{
			if (material == null)
			{
				return;
			}
			Color lColour = material.color;
			lColour.a = Mathf.Clamp01(value);
			material.color = lColour;
		}
	}
}
