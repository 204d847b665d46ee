/*
 * Turns this object in every late update, including in the editor, so it faces cameraTarget,
 * falling back to the main camera when no target is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class InEditorBillboard : BaseObject {
	public Transform cameraTarget; // the transform to look at
	
	[ExecuteInEditMode]
	protected override void CustomLateUpdate() {
		base.CustomLateUpdate();
		if (cameraTarget == null) {
			cameraTarget = Camera.mainCamera.transform;
		}
		_transform.rotation = Quaternion.LookRotation(cameraTarget.position - _transform.position, Vector3.up);
	}
}
