/*
 * Turns this object into a foot for its spider. Awake ensures a sphere collider of radius 0.1 and
 * a kinematic rigidbody without gravity. Entering a collider tagged Floor or SoundSurface calls
 * the owner's TriggerFootstep.
 */
using UnityEngine;

public class SpiderFeet : BaseObject {

    public BaseSpider owner;

    public SphereCollider sphereCollider;
    Rigidbody _rigidBody;

    protected override void CustomAwake() {
        base.CustomAwake();

        sphereCollider = GetComponent<SphereCollider>();
        if (sphereCollider == null) {
            sphereCollider = gameObject.AddComponent<SphereCollider>();
        }

        sphereCollider.radius = 0.1f;


        _rigidBody = GetComponent<Rigidbody>();

        if (_rigidBody == null) {
            _rigidBody = gameObject.AddComponent<Rigidbody>();
        }

        // Kinematic keeps physics from moving the foot while its rigidbody still lets it receive
        // trigger events.
        _rigidBody.isKinematic = true;
        _rigidBody.useGravity = false;
        _rigidBody.mass = 0.01f;
    }

    public void ForceEnable() {
        sphereCollider.enabled = true;
    }

    void OnTriggerEnter(Collider other) {
        if (other.transform.CompareTag("Floor") || other.transform.CompareTag("SoundSurface")) {
            owner.TriggerFootstep();
        }

    }

}
