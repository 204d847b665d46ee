/*
 * Scene-placed settings that CrateDeliveryCamera.InitForScene reads for lighting and sway.
 */
using UnityEngine;

public class DeliveryCameraSettings : MonoBehaviour
{
	public bool allowDefferedRendering;
	public bool allowSway;
	public Vector3 swayStrength;
	public Vector3 swaySpeed;
	public Color ambientColour = Color.black;

}
