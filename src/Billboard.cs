/*
 * Turns this object to face the same way as a camera every frame. When no camera is assigned it
 * falls back to Camera.main, retrying in Update until one exists. OnCameraSet is a hook that runs
 * whenever a camera is found.
 */
using UnityEngine;

public class Billboard : BaseObject
{
    public Camera cam = null;

    protected override void CustomAwake()
    {
        base.CustomAwake();
        if (cam == null)
        {
            cam = Camera.main;
        }
        if (cam != null)
        {
            OnCameraSet();
        }
    }

    protected override void CustomUpdate()
    {
        base.CustomUpdate();

        if (cam == null)
        {
            cam = Camera.main;
            if (cam != null)
            {
                OnCameraSet();
            }
            return;
        }

        transform.LookAt((transform.position + (cam.transform.rotation * Vector3.back)),
                                               cam.transform.rotation * Vector3.up);
    }

    protected virtual void OnCameraSet()
    {
    }
}
