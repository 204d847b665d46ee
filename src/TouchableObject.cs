using UnityEngine;

/// <summary>
/// Base class for objects that respond to taps projected into the scene.
/// </summary>
public class TouchableObject : BaseObject 
{
	public Collider m_Collider;
	
	//Will be called if this object has been touch
	//Pass in the raycast so any additional logic can be computed on a per object bases
	public virtual void ReactToTouch(RaycastHit touch, Ray sourceRay){}
}
