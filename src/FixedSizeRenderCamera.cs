/*
 * Renders the scene at a fixed, screen-size-dependent resolution: every other camera draws into
 * one small square render texture, which a plane seen by this camera shows stretched to the screen
 * aspect. CustomAwake checks render texture support, picks the texture size, sizes the plane and
 * records vignette corner offsets. SetupCameras, run on enable, redirects the other cameras and
 * puts this camera above them. OnDisable sends them back to the screen. SetupCameras relies on
 * _cam, _rTex and _mat being set in CustomAwake.
 */
using UnityEngine;

/// <summary>
/// Script for rendering to a buffer to avoid any unity optimizations
/// around careless scaling in editor.
/// </summary>
public class FixedSizeRenderCamera : MonoBehaviour {
    public GameObject renderPlane;
    public bool freeMode;
    public int Width;
    public int Height;
    public int iPhoneWidth;
    public int iPhoneHeight;
    public bool useVignette;
    public GameObject[] vignetteCorners;
    RenderTexture _rTex;
    Camera _cam;
    float _aspect;
    Material _mat;
    FixedSizeRenderMaterialUpdater _materialUpdater;
    Vector3[] _initialVignetteOffsets;

    protected virtual void CustomAwake() {
        _cam = GetComponent<Camera>();
        _aspect = _cam.aspect;
        // A 4x4 probe texture; if the platform cannot create it, the object deactivates itself and
        // skips the rest of setup.
        _rTex = new RenderTexture(4, 4, 0, RenderTextureFormat.RGB565, RenderTextureReadWrite.Linear);
        _rTex.Create();
        if (!_rTex.IsCreated()) {
            Debug.Log("Turning off fixed rendering, unable to create render textures in this version of unity.");
            gameObject.SetActive(false);
            return;
        }
        Util.Log("Freemode disabled, this is not the editor kids.");
        freeMode = false;
        if (freeMode) {
            _cam.clearFlags = CameraClearFlags.Nothing;
            renderPlane.SetActive(false);
        }
        else {
            //  Cap the size to something clean.
            if (AndroidHelpers.GetScreenInches() >= 8f) {
                Width = Height = 1024;
            }
            else if (AndroidHelpers.GetScreenInches() >= 4.5f) {
                Width = Height = 768;
            }
            else {
                Width = Height = 512;
            }

            _rTex = new RenderTexture(Width, Height, 16);
            _rTex.format = RenderTextureFormat.RGB565;
            _rTex.anisoLevel = 0;
            _rTex.filterMode = FilterMode.Point;
            _rTex.useMipMap = false;
            // x & (x - 1) clears the lowest set bit, so it is zero only for powers of two; for
            // example, 768 & 767 = 512, not a power, while 1024 & 1023 = 0.
            _rTex.isPowerOfTwo = ((Width & (Width - 1)) == 0) && ((Height & (Height - 1)) == 0);
            _mat = renderPlane.GetComponent<MeshRenderer>().material;
            // Stretches the plane's width by the camera aspect so the square texture fills a wide
            // view; an aspect of 1.78 gives an x scale of 1.78.
            renderPlane.transform.localScale = new Vector3(_cam.aspect, 1f, 1f);
        }
        _initialVignetteOffsets = new Vector3[vignetteCorners.Length];

        for (int i = 0; i < vignetteCorners.Length; i++) {
            // Offsets are kept relative to the camera so _UpdateVignette can rescale x from the
            // stored value each call without compounding.
            _initialVignetteOffsets[i] = vignetteCorners[i].transform.position - transform.position;
        }
        _UpdateVignette();
    }
    void _UpdateVignette() {
        for (int i = 0; i < _initialVignetteOffsets.Length; i++) {
            Vector3 offset = _initialVignetteOffsets[i];
            offset.x *= _cam.aspect;
            // The stored y is replaced with a fixed -0.9, so only x (scaled) and z come from the
            // recorded offset.
            offset.y = -.9f;
            vignetteCorners[i].transform.position = transform.position + offset;
        }
        if (!useVignette) {
            for (int i = 0; i < vignetteCorners.Length; i++) {
                vignetteCorners[i].SetActive(false);
            }
        }
        else {
            for (int i = 0; i < vignetteCorners.Length; i++) {
                vignetteCorners[i].SetActive(true);
            }
        }
    }

