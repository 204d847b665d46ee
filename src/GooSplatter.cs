using UnityEngine;
using System.Collections;

/// <summary>
/// Controls a splattering goo effect.  Used when spiders die on contact with olive oil.
/// </summary>
public class GooSplatter : BaseObject 
{
	//Static instance of this.
	public static GooSplatter instance { get; private set; }

	/// <summary>
	/// Fetched once in CustomAwake, so the object must carry a ParticleSystem before Trigger is
	/// first called.
	/// </summary>
	private ParticleSystem _particles;
	
	public Transform targetTransform;
	
	
	/// <summary>
	/// Monobehaviour call to set up on first execution.
	/// </summary>
	protected override void CustomAwake()
	{
		base.CustomAwake();
		
		//Set instance
		instance = this;

		_particles = GetComponent<ParticleSystem>();
	}
	
	/// <summary>
	/// Used to update position if there's a target transform.
	/// </summary>
	protected override void CustomUpdate()
	{
		base.CustomUpdate();
		
		if (targetTransform != null)
		{
			this.transform.position = targetTransform.position;
		}
	}
	
	/// <summary>
	/// Triggers a "pop" effect, moving into place and emitting a burst of particles.
	/// </summary>
	/// <param name="position"> 
	/// Where to put the effect in the world. </param>
	/// <param name="heading">
	/// Which way the goo should face (without the need to dig up a transform from the pool).</param>
	/// <param name="effectDirt">
	/// Whether to make all nearby dirt sticky too (not implemented).</param>
	public void Trigger(Vector3 position, Vector3 heading, bool effectDirt)
	{
		// A set target overrides the passed position, since the effect should follow the target
		// rather than the supplied point.
		if (targetTransform == null)
		{
			this.transform.position = position;
		}
		else
		{
			this.transform.position = targetTransform.position;
		}
		
		//Rotate to face camera
		this.transform.rotation = Quaternion.LookRotation(Camera.main.transform.position - this.transform.position, Vector3.up);
		
		StartCoroutine(_InnerTrigger());
	}
    private IEnumerator _InnerTrigger()
    {
        // Stop and disable emission first so a burst already in progress is cut before the effect
        // is moved.
        _particles.Stop();
        ParticleSystem.EmissionModule lEmission = _particles.emission;
        lEmission.enabled = false;
        if (targetTransform != null)
        {
            this.transform.position = targetTransform.position;

            //Rotate to face camera
            this.transform.rotation = Quaternion.LookRotation(Camera.main.transform.position - this.transform.position, Vector3.up);
        }
        // One short wait lets the move take effect before emission restarts, so no particles spawn
        // at the old spot.
        yield return new WaitForSeconds(0.01f);
        lEmission.enabled = true;
        // Pre-simulating 0.05 seconds makes the splat appear already spread on its first visible
        // frame.
        _particles.Simulate(0.05f);
        _particles.Play();
        // The target is cleared after each burst, so later triggers use the passed position unless
        // a new target is set.
        targetTransform = null;
    }
		
}
