/*
 * Holds inspector-set assets and options for one spider type: textures, mesh and material
 * overrides, footstep sound, crate prefab, names, special feeding mode and particle type.
 */
using UnityEngine;

[System.Serializable]
public class SpiderDataBundle : MonoBehaviour {
	public enum SpecialFeedType{
		None,
		Spit,
		Shoot,
		Sword,
		}
	public Texture2D m_SpiderTexture;
	public Texture2D m_JuvenileTexture;
	public Texture2D m_SlingTexture;
	public Texture2D m_NormalOverride;
	public Mesh m_SpiderMesh;
	public Material m_BodyMaterialOverride;
	public Material m_HairMaterialOverride;
	public AudioClip m_CustomFootstep;
	public bool m_ForceUseRibbon;
	public GameObject m_Crate;
	public string m_CommonName;
	public string m_NewHabitat;
	/// <summary>
	/// Read-only view of m_NewHabitat.
	/// </summary>
	public string newHabitat { get { return m_NewHabitat; } }
	public SpecialFeedType m_SpecialFeeding;
	public string m_ParticleType;
}
