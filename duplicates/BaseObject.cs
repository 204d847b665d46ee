/*
 * Base component that forwards Unity's Awake, Start, Update, LateUpdate and FixedUpdate messages
 * to protected virtual hooks with empty bodies, so subclasses override the hooks instead of the
 * message methods. Update also calls DrawDebug every frame while m_DebugMode is set.
 */
using UnityEngine;

public class BaseObject : MonoBehaviour
{
    public bool m_DebugMode;

    //MonoBehaviours.
    private void Awake()
    {
        CustomAwake();
    }

    private void Start()
    {
        CustomStart();
    }

    private void Update()
    {
        CustomUpdate();

        if (m_DebugMode)
            DrawDebug();
    }

    private void LateUpdate()
    {
        CustomLateUpdate();
    }

    private void FixedUpdate()
    {
        CustomFixedUpdate();
    }

    //Complementary methods.
    protected virtual void CustomAwake()
    {
    }

    protected virtual void CustomStart()
    {
    }

    protected virtual void CustomUpdate()
    {
    }

    protected virtual void CustomFixedUpdate()
    {
    }

    protected virtual void CustomLateUpdate()
    {
    }

    protected virtual void DrawDebug()
    {
    }
}
