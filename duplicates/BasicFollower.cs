/*
 * Moves and turns an object toward a target Transform each update, easing by reactionSpeed; the
 * offset it holds is captured at wake or set through LockToOffset, and LockToRotation pins the
 * facing.
 */
using UnityEngine;

public class BasicFollower : BaseObject 
{
	public Transform target;
	public float followDist = -1;
	public bool lockRelativePosition = false;
	public bool lockRotation = false;

	public float reactionSpeed = 1;

	Vector3 _positionOffset;
	Quaternion _targetRotation;

	protected Vector3 _relativePosition;
	public Vector3 relativePosition{ get { return _relativePosition; } }

	public float DistanceFromIdeal{ get { if(lockRelativePosition){ return Vector3.Distance(_transform.position, target.position + _relativePosition); } else { return 0; } } }
	
	protected override void CustomAwake ()
	{
		// With no target the component disables itself before ResetRelativePosition runs, because
		// that method reads target.position.
		if(target == null) { enabled = false; return; }
		ResetRelativePosition();
		_targetRotation = _initialRotation;
	}

	protected override void CustomUpdate()
	{
		_positionOffset = _relativePosition;
		if(followDist != -1)
		{
			// A followDist other than -1 keeps only the offset's direction and rescales it, so
			// offset (0,3,4) with followDist 10 becomes (0,6,8).
			_positionOffset = Vector3.Normalize(_relativePosition) * followDist;
		}
		if(lockRelativePosition)
		{
			// A reactionSpeed of -1 snaps in one step; otherwise, at 60 fps a speed of 1 moves
			// about 1/60 of the remaining distance each frame.
			_transform.position = Vector3.Lerp(_transform.position, target.position + _positionOffset, reactionSpeed == -1 ? 1 : Time.deltaTime * reactionSpeed);
		}

		if(!lockRotation)
		{
			_targetRotation = Quaternion.Lerp(_transform.rotation, Quaternion.LookRotation(target.position - _transform.position, Vector3.up), reactionSpeed == -1 ? 1 : Time.deltaTime * reactionSpeed);
		}
		_transform.rotation = Quaternion.Lerp(_transform.rotation, _targetRotation, reactionSpeed == -1 ? 1 : Time.deltaTime * reactionSpeed);

	}

	public void ResetRelativePosition()
	{
		_relativePosition = _transform.position - target.position;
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
