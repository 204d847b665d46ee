/*
 * Logs the mesh's first three UV channels once at Start, each after a label line.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class UVConfirm : MonoBehaviour
{
	private void Start()
	{
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Util.Log("UV Set 1"); Util.LogArray(mesh.uv);
		Util.Log("UV Set 2"); Util.LogArray(mesh.uv1);
		Util.Log("UV Set 3"); Util.LogArray(mesh.uv2);
	}
}
