using UnityEngine;

/// <summary>
/// Soft shadow caster: a camera on this object, placed above the ground by its owner, looks at the
/// target each frame and frames a circle of the given radius around it. It renders into a texture
/// that the shadow material shows on the ground.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CharacterShadowAlt : MonoBehaviour
{
	private const float MIN_DISTANCE = 0.01f;

	/// <summary>
	/// The object whose shadow is cast; nothing is framed while it is null.
	/// </summary>
	public GameObject target;

	/// <summary>
	/// World-space radius around the target that the shadow texture covers.
	/// </summary>
	public float radius = 10f;

	[SerializeField] private Material m_ShadowMaterial = null;
	[SerializeField] private int m_TextureSize = 256;

	private Camera m_ShadowCamera;
	private RenderTexture m_ShadowTexture;

	private void Awake()
	{
		m_ShadowCamera = GetComponent<Camera>();
	}

	private void Start()
	{
		m_ShadowTexture = new RenderTexture(m_TextureSize, m_TextureSize, 0);
		m_ShadowCamera.targetTexture = m_ShadowTexture;
		m_ShadowCamera.aspect = 1f;

		if (m_ShadowMaterial != null)
		{
			m_ShadowMaterial.mainTexture = m_ShadowTexture;
		}
	}

	private void OnEnable()
	{
		if (m_ShadowCamera != null)
		{
			m_ShadowCamera.enabled = true;
		}
	}

	private void OnDisable()
	{
		if (m_ShadowCamera != null)
		{
			m_ShadowCamera.enabled = false;
		}
	}

	/// <summary>
	/// Runs after the target has moved this frame. The field of view is the angle the radius
	/// subtends at the target's distance, so the framed area keeps its size as the caster moves.
	/// </summary>
	private void LateUpdate()
	{
		if (target == null)
		{
			return;
		}

		Vector3 lTargetPosition = target.transform.position;
		transform.LookAt(lTargetPosition);

		float lDistance = Mathf.Max(MIN_DISTANCE, Vector3.Distance(transform.position, lTargetPosition));
		m_ShadowCamera.fieldOfView = 2f * Mathf.Atan2(radius, lDistance) * Mathf.Rad2Deg;
	}
}
