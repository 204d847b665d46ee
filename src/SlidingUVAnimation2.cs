/*
 * Scrolls a material's main texture offset at speed units per second, starting from the material's
 * existing offset, and disables itself at awake when no material is assigned.
 */
using UnityEngine;

public class SlidingUVAnimation2 : BaseObject {
    public Vector2 speed;
    public Material material;
    private Vector2 _offset;
    protected override void CustomAwake ()
    {
		base.CustomAwake();
        if (material == null) {
            this.enabled = false;
            return;}
        _offset = material.mainTextureOffset;
	}
    protected override void CustomUpdate ()
    {
        _offset += speed * Time.deltaTime;
        // Each axis wraps by one, keeping the offset within about -1..1; for example, x 0.98 plus
        // 0.05 gives 1.03 and becomes 0.03.
        if (_offset.x > 1) {
            _offset.x -= 1;
        }
        if (_offset.x < -1) {
            _offset.x += 1;
        }
        if (_offset.y > 1){
            _offset.y -= 1;
        }
        if (_offset.y < -1) {
            _offset.y += 1;
        }
        material.mainTextureOffset = _offset;
	}
}