    void OnEnable() {
        SetupCameras();
    }

    public void SetupCameras() {
        Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
        Camera maximumDepthCam = null;

        // Fix other cameras over the whole screen 
        // so we can safely scale down this one.
        for (int i = 0; i < cameras.Length; i++) {
            // This camera is skipped so that it keeps drawing to the screen and is not counted in
            // the depth search.
            if (cameras[i] == _cam) {
                continue;
            }
            if (maximumDepthCam == null || (cameras[i].depth > maximumDepthCam.depth)) {
                maximumDepthCam = cameras[i];
            }
            cameras[i].targetTexture = freeMode ? null : _rTex;
        }
        // One above the deepest other camera, so this camera draws last, over everything else.
        _cam.depth = maximumDepthCam.depth + 1;
        if (!freeMode) {
            // The updater is added only once; later enables reuse it instead of stacking duplicate
            // components.
            if (_materialUpdater == null) {
                _materialUpdater = maximumDepthCam.gameObject.AddComponent<FixedSizeRenderMaterialUpdater>();
                _materialUpdater.SetTargetMaterial(_mat);
            }
            else {
                _materialUpdater.enabled = true;
            }
        }
        _cam.enabled = true;
    }

    void OnDisable() {
        Camera[] cameras = FindObjectsOfType(typeof(Camera)) as Camera[];

        for (int i = 0; i < cameras.Length; i++) {
            if (cameras[i] == null) {
                continue;
            }

            // Clears the target on every camera found, including any target that was not set here.
            cameras[i].targetTexture = null;
        }
        if (_cam != null) {
            _cam.enabled = false;
        }
        if (_materialUpdater != null) {
            _materialUpdater.enabled = false;
        }
    }

    void OnDestroy() {
        if (_rTex != null) {
            _rTex.DiscardContents();
        }
        Destroy(_rTex);
    }

    public void EnableVignette() {
        if (!useVignette) {
            useVignette = true;
            _UpdateVignette();
        }
    }

    public void DisableVignette() {
        if (useVignette) {
            useVignette = false;
            _UpdateVignette();
        }
    }

    public Texture2D CaptureScreenshot(int heightCap) {
        Vector2 resolution = new Vector2(Screen.width, Screen.height);

        // Only the height is capped, and width scales with it: a 1920x1080 screen with heightCap
        // 720 becomes 1280x720.
        if (resolution.y > heightCap) {
            resolution *= ((float)heightCap / Screen.height);
        }
        
        RenderTexture screenTexture = new RenderTexture((int)resolution.x, (int)resolution.y, 16);
        RenderTexture activeTexture = RenderTexture.active;
        // The main camera's target and the active texture are saved so both can be restored after
        // the one-off render.
        RenderTexture savedTarget = Camera.main.targetTexture;
        Camera.main.targetTexture = screenTexture;
        Camera.main.Render();
        Texture2D renderedTexture = new Texture2D(screenTexture.width, screenTexture.height, TextureFormat.RGB24, false);
        // ReadPixels copies from RenderTexture.active, so the temporary texture must be made
        // active first.
        RenderTexture.active = screenTexture;
        renderedTexture.ReadPixels(new Rect(0, 0, screenTexture.width, screenTexture.height), 0, 0);
        renderedTexture.Apply();
        Camera.main.targetTexture = savedTarget;
        RenderTexture.active = activeTexture;
        screenTexture.Release();
        Destroy(screenTexture);
        return renderedTexture;
    }
}
