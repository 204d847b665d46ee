/*
 * Spawns pickups from a prefab loaded from Resources and keeps one static instance. Awake claims
 * the instance or destroys duplicates. Burst launches several pickups spread around a circle, and
 * EmitSingle launches one. Each pickup is parented to MainGame, typed, initialised with Init and
 * then pushed. That order matters because Push uses the rigidbody that Init caches.
 */
using UnityEngine;

public class PickupEmitter : MonoBehaviour 
{
	static public PickupEmitter instance;

	public float burstStrength;
	public float thetaRange;

	private Pickup _pickupObject;

    /// <summary>
    /// Used by Burst when count is left at -1.
    /// </summary>
    public int defaultCount = 5;

	public PickupEmitter()
	{
	}

	void Awake()
	{
		if (instance == null)
        {
            instance = this;

            if(_pickupObject == null)
            {
                _pickupObject = Resources.Load("Pickups/GenericPickup", typeof(Pickup)) as Pickup;
            }
	    }
        else if(this != instance)
        {
            Destroy(this.gameObject);
        }
	}

	public void Burst(Vector3 origin, Pickup.PickupType type, int count = -1)
	{
        if (!enabled)
            return;

        if (count == -1) {
            count = defaultCount;
        }

		// Integer division happens before the result becomes a float: count 5 gives 72°, count 7
		// gives 51° rather than 51.43°, and count 0 throws DivideByZeroException.
		float partitionAngle = 360 / count;
		// Heading jitter is ±17.5% of the slice; for a 72° slice that is ±12.6°.
		float variance = partitionAngle * 0.35f;
		float halfVariance = variance * 0.5f;

		for (int i = 0; i < count; i++)
		{
			Pickup newPickup = Object.Instantiate(_pickupObject) as Pickup;

			newPickup.transform.parent = GameObject.FindWithTag("MainGame").transform;

			newPickup.pType = type;

			newPickup.Init();

			// Tilts the up vector about Z by thetaRange to 2×thetaRange degrees, scales it by
			// burstStrength, then spins it about Y to this pickup's slice plus jitter.
			Vector3 vel = Quaternion.AngleAxis(Random.value * thetaRange + thetaRange, Vector3.forward) * Vector3.up * burstStrength;
			vel 		= Quaternion.AngleAxis((partitionAngle * i) + ((Random.value * variance) - halfVariance), Vector3.up) * vel;

			// The offset is taken before the random upward boost, so the boost does not move the
			// start point.
			newPickup.transform.position = origin + Util.ComponentMultiplication(vel, new Vector3(0.2f, 0.0f, 0.2f));
            vel.y += UnityEngine.Random.Range(0f, 2f);

			// A velocity multiplier applies when an ARTestController exists: 8 here and 10 in
			// EmitSingle.
			if ( ARTestController.instance != null )
				vel *= 8.0f;

			newPickup.Push(vel);
		}
	}
	
    public void EmitSingle(Vector3 origin, Pickup.PickupType type, bool allowAngle = false)
    {
        Pickup newPickup = Object.Instantiate(_pickupObject) as Pickup;

        newPickup.transform.parent = GameObject.FindWithTag("MainGame").transform;

        newPickup.pType = type;

        newPickup.Init();

		Vector3 vel = Vector3.zero;

		// Without allowAngle, the pickup goes straight up.
		if  (allowAngle)
		{
			vel = Quaternion.AngleAxis(Random.value * thetaRange + thetaRange, Vector3.forward) * Vector3.up * burstStrength;
        	vel = Quaternion.AngleAxis((Random.value * 360.0f), Vector3.up) * vel;
		}
		else
		{
			vel = Vector3.up * burstStrength;
		}

		if ( ARTestController.instance != null )
			vel *= 10f;

        newPickup.transform.position = origin + Util.ComponentMultiplication(vel, new Vector3(0.2f, 0.0f, 0.2f));

        newPickup.Push(vel);
    }

    void OnDestroy()
    {
        _pickupObject = null;
        // Clears the instance only if it is this emitter, so a destroyed duplicate leaves the live
        // one registered.
        if (instance == this)
            instance = null;
    }
}
