/*
 * Draws a snapshot overlay through IMGUI: a border frame, a logo in a random corner and, unless
 * the shared static hideButton is set, a snap button. Awake builds the rects and starts inactive.
 * Activate re-randomises the layout and enables drawing.
 */
using UnityEngine;

public class SnapshotFramePlane : BaseObject
{
    public static bool hideButton = false;

    public Texture2D logo;
    public Texture2D snapButton;
    public Texture2D frame;
    public Texture2D wideFrame;
    public Transform target;

    private FFRect _logoRect;
    private GUIRect _frameRect;
    private MeshRenderer _meshRenderer;
    private float _theta;

    public bool isActive { get; private set; }

    protected override void CustomAwake()
    {
        base.CustomAwake();
        _meshRenderer = GetComponentInChildren<MeshRenderer>();
        Init();
        Deactivate();
    }

    private void Init()
    {
        if (_logoRect == null)
        {
            // The logo is 15% of screen height tall with a fixed width ratio, so a 1080-pixel
            // screen gives 162 by about 273.
            float sizeY = Screen.height * 0.15f;
            _logoRect = new FFRect(0, 0, sizeY * 1.687747f, sizeY);
        }
        float offset = Screen.height * 0.01f;
        // Integer Range excludes 4: top-left, top-right, bottom-left or bottom-right, each inset
        // 1% of height.
        switch (Random.Range(0, 4))
        {
            default:
				_logoRect.SetPosition(offset, offset);
                break;
            case 1:
                _logoRect.SetPosition(Screen.width - (_logoRect.unityRect.width + offset), offset);
                break;
            case 2:
                _logoRect.SetPosition(offset, Screen.height - (_logoRect.unityRect.height + offset));
                break;
            case 3:
                _logoRect.SetPosition(Screen.width - (_logoRect.unityRect.width + offset), Screen.height - (_logoRect.unityRect.height + offset));
                break;
        }
        // The frame is built once, so later calls keep its first texture.
        if (_frameRect == null)
        {
            // 1920x1080 gives 1.777, which picks the wide border.
            Texture2D borderTexture = ((float)Screen.width / (float)Screen.height >= 1.77f) ? wideFrame : frame;
            // Width is fixed at 16:9 of height, so once centred it overhangs both sides on
            // narrower screens.
            float frameWidth = Screen.height * (16f / 9f);
            _frameRect = new GUIRect(0, 0, frameWidth, Screen.height, borderTexture);
            _frameRect.CenterOn(new Vector2(Screen.width, Screen.height) * 0.5f);
        }
		_theta = Random.Range(-5, 5);
    }
    public void Activate()
    {
        isActive = true;
        // Each activation shows the button again.
        hideButton = false;
        Init();
    }

    public void Deactivate()
    {
        if(_meshRenderer != null)
        {
            _meshRenderer.enabled = false;
        }
        isActive = false;
    }

    private void OnGUI()
    {
		if (!isActive) {
			return;
		}

        if(_frameRect != null)
        {
            _frameRect.Draw();
        }
        if(_logoRect != null)
        {
            GUI.DrawTexture(_logoRect.unityRect, logo);
        }
        if (!hideButton)
        {
            float size = Screen.height * 0.2f;
            // A square 20% of height, flush right and vertically centred.
            GUI.DrawTexture(new Rect(Screen.width - size, (Screen.height - size) * 0.5f, size, size), snapButton);
        }
    }
}
