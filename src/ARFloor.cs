/*
 * Floor that turns taps into spider actions. At start it gathers every TargetMarker and sets each
 * one's cycle to 1.8 seconds. When the active spider is shown and is idle or walking, a tap near
 * the spider makes it pounce at the aggro marker. A farther tap sends it walking to the point and
 * shows the markers there.
 */
using UnityEngine;

public class ARFloor : TouchableObject
{
    public TargetMarker[] targetMarkers;
    public Transform aggroMarker;

    protected override void CustomStart()
    {
        Debug.Log("ARFloor.Start() called");

        base.CustomStart();

        // Gathered once, so markers created after start are neither shown nor retimed.
        targetMarkers = FindObjectsOfType(typeof(TargetMarker)) as TargetMarker[];
        foreach (TargetMarker tm in targetMarkers)
        {
            tm.cycleDuration = 1.8f;
        }

        Debug.Log("ARFloor.Start() complete");
    }

    public override void ReactToTouch(RaycastHit touch, Ray sourceRay)
    {
        base.ReactToTouch(touch, sourceRay);

        ARSpider spider = ARTestController.instance.activeSpider;
        if (spider != null)
        {
            if(spider.gameObject.activeInHierarchy)
            {
                if(spider.currentState == BaseSpider.State.Idle || spider.currentState == BaseSpider.State.Walking)
                {
                    // A tap closer than aggressiveDistance counts as a provocation rather than a
                    // move order.
                    if(Vector3.Distance(touch.point, spider.transform.position) < spider.aggressiveDistance)
                    {
                        aggroMarker.position = touch.point;
                        spider.PounceNearby(aggroMarker);
                    }
                    else
                    {
                        spider.RespondToFloorTap(touch.point, ARTestController.instance.isDoubleTap);

                        foreach (TargetMarker tm in targetMarkers)
                        {
                            tm.Show(touch.point);
                        }
                    }
                }
            }

            // The tap is consumed whenever an active spider exists, even if its state made it
            // ignore the tap; with no active spider it is not consumed.
            ARTestController.instance.ConsumeTapEvent();
        }
    }

}
