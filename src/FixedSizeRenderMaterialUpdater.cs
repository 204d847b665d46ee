/*
 * Each rendered camera image becomes the main texture of the material given to SetTargetMaterial.
 */
using UnityEngine;

public class FixedSizeRenderMaterialUpdater : MonoBehaviour {
	private Material _mat;
	
	public void SetTargetMaterial(Material m){
		_mat = m;
	}
	
	void OnRenderImage(RenderTexture source, RenderTexture dest){
		if(_mat != null){
			_mat.mainTexture = source;
		}
	}
}
