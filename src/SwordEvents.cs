/*
 * Cycles a ring of particle systems on each _PlayParticles call. The food is killed first if it is
 * still alive. The previous system is reparented to the marker, and the current one is moved to
 * the marker, unparented and played at the end of the frame.
 */
using UnityEngine;
using System.Collections;

public class SwordEvents : MonoBehaviour {

	public ParticleSystem[] particles;
	public Transform marker;

	private int _idx = 0;

	void _PlayParticles () {
        DeliverySpider.instance.KillFoodIfNotDead();
		int id = _idx - 1;
		if (id < 0) id = particles.Length - 1;

		particles[id].transform.parent = marker;

		Debug.Log("Triggering particle index: " + _idx);

		if(marker != null) {
			particles[_idx].transform.position = marker.position;
			particles[_idx].transform.rotation = marker.rotation;
		}

		particles[_idx].transform.parent = null;

		StartCoroutine(_InternalParticleTrigger(particles[_idx]));

		_idx ++;
		if(_idx == particles.Length) _idx = 0;
	}


	IEnumerator _InternalParticleTrigger(ParticleSystem p) {
		yield return new WaitForEndOfFrame();
		p.Play();
		yield break;
	}
}
