using UnityEngine;

/// <summary>
/// Pushes the public colour array back onto the mesh every frame, so edits to vertColours show
/// live.
/// </summary>
public class VertexColourHelper : MonoBehaviour {

	public Color[] vertColours;

	MeshFilter _meshFilter;

	// Use this for initialization
	void Start () 
	{
		_meshFilter = GetComponent<MeshFilter>();
		// Reading mesh here gives this renderer its own mesh instance, so shared meshes are not
		// recoloured.
		vertColours = _meshFilter.mesh.colors;
	}
	
	// Update is called once per frame
	void Update () 
	{
		_meshFilter.mesh.colors = vertColours;
	}
} // End of script
