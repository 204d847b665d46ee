using UnityEngine;

/// <summary>
/// The habitat's mist sprayer. Activate shows it for the temperature and humidity screen; each
/// Spray puffs mist, plays its sound and lets the spider react. While active the spider refuses
/// other commands.
/// </summary>
public class HumiditySprayer : BaseObject
{
	public static HumiditySprayer instance { get; private set; }

	[SerializeField] private GameObject m_SprayerModel = null;
	[SerializeField] private ParticleSystem m_MistParticles = null;
	[SerializeField] private AudioSource m_SprayAudio = null;

	public bool isActive { get; private set; }

	protected override void CustomAwake()
	{
		base.CustomAwake();

		instance = this;
		isActive = false;

		if (m_SprayerModel != null)
		{
			m_SprayerModel.SetActive(false);
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void Activate()
	{
		isActive = true;

		if (m_SprayerModel != null)
		{
			m_SprayerModel.SetActive(true);
		}
	}

	public void Deactivate()
	{
		isActive = false;

		if (m_SprayerModel != null)
		{
			m_SprayerModel.SetActive(false);
		}
		if (m_MistParticles != null)
		{
			m_MistParticles.Stop();
		}
	}

	/// <summary>
	/// Works whether or not the sprayer was activated; the condition screen sprays without it.
	/// </summary>
	public void Spray()
	{
		if (m_MistParticles != null)
		{
			m_MistParticles.gameObject.SetActive(true);
			ParticleSystem.EmissionModule lEmission = m_MistParticles.emission;
			lEmission.enabled = true;
			m_MistParticles.Play();
		}

		if (m_SprayAudio != null)
		{
			m_SprayAudio.Play();
		}

		if (DeliverySpider.instance != null)
		{
			DeliverySpider.instance.ReactToSpray();
		}
	}
}
