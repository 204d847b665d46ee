// The "next window" has to wait until gui is down to take a screenshot.

using System.IO;
using UnityEngine;
using EvneDor.Utility;
using System;

/// <summary>
/// Delays taking the screenshot for the SwiggleBook.
/// 
/// We do this because we need to wait a couple of frames to get the user photo as some UI elements need to be removed (TargetMarker)
/// and the camera needs to have moved.
/// </summary>
public class DelayedScreenshot : BaseObject
{
	private const float TIMEOUT = 1f;								/// How long to wait after checking for screenshot before performing a callback.
	private bool _needToTakeScreenshot = false;						/// Do we need to take a screenshot of the avatars
	private bool _lookingForScreenshot = false;						/// Has a screenshot been taken that we can spot.
	private string _screenshotPath;									/// Final path of the scereenshot
	private bool _aruiDisabled = false;
	private Action<string> _callback;
	private float _timeoutTimer;

	protected override void CustomStart()
	{
		base.CustomStart();

		// Fixed file name, so each screenshot replaces the previous one.
		ResetScreenshotPath();
		_needToTakeScreenshot = false;
		_lookingForScreenshot = false;
	}

	protected override void CustomUpdate()
	{
		base.CustomUpdate();

		// Polls until the file appears or one second passes. Then it restores the marker and
		// reports.
		if( _lookingForScreenshot == true )
		{
			Util.Log( "Looking for screenshot: " + ScreenshotManager.lastFilePath );
			_timeoutTimer -= Time.deltaTime;
			if( File.Exists( ScreenshotManager.lastFilePath ) || _timeoutTimer < 0f )
			{
				if( _aruiDisabled == true )
				{
					_aruiDisabled = false;
					TargetMarker tm = FindObjectOfType( typeof( TargetMarker ) ) as TargetMarker;
					if( tm != null )
					{
						tm.renderComponent.enabled = true;
					}
				}
				if(_callback != null)
				{
					// The callback receives an empty string on timeout and the file path
					// otherwise.
					_callback( _timeoutTimer < 0f ? string.Empty : ScreenshotManager.lastFilePath );
				}
				_lookingForScreenshot = false;
			}
		}
	}
	/// <summary>
	/// Resets the screenshot path.
	/// </summary>
	private void ResetScreenshotPath()
	{
		_screenshotPath = "RSPScreenshot.png";
	}
	/// <summary>
	/// Rendering event on the Main camera - used to trigger the screenshot render and callback events.
	/// </summary>
	private void OnPreRender()
	{
		// Unity calls OnPreRender only on scripts attached to a camera. The first call hides the
		// TargetMarker, and a later one starts the save, so the marker is already gone from that
		// frame.
		if( _needToTakeScreenshot == true )
		{
			Util.Log( "Handling PreRender as needToTakeScreenshot flagged." );

			if(_aruiDisabled == true)
			{
				Util.Log( "Final pre-render, triggering the screnshot." );

				if( File.Exists( _screenshotPath ) == true )
				{
					File.Delete( _screenshotPath );
				}
				StartCoroutine( ScreenshotManager.Save( _screenshotPath, "Real VelreLor", false) );
				_lookingForScreenshot = true;
				_needToTakeScreenshot = false;
				_timeoutTimer = TIMEOUT;
			}
			else
			{
				Util.Log( "First pre-render, hiding things" );
				_aruiDisabled = true;
				TargetMarker tm = FindObjectOfType(typeof( TargetMarker ) ) as TargetMarker;
				if( tm != null )
				{
					tm.renderComponent.enabled = false;
				}
			}
		}
	}
    /// <summary>
    /// Takes the screenshot.
    /// The screenshot is taken over the next rendered frames, and the callback receives its file path (empty if it timed out).
    /// </summary>
    /// <param name="callback">Callback.</param>
	public void TakeScreenshot(Action<string> callback)
	{
		ResetScreenshotPath();
		_callback = callback;
		_needToTakeScreenshot = true;
		// Cleared so that each request runs the hide step again.
		_aruiDisabled = false;
	}
}
