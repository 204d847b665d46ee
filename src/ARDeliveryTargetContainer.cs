/*
 * Looks up the ARDeliveryTarget on this object or its children when it wakes and keeps it.
 */
using UnityEngine;

public class ARDeliveryTargetContainer : MonoBehaviour
{
    private ARDeliveryTarget _target;

    private void Awake()
    {
        _target = transform.GetComponentInChildren<ARDeliveryTarget>();
    }

    void GrowComplete()
    {
    }

    void ShrinkComplete()
    {
        if (_target != null)
        {
        }
    }
}
