/*
 * Moves and turns this object toward a target Transform every frame. The goal position is the
 * target plus a stored offset, which Awake captures or LockToOffset sets. The goal rotation either
 * faces the target or is a locked rotation. Both are eased in with a Lerp factor of Time.deltaTime
 * times reactionSpeed.
 */
using UnityEngine;

public class BasicFollower : BaseObject
{
    public Transform target;
    public bool lockRelativePosition = false;
    public bool lockRotation = false;
    public float followDist = -1.0f; // Sets a fixed follow distance. Use if we want to directly orbit something
    public float reactionSpeed = 1.0f; // Reaction speed of the object. -1 means instant.

    private Vector3 _positionOffset;
    private Quaternion _targetRotation;
    protected Vector3 _relativePosition;
    public Vector3 relativePosition
    {
        get { return _relativePosition; }
    }

    public float DistanceFromIdeal
    {
        get { return lockRelativePosition ? Vector3.Distance(transform.position, (target.position + _relativePosition)) : 0; }
    }

    protected override void CustomAwake()
    {
        // Without a target, every later step would dereference null. So the component disables
        // itself and skips capturing the offset, and Unity then stops calling its Update.
        if (target == null)
        {
            enabled = false;
            return;
        }

        ResetRelativePosition();
        _targetRotation = gameObject.transform.localRotation;
    }

    protected override void CustomUpdate()
    {
        _positionOffset = _relativePosition;
        // Any followDist other than -1 keeps only the direction of the offset. For example, an
        // offset of (0,0,-4) with followDist 2 becomes (0,0,-2).
        if (followDist != -1.0f)
        {
            _positionOffset = Vector3.Normalize(_relativePosition) * followDist;
        }
        if (lockRelativePosition)
            transform.position = Vector3.Lerp(transform.position,
                                              target.position + _positionOffset,
                                              reactionSpeed == -1.0f ? 1.0f : Time.deltaTime * reactionSpeed);

        // While rotation is unlocked, the goal is itself a partial step toward facing the target,
        // and the next statement eases toward that goal again. With reactionSpeed -1 both factors
        // are 1, so the object faces the target at once.
        if (!lockRotation)
            _targetRotation = Quaternion.Lerp(transform.rotation,
                                              Quaternion.LookRotation(target.position - transform.position, Vector3.up),
                                              reactionSpeed == -1.0f ? 1.0f : Time.deltaTime * reactionSpeed);

        transform.rotation = Quaternion.Lerp(transform.rotation, _targetRotation, reactionSpeed == -1.0f ? 1.0f : Time.deltaTime * reactionSpeed);
    }

    public void ResetRelativePosition()
    {
        _relativePosition = transform.position - target.position;
    }

    public void LockToOffset(Vector3 targetOffset)
    {
        _relativePosition = targetOffset;
        lockRelativePosition = true;
    }

    public void LockToRotation(Quaternion rotation)
    {
        _targetRotation = rotation;
        lockRotation = true;
    }
}
