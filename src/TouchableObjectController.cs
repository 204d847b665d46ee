/*
 * Turns touches that end with little movement into taps. CustomUpdate records such a touch, marks
 * it a double tap if it comes within a one-second window of the last tap, and acts on it at the
 * start of the next frame. Acting means converting pixels to viewport coordinates and passing them
 * to the virtual _ActOnTap. Subclasses can call _ProjectTapIntoScene, which raycasts from the main
 * camera and calls ReactToTouch on touched objects nearest first, stopping when one calls
 * ConsumeTapEvent. ScaleformConsumedInput cancels a pending tap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TouchableObjectController : BaseObject 
{
    public static TouchableObjectController instance { get; private set; }

    public bool isDoubleTap { get; private set; }

	protected const float RAYCAST_DISTANCE = 1000f;
	protected const float MAX_MOUSE_TIME = 0.5f;

	protected bool _consumeTap;

	protected Ray _lastRay;
	
	protected float _mouseTime;
	protected int _mouseButton;

	private bool _needToActOnTap;

	private Vector3 _inputPos;

    private float _doubleTapTimer;

    private float _doubleTapWindow = 1f;

    protected override void CustomAwake()
    {
        base.CustomAwake();

        // Whichever controller wakes last becomes the instance.
        instance = this;

        if ( PanAndPinch.instance != null )
            PanAndPinch.instance.minPanThreshold = 0.005f;
    }
	
	protected override void CustomUpdate()
	{
		base.CustomUpdate();

		// The previous frame's tap is handled before new input is read, which leaves a frame for
		// ScaleformConsumedInput to cancel it.
		if ( _needToActOnTap )
		{
			_needToActOnTap = false;
			
			_Tap(_inputPos);
		}

        if ( _doubleTapTimer > 0f )
        {
            _doubleTapTimer -= Time.deltaTime;
        }

		if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended)
		{
			// A touch that moved less than 20 pixels in its last frame counts as a tap.
			if (Input.touches[0].deltaPosition.magnitude < 20.0f )
			{
				//We should have a tap or double tap...
				_needToActOnTap = true;

                // Every tap restarts the window, so three quick taps give two double taps.
                isDoubleTap = _doubleTapTimer > 0f;
                _doubleTapTimer = _doubleTapWindow;

                _inputPos = (Vector3)Input.touches[0].position;
			}
		}
	}

    void OnDestroy()
    {
        if ( instance == this )
            instance = null;
    }

	private void _Tap(Vector3 inputPos)
	{
		_consumeTap = false;

		Vector3 viewportCoords = Vector3.zero;
		// Example: (540, 960) on a 1080×1920 screen becomes (0.5, 0.5).
		viewportCoords.x = inputPos.x / Screen.width;
		viewportCoords.y = inputPos.y / Screen.height;
		
		_ActOnTap(viewportCoords);
	}
	
	protected virtual void _ActOnTap(Vector3 viewportCoords)
	{
	}
	
	protected void _ProjectTapIntoScene(Vector3 viewportCoords)
	{
		List<RaycastHit> hitList = _GetHitResults(viewportCoords, true);
		
		for(int i = 0; i < hitList.Count; i++)
		{
			//check to see if it has an associated touchable object
			TouchableObject touched = hitList[i].transform.GetComponentInChildren<TouchableObject>();
			
			if(touched != null)
			{
				touched.ReactToTouch(hitList[i], _lastRay);
				
				// _Tap clears this flag, so consumption lasts only for the current tap.
				if (_consumeTap == true)
					break;
			}
		}
	}
	
	protected List<RaycastHit> _GetHitResults(Vector3 viewportCoords, bool distanceSort)
	{

		_lastRay = Camera.main.ViewportPointToRay(viewportCoords);

		// Mask -5 sets every layer bit except bit 2, so only that layer is skipped.
		List<RaycastHit> outsideRes = new List<RaycastHit>(Physics.RaycastAll(_lastRay, RAYCAST_DISTANCE, -5));

		if (distanceSort)	
		{
			// Sorted nearest first, because RaycastAll returns hits in no guaranteed order.
			outsideRes.Sort(delegate(RaycastHit a, RaycastHit b) { return a.distance.CompareTo(b.distance); });
		}

		return outsideRes;
	}

	public void ConsumeTapEvent()
	{
		_consumeTap = true;
	}
	
	public void ScaleformConsumedInput()
	{
		_needToActOnTap = false;
	}
}
