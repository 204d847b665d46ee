/*
 * Links Vuforia tracking of this image target to the AR scene. Start registers this handler with
 * the TrackableBehaviour on the same object and runs the lost path, so the scene starts in the
 * lost state. DETECTED or TRACKED statuses run the found path, and any other status runs the lost
 * path. Losing the target hides the shadow and pickups, pauses and stops the spider, points the
 * indicator at it and stops the delivery target. Finding it reverses these steps and registers the
 * target with the controller the first time. KickStart runs lost and then found to force a full
 * refresh.
 */
using UnityEngine;

public class ARTargetLostAndFound : MonoBehaviour, Vuforia.ITrackableEventHandler
{
    private Vuforia.TrackableBehaviour mTrackableBehaviour;

    /// <summary>
    /// Makes NewTargetFound run only on the first detection of this instance.
    /// </summary>
    private bool _firstCreation = true;

    private void Start()
    {
        Debug.Log("ARTargetLostAndFound.OnDisable() called");

        mTrackableBehaviour = GetComponent<Vuforia.TrackableBehaviour>();

        if (mTrackableBehaviour)
        {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }

        // Runs before any tracking event, so the spider, pickups and delivery target start hidden
        // or paused.
        OnTargetLost();

        Debug.Log("ARTargetLostAndFound.OnDisable() complete");
    }

    public void OnTrackableStateChanged(
                                    Vuforia.TrackableBehaviour.Status previousStatus,
                                    Vuforia.TrackableBehaviour.Status newStatus)
    {
        if (newStatus == Vuforia.TrackableBehaviour.Status.DETECTED ||
            newStatus == Vuforia.TrackableBehaviour.Status.TRACKED)
        {
            OnTargetFound();
        }
        else
        {
            OnTargetLost();
        }
    }

    public void KickStart()
    {
        OnTargetLost();
        OnTargetFound();
    }

    void OnTargetLost()
    {
        Debug.Log("Target Lost called, triggering all the lost stuffs");
        if (ARTestController.instance != null)
        {
            ARTestController.instance.DisableShadow();
            if (ARTestController.instance.activeSpider != null)
            {
                ARTestController.instance.activeSpider.paused = true;
            }
        }

        PointToSpider pts = FindObjectOfType(typeof(PointToSpider)) as PointToSpider;
        if (pts != null)
        {
            if (ARTestController.instance != null)
            {
                if (ARTestController.instance.activeSpider != null)
                {
                    pts.Activate(ARTestController.instance.activeSpider.transform);
                }
            }
        }

        // FindObjectOfType returns a single ARDeliveryTarget; the one Init keeps running is the
        // one expected to remain.
        ARDeliveryTarget adt = FindObjectOfType(typeof(ARDeliveryTarget)) as ARDeliveryTarget;
        if (adt != null)
        {
            adt.TargetLost();
        }

        // Pickups are hidden while tracking is lost and shown again in OnTargetFound.
        Pickup[] pickups = FindObjectsOfType(typeof(Pickup)) as Pickup[];
        foreach (Pickup p in pickups)
        {
            p.Hide();
        }


        ARSpider tmpSpider = FindObjectOfType(typeof(ARSpider)) as ARSpider;
        if (tmpSpider != null)
        {
            tmpSpider.FullStop();
        }
    }

    void OnTargetFound()
    {
        if (_firstCreation)
        {
            _firstCreation = false;

            if (ARTestController.instance != null)
            {
                ARTestController.instance.NewTargetFound(gameObject);
            }
        }

        ARTestController.instance.EnableShadow();
        if (ARTestController.instance.activeSpider != null)
        {
            ARTestController.instance.activeSpider.paused = false;
        }

        // The indicator is turned off on detection; ARSpider's per-frame check then turns it back
        // on if the spider is off screen.
        PointToSpider pts = FindObjectOfType(typeof(PointToSpider)) as PointToSpider;
        pts.Deactivate();

        ARDeliveryTarget adt = FindObjectOfType(typeof(ARDeliveryTarget)) as ARDeliveryTarget;
        if (adt != null)
        {
            adt.TargetFound();
        }


        Pickup[] pickups = FindObjectsOfType(typeof(Pickup)) as Pickup[];
        foreach (Pickup p in pickups)
        {
            p.Show();
        }
    }
}
