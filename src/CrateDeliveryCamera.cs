/*
 * Drives the main-tagged camera during crate delivery: pinch zoom of the field of view, a blend of
 * the field of view while the shock animation plays, scripted framing shots that turn and zoom
 * toward the spider, food or crate, and a timed return to the view from before the shot.
 * CustomAwake must find the camera before CustomStart and InitForScene use m_CameraObject and
 * _cam. _FrameAction saves the rotation and field of view from before the shot, and
 * _ReturnFromFraming restores them. _framingAction blocks pinch zoom and keeps _FocusOnFood
 * looping. The newest instance replaces any earlier one as the static instance.
 */
using System;
using System.Collections;
using UnityEngine;

public class CrateDeliveryCamera : BaseObject
{
    /// <summary>
    /// Set in CustomStart and cleared in OnDestroy only while it still points at this object.
    /// </summary>
    public static CrateDeliveryCamera instance { get; private set; }

    [FFCurve]
    public AnimationCurve postMoltFovCurve;

    const string ANIM_NAME = "CameraShock";
    /// <summary>
    /// MIN_FOV and MAX_FOV bound pinch zoom in CustomUpdate only; framing shots and the shock blend
    /// are not clamped.
    /// </summary>
    const float MIN_FOV = 20f;
    const float MAX_FOV = 40f;
    const float MAIN_FOV = 35f;

    const float FOV_SPEED = 20f;

    const float FOOD_FOCUS_BIAS = 0.7f; // Place a focus point between the spider and the food - 0 is on spider, 1 is on food

    /// <summary>
    /// Length in seconds of _ReturnFromFraming.
    /// </summary>
    const float RETURN_FROM_FRAME = 2.5f;

    Camera _cam;
    Animation _anim;
    DeliverySpider _spider;

    bool _panEnabled = true;
    /// <summary>
    /// True from TriggerActionShot until _ReturnFromFraming starts.
    /// </summary>
    bool _framingAction = false;

    /// <summary>
    /// _ffCamera1 lives on the camera's parent and shakes; _ffCamera2 is added to the grandparent
    /// and sways, so the two motions stack in the transform hierarchy.
    /// </summary>
    FFCamera _ffCamera1, _ffCamera2;

    Quaternion _preFrameRotation;
    float _preFrameFOV;
    DropableFood _activeFoodTarget;
    /// <summary>
    /// Ground-level food position that _FocusOnFood keeps aiming at, even after the food target is
    /// gone.
    /// </summary>
    Vector3 _lastKnownFoodPosition;

    /// <summary>
    /// Field of view captured when the shock starts, used as the start of the LateUpdate blend.
    /// </summary>
    float _fromMoltFOV;
    string _screenshotPath;

    GameObject m_CameraObject;

    protected override void CustomAwake()
    {
        base.CustomAwake();

        m_CameraObject = GameObject.FindWithTag("MainCamera");
        _cam = m_CameraObject.GetComponent<Camera>();
    }
	
	protected override void CustomStart() 
	{
		base.CustomStart();

        // The newer instance wins, and the earlier one's whole GameObject is destroyed.
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }
		instance = this;
		
		_anim = m_CameraObject.GetComponent<Animation>();	
		_ffCamera1 = m_CameraObject.transform.parent.GetComponent<FFCamera>();

		// Reuses an FFCamera already on the parent, or adds one.
		if(_ffCamera1==null)
			_ffCamera1 = m_CameraObject.transform.parent.gameObject.AddComponent<FFCamera>();

