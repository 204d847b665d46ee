using UnityEngine;
using Vuforia;

/// <summary>
/// Base for AR image targets: listens to the Vuforia trackable on the same object and turns its
/// status changes into TargetCreated (once, when the target is set up), TargetFound and TargetLost.
/// </summary>
public class FFARImageTarget : BaseObject, ITrackableEventHandler
{
	private TrackableBehaviour _trackableBehaviour;
	private bool _beingTracked;

	/// <summary>
	/// True while Vuforia detects or tracks the target.
	/// </summary>
	public bool beingTracked
	{
		get { return _beingTracked; }
	}

	protected override void CustomStart()
	{
		base.CustomStart();

		_trackableBehaviour = GetComponent<TrackableBehaviour>();
		if (_trackableBehaviour != null)
		{
			_trackableBehaviour.RegisterTrackableEventHandler(this);
		}
		else
		{
			Debug.LogWarning("FFARImageTarget: no TrackableBehaviour on " + name + ", the target will never be found.");
		}

		TargetCreated();
	}

	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
	{
		bool tracked = newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED;

		if (tracked && !_beingTracked)
		{
			_beingTracked = true;
			TargetFound();
		}
		else if (!tracked && _beingTracked)
		{
			_beingTracked = false;
			TargetLost();
		}
	}

	protected virtual void TargetCreated()
	{
	}

	protected virtual void TargetFound()
	{
	}

	protected virtual void TargetLost()
	{
	}
}
