/*
 * Holds an Inspector-set array of mesh renderers and adds no behaviour to BaseObject.
 */
using UnityEngine;

public class EditorARHider : BaseObject {
	
	public MeshRenderer[] meshesToDisable;
}
