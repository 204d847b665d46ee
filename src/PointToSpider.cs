/*
 * Draws a fixed marker and a rotating arrow on screen that point toward a target transform. Awake
 * sizes and centres both markers and starts the component disabled. Activate enables it for a
 * target, and each frame disables it again once the target is gone or inactive.
 */
using UnityEngine;



public class PointToSpider : BaseObject {
    public Transform targetTransform;
    public Texture2D fixedMarker;
    public Texture2D rotatingMarker;
    public bool hideAsTargetMissing;
    

    GUIRect _fixedRect;
    GUIRect _spinRect;
    Vector3 _screenPos;
    Vector3 _pos;

    float _padding;

    protected override void CustomAwake()
    {
        base.CustomAwake();

        // Each marker is a square one quarter of the screen height; the same value becomes the
        // edge padding.
        float _winSize = Screen.height * 0.25f;

        _spinRect = new GUIRect(0, 0, _winSize, _winSize, rotatingMarker);
        _fixedRect = new GUIRect(0, 0, _winSize, _winSize, fixedMarker);

        _pos = new Vector3(Screen.width * 0.5f,
                           Screen.height * 0.5f,
                           0);

        _spinRect.CenterOn(_pos);
        _fixedRect.CenterOn(_spinRect.unityRect.center);

        _spinRect.FlipVertical();

        _padding = _winSize;


        // A disabled behaviour gets no OnGUI calls, so nothing is drawn until Activate.
        Deactivate();
    }

    protected override void CustomUpdate()
    {
        base.CustomUpdate();

        if (targetTransform == null || !targetTransform.gameObject.activeInHierarchy)
            Deactivate();
    }


    public void Activate(Transform target)
    {
        targetTransform = target;

        if (targetTransform != null)
        {
            enabled = true;
        }
    }

    public void Deactivate()
    {
        enabled = false;
    }


    void OnGUI()
    {

        if (hideAsTargetMissing || targetTransform == null)
            return;


        _screenPos = Camera.main.WorldToScreenPoint(targetTransform.position);
        // Screen points have y going up while GUI space has y going down, so y is flipped before
        // drawing.
        _screenPos.y = Screen.height - _screenPos.y;

        Vector3 dir = _screenPos - _pos;
        // The direction runs from the last drawn position to the new one; subtracting a quarter
        // turn makes +y read as zero. Example: (0, 10) gives 0°, and (10, 0) gives −90°.
        float angle = Mathf.Atan2(dir.y, dir.x) - Mathf.PI / 2;
        _spinRect.angle = angle * Mathf.Rad2Deg;

        _pos = _screenPos;

        //clamp to the screen
        if (_pos.x < _padding) _pos.x = _padding;
        // Keeps the marker centre at least one padding from each edge; with a 1080-pixel-high
        // screen, y stays between 270 and 810.
        if (_pos.y < _padding) _pos.y = _padding;
        if (_pos.x > Screen.width - _padding) _pos.x = Screen.width - _padding;
        if (_pos.y > Screen.height - _padding) _pos.y = Screen.height - _padding;

        _fixedRect.CenterOn(new Vector2(_pos.x, _pos.y));

        _spinRect.CenterOn(_fixedRect.unityRect.center);

        _spinRect.Draw();
        _fixedRect.Draw();
    }
}
