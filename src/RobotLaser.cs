/*
 * Flies a laser from an origin toward a food target's shot point at a fixed speed each update.
 * Shoot aims and starts it. When the next step would pass the target, the laser snaps there. On
 * the following update it may shoot the food, fires pooled sparks, stops, and returns to its Awake
 * position.
 */
using UnityEngine;
using System.Collections;

public class RobotLaser : BaseObject {

    Vector3 _source;
    float _speed;
    bool _isActive;

    DropableFood _target;
    bool _killOnTarget;
    bool _killNextUpdate;

    Vector3 m_InitPosition;

    void Awake() {
        m_InitPosition = transform.position;
    }

    protected override void CustomUpdate() {
        base.CustomUpdate();

        if (_isActive) {
            // Arrival is handled one update after the snap, so the laser sits at the target for a
            // frame before the hit.
            if (_killNextUpdate) {
                if (_killOnTarget) {
                    _target.GetShot();
                }

                if (ParticlePool.instance != null) {
                    ParticleSystem system = ParticlePool.instance.GetParticles("Sparks");
                    
                    if (system != null) {
                        Debug.Log("Particles triggering!");
                        system.transform.position = transform.position;
                        system.transform.rotation = transform.rotation;
                        system.gameObject.SetActive(true);
                        StartCoroutine(_DelayParticles(system));
                    }
                }

                _isActive = false;

                transform.position = m_InitPosition;
                return;
            }

            Vector3 nextStep = (_target.specialShotTarget.position - transform.position);
            nextStep = Vector3.Normalize(nextStep) * _speed * Time.deltaTime;

            // If this frame's step exceeds the remaining distance, the laser goes to the target's
            // own position rather than past it. Example: speed 10 and a 0.1 s frame give a step of
            // 1, so with 0.6 left it snaps.
            if (nextStep.magnitude > (_target.specialShotTarget.position - transform.position).magnitude) {
                transform.position = _target.transform.position;
                _killNextUpdate = true;
            }
            else
                transform.position += nextStep;

        }
    }

    public void Shoot(Vector3 origin, DropableFood target, float speed, bool allowKill) {
        Debug.Log("Laser shooting.(can kill?) " +  allowKill);
        if (target == null) {
            Debug.Log("UNABLE TO SHOOT, TARGET NULL");
            return;        
        }
            
        _killNextUpdate = false;
        _speed = speed;
        _source = origin; 
        _target = target;
        transform.position = origin;
        transform.rotation = Quaternion.LookRotation((target.specialShotTarget.position - origin), Vector3.up);
        _isActive = true;
        // allowKill decides whether arrival calls GetShot on the target.
        _killOnTarget = allowKill;
    }

    IEnumerator _DelayParticles(ParticleSystem p) {
        yield return new WaitForEndOfFrame();
        p.Play();
        yield break;
    }
}
