using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a few ready copies of each effect prefab, looked up by the prefab's name. Copies wait
/// inactive under this object; the caller places, activates and plays the one it is given.
/// </summary>
public class ParticlePool : MonoBehaviour
{
	public static ParticlePool instance { get; private set; }

	[SerializeField] private ParticleSystem[] m_EffectPrefabs = null;
	[SerializeField] private int m_CopiesPerEffect = 3;

	private Dictionary<string, List<ParticleSystem>> m_Pool = new Dictionary<string, List<ParticleSystem>>();
	private Dictionary<string, int> m_NextCopy = new Dictionary<string, int>();

	private void Awake()
	{
		instance = this;

		if (m_EffectPrefabs == null)
		{
			return;
		}

		foreach (ParticleSystem lPrefab in m_EffectPrefabs)
		{
			if (lPrefab == null || m_Pool.ContainsKey(lPrefab.name))
			{
				continue;
			}

			List<ParticleSystem> lCopies = new List<ParticleSystem>();
			for (int i = 0; i < Mathf.Max(1, m_CopiesPerEffect); i++)
			{
				ParticleSystem lCopy = Instantiate(lPrefab) as ParticleSystem;
				lCopy.transform.parent = transform;
				lCopy.gameObject.SetActive(false);
				lCopies.Add(lCopy);
			}
			m_Pool.Add(lPrefab.name, lCopies);
			m_NextCopy.Add(lPrefab.name, 0);
		}
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// An idle copy of the named effect if there is one, otherwise the copies are reused in turn,
	/// so the oldest effect is cut short. Null for a name the pool does not hold.
	/// </summary>
	public ParticleSystem GetParticles(string effectName)
	{
		List<ParticleSystem> lCopies;
		if (!m_Pool.TryGetValue(effectName, out lCopies))
		{
			return null;
		}

		ParticleSystem lChosen = null;
		foreach (ParticleSystem lCopy in lCopies)
		{
			if (lCopy != null && !lCopy.gameObject.activeSelf)
			{
				lChosen = lCopy;
				break;
			}
		}

		if (lChosen == null)
		{
			int lIndex = m_NextCopy[effectName];
			lChosen = lCopies[lIndex];
			m_NextCopy[effectName] = (lIndex + 1) % lCopies.Count;
		}

		lChosen.Stop();
		return lChosen;
	}
}
