/*
 * Plays the parent's Grow2 animation at a given spot. TriggerHide then shrinks it, adds one to the
 * GOTO_AR objective, switches the scene to AR and deactivates the object half a second later.
 */
using UnityEngine;

public class DeliveryCollectionTeleporter : BaseObject
{
    public ParticleSystem    particles;
    public GameObject        Spiral;
    
    private Animation _parentAnim;

    protected override void CustomAwake()
    {
        base.CustomAwake();
        // Requires a parent with an Animation component; Trigger and TriggerHide both use it.
        _parentAnim = transform.parent.GetComponent<Animation>();
    }

    public void Trigger(Vector3 position)
    {
        _parentAnim.Play("Grow2");
        transform.position = position;
    }

    public void ShowSpiral()
    {
        Spiral.SetActive(true);
    }

    public void HideSpiral()
    {
        Spiral.SetActive(false);
    }

    public void ShowCrate()
    {
        if (DeliverySpider.instance != null)
        {
            DeliverySpider.instance.HideForAR();
        }
    }

    public void TriggerHide()
    {
        _parentAnim.Play("Shrink2");
        GoalSystem.instance.ModifyObjectiveValue("GOTO_AR", 1, true, true);
        ChangeScene.Instance.GameToAR();

        // The delay leaves time for Shrink2 to play before the object is deactivated.
        Invoke("_Kill", .5f);
    }

    public void ShowParticles()
    {
    }

    public void HideParticles()
    {
    }

    void _Kill()
    {
        gameObject.SetActive(false);
    }
}
