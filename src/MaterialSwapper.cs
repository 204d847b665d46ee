/*
 * Each update, sets this object's MeshRenderer to the vertexLit material while the main camera
 * uses the VertexLit rendering path, and to pixelLit for any other path.
 */
using UnityEngine;

public class MaterialSwapper : BaseObject {
    public Material vertexLit;            
    public Material pixelLit;             
    private MeshRenderer _meshRenderer;   
    protected override void CustomAwake ()
    {
        _meshRenderer = GetComponent<MeshRenderer>();
        if (_meshRenderer == null) {
            this.enabled = false;
            return;
        }
    }
    protected override void CustomUpdate ()
    {
        if (Camera.mainCamera.renderingPath == RenderingPath.VertexLit) {
            _meshRenderer.material = vertexLit;
        }
        else {
            _meshRenderer.material = pixelLit;
        }
    }
}
