using UnityEngine;

/// <summary>
/// Particle feedback shown over the spider, made from the "FeedbackParticles" prefab while it
/// eats. Stop lets the particles die out and then removes the effect, so the next trigger makes a
/// fresh one.
/// </summary>
public class FeedbackParticles : MonoBehaviour
{
	[SerializeField] private ParticleSystem m_HealthParticles = null;
	[SerializeField] private float m_FadeOutTime = 1.5f;

	private bool m_Stopping;

	public void TriggerHealth()
	{
		if (m_Stopping || m_HealthParticles == null)
		{
			return;
		}

		m_HealthParticles.gameObject.SetActive(true);
		ParticleSystem.EmissionModule lEmission = m_HealthParticles.emission;
		lEmission.enabled = true;
		m_HealthParticles.Play();
	}

	public void Stop()
	{
		if (m_Stopping)
		{
			return;
		}
		m_Stopping = true;

		foreach (ParticleSystem lSystem in GetComponentsInChildren<ParticleSystem>())
		{
			ParticleSystem.EmissionModule lEmission = lSystem.emission;
			lEmission.enabled = false;
		}

		Destroy(gameObject, m_FadeOutTime);
	}
}