        _spider = FindObjectOfType(typeof(DeliverySpider)) as DeliverySpider;
    }

    public void InitForScene()
    {
        GameObject[] tagged = GameObject.FindGameObjectsWithTag("AspectShiftable");
        // Scales each tagged object's x offset from the camera by the aspect ratio. For example, 2
        // units right at aspect 1.5 becomes 3 units right. Each call scales the current offset
        // again.
        for(int i=0; i<tagged.Length; i++)
        {
            float offset = (tagged[i].transform.position.x - m_CameraObject.transform.position.x);
            Vector3 pos = tagged[i].transform.position;
            pos.x = m_CameraObject.transform.position.x + (offset * _cam.aspect);
            tagged[i].transform.position = pos;
        }

        DeliveryCameraSettings sceneSettings = FindObjectOfType(typeof(DeliveryCameraSettings)) as DeliveryCameraSettings;
        if(sceneSettings!=null)
        {
            RenderSettings.ambientLight = sceneSettings.ambientColour;
            _cam.renderingPath = RenderingPath.DeferredLighting;

            // Adds _ffCamera2 only once, because later calls find the field already set.
            if (_ffCamera2 == null)
                _ffCamera2 = m_CameraObject.transform.parent.parent.gameObject.AddComponent<FFCamera>();

            if(sceneSettings.allowSway && _ffCamera2 != null)
                _ffCamera2.Sway(-1f, sceneSettings.swayStrength.x, sceneSettings.swaySpeed.x, sceneSettings.swayStrength.y, sceneSettings.swaySpeed.y, sceneSettings.swayStrength.z, sceneSettings.swaySpeed.z);
        }

        // A spider that is bought but not yet opened starts from a fixed camera position.
        if(SpiderDataController.Instance.m_SpiderData.m_IsBought && !SpiderDataController.Instance.m_SpiderData.m_IsOpened) {
            m_CameraObject.transform.position = new Vector3(0f, 4.6f, -14.35f);
        }
    }

	protected override void CustomUpdate() 
	{
		base.CustomUpdate();	
		
		// Pinch zoom works only once the spider is released and no framing shot is running.
		if(_framingAction == false && CrateDeliveryController.instance != null && CrateDeliveryController.instance.IsSpiderReleased) {
            // The zoom delta is multiplied by FOV_SPEED and then by 5, a factor of 100. A delta of
            // 0.02 adds 2 degrees before the clamp to 20–40.
            float deltaZoom = PanAndPinch.instance.deltaZoom * FOV_SPEED;
            deltaZoom *= 5f;
            if(_cam!=null) {
                _cam.fieldOfView += deltaZoom;
                _cam.fieldOfView = Mathf.Clamp(_cam.fieldOfView, MIN_FOV, MAX_FOV);
            }
		}
	}
	
	protected override void CustomLateUpdate() 
	{
		base.CustomLateUpdate();
	
		// Runs after Update, so during the shock it overrides any pinch zoom. For example, from 40
		// with the curve at 0.5 the field of view is 37.5.
		if(_anim!=null && _anim.isPlaying) {
			_cam.fieldOfView = Mathf.Lerp(_fromMoltFOV, MAIN_FOV, postMoltFovCurve.Evaluate(_anim[ANIM_NAME].normalizedTime));
		}
	}

	public void TriggerShock(bool fromCrate) {

        if (fromCrate)
        {
            // The field of view is captured before Play so the blend starts from the current view.
            _fromMoltFOV = _cam.fieldOfView;
            _anim.Play();

            // A shock during a framing shot starts the return to the view from before the shot.
            if(_framingAction) {
                EndFramingEvent();
            }
        }
	}

	public void ShakeIt() {

		if(_ffCamera1!=null)
			_ffCamera1.Shake(0.5f, 0.2f);
	}
	
	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

    public void EnablePanning(bool enable) {
        _panEnabled = enable;
    }

    public void TriggerActionShot(DropableFood target, float duration) {
        _framingAction = true;
        _activeFoodTarget = target;

        // If we have no ref for some reason, find it
        if (_spider == null)
            _spider = FindObjectOfType(typeof(DeliverySpider)) as DeliverySpider;

        // The focus point is 70% of the way from the spider to the food. With the spider at the
        // origin and the food at (10,0,0), it is (7,0,0). Its height is then flattened to 0.
        Vector3 focusPoint = _spider.transform.position + ((_activeFoodTarget.transform.position - _spider.transform.position) * FOOD_FOCUS_BIAS);
        focusPoint.y = 0f;

        StartCoroutine(_FrameAction(27.5f, duration, focusPoint));    // Spider focused, food in shot
    }

    public void FrameMoltingCrate() {
        // SMALL and any other size keep 20, and MEDIUM widens the view to 25.
        float fovTarget = 20;
        // Adjust depending on the spider size
        if (SpiderDataController.Instance.m_SpiderInfo != null)
        {
             string spiderSize = SpiderDataController.Instance.m_SpiderInfo.sizeMain;

             if (spiderSize == "SMALL")
             {
                 fovTarget = 20;
             }
            else if (spiderSize == "MEDIUM")
            {
                fovTarget = 25;
            }
        }

        // Aims at a point 3.5 units along world forward. This path does not set _framingAction, so
        // pinch zoom stays active and EndFramingEvent ignores it unless an action shot set the
        // flag.
        StartCoroutine(_FrameAction(fovTarget, 3f, Vector3.forward * 3.5f));    // On crate
    }

    public void ShiftFocusToFood(float duration) {
        // The coroutine tracks the food until _framingAction is cleared.
        StartCoroutine(_FocusOnFood());
    }

    public void EndFramingEvent() {
        
        // Does nothing when no action shot is active, which also stops a second return from
        // starting.
        if(_framingAction)
            StartCoroutine(_ReturnFromFraming());
    }

    #region IEnumerators
    IEnumerator _ReturnFromFraming() {
        float elapsed = 0f;
        Quaternion _lastRotation = m_CameraObject.transform.rotation;
        float _lastFOV = _cam.fieldOfView;
        // Clearing the flag first re-enables pinch zoom and lets _FocusOnFood exit on its next
        // frame, so the two do not fight over rotation.
        _framingAction = false;

        while(elapsed<RETURN_FROM_FRAME) {

            elapsed += Time.deltaTime;
            float prog = elapsed / RETURN_FROM_FRAME;
            float easeProg = Mathfx.Hermite(0f, 1f, prog);

            m_CameraObject.transform.rotation = Quaternion.Lerp(_lastRotation, _preFrameRotation, easeProg);
            _cam.fieldOfView = Mathf.Lerp(_lastFOV, _preFrameFOV, easeProg);

            yield return null;
        }

        // Snaps to the exact saved values, because the last eased frame can fall short or
        // overshoot.
        _cam.fieldOfView = _preFrameFOV;
        m_CameraObject.transform.rotation = _preFrameRotation;
        _activeFoodTarget = null;
    }

    IEnumerator _FocusOnFood() {

        // With no target, the previously stored position is reused.
        if(_activeFoodTarget!=null) {
            _lastKnownFoodPosition = _activeFoodTarget.transform.position;
            _lastKnownFoodPosition.y = 0f;
        }

        while(_framingAction) {

            Vector3 focusPoint = _spider.transform.position + ((_lastKnownFoodPosition - _spider.transform.position) * FOOD_FOCUS_BIAS);
            // Each frame covers half of the remaining turn, so the speed of the turn depends on
            // frame rate.
            m_CameraObject.transform.rotation = Quaternion.Lerp(m_CameraObject.transform.rotation, Quaternion.LookRotation((focusPoint - m_CameraObject.transform.position), Vector3.up), 0.5f);

            yield return null;
        }
    }

    IEnumerator _FrameAction(float fovTarget, float duration, Vector3 focusPoint) {

        // Overwrites the saved view, so a second shot started during a shot makes the return go
        // back to the middle of the first shot.
        _preFrameRotation = m_CameraObject.transform.rotation;
        _preFrameFOV = _cam.fieldOfView;

        Quaternion targetRotation = Quaternion.LookRotation((focusPoint - m_CameraObject.transform.position), Vector3.up);
        
        float elapsed = 0f;

        // A duration of 0 or less skips the loop, which leaves the camera unchanged.
        while(elapsed < duration) {

            elapsed += Time.deltaTime;
            float prog = elapsed / duration;
            float easeProg = Mathfx.Hermite(0f, 1f, prog);

            m_CameraObject.transform.rotation = Quaternion.Lerp(_preFrameRotation, targetRotation, easeProg);
            _cam.fieldOfView = Mathf.Lerp(_preFrameFOV, fovTarget, easeProg);

            yield return null;
        }
    }

    public void TriggerScreenshot()
    {
        // Does nothing when no DelayedScreenshot exists in the scene.
        DelayedScreenshot d = FindObjectOfType<DelayedScreenshot>();
        if (d != null)
        {
            d.TakeScreenshot(_ScreenshotComplete);
        }
    }

    /// <summary>
    /// Receives the saved file's path, stores it, shows the saved-image popup and logs analytics
    /// when they are enabled.
    /// </summary>
    private void _ScreenshotComplete(String file)
    {
        GameUI.Instance.ScreenshotComplete();
        _screenshotPath = file;
        UI.Instance.ImageSavedPopup.StartPopup(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.ImageSaved));

        if (RSPCore.useAnalytics)
        {
            SpidersMetrics.LogEvent("ScreenshotTaken-HABITAT", false);
        }
    }
    #endregion
}
