/*
 * Detects single-finger swipes. A touch start records its viewport position and time, and its end
 * is measured against them. A swipe that is fast and long enough sends OnSwipeRight, Left, Up or
 * Down with its length to this object, sets didJustSwipe for 0.25 s, and tells the touch and crate
 * controllers the input was consumed.
 */
using UnityEngine;
using System.Collections;

public class SwipeDetector : BaseObject {
    public bool didJustSwipe { get; private set; }

    public float minSwipe = 0.2f;
    public float maxSwipeTime = 0.8f;

    bool _isSwiping;
    float _startTime;
    Vector3 _swipeStartPos;
    Vector3 _swipeEndPos;

    #region Custom class methods

    protected override void CustomUpdate() {
        base.CustomUpdate();

        if (_isSwiping) {
            // Only a lone touch ends the swipe; if another finger is down when it lifts, the swipe
            // stays open.
            if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Ended) {
                _isSwiping = false;

                _swipeEndPos = Util.ScreenToViewport(Input.touches[0].position);

                _EndSwipe();
            }


        }
        else {
            if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began) {
                _isSwiping = true;
                _swipeStartPos = Util.ScreenToViewport(Input.touches[0].position);
                _startTime = Time.time;
            }
        }



    }

    void _EndSwipe() {
        // Example with the defaults: (0.2,0.5) to (0.6,0.55) in 0.3 s has a length of about 0.40,
        // over 0.2, and x 0.4 beats y 0.05, so it is a right swipe.
        if ((Time.time - _startTime) <= maxSwipeTime) {
            Vector3 diff = _swipeEndPos - _swipeStartPos;

            if (diff.magnitude > minSwipe) {
                didJustSwipe = true;
                StartCoroutine(_PostSwipeDelay(0.25f));


                // Equal x and y go to the vertical branch.
                if (Mathf.Abs(diff.x) > Mathf.Abs(diff.y)) {
                    if (diff.x > 0) {
                        SendMessage("OnSwipeRight", diff.magnitude, SendMessageOptions.DontRequireReceiver);
                    } else if (diff.x < 0 ) {
                        SendMessage("OnSwipeLeft", diff.magnitude, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else {
                    if (diff.y > 0) {
                        SendMessage("OnSwipeUp", diff.magnitude, SendMessageOptions.DontRequireReceiver);
                    } else if (diff.y < 0) {
                        SendMessage("OnSwipeDown", diff.magnitude, SendMessageOptions.DontRequireReceiver);
                    }
                }
            

                if (TouchableObjectController.instance != null) {
                    TouchableObjectController.instance.ScaleformConsumedInput();
                }

                if (CrateDeliveryController.instance != null) {
                    CrateDeliveryController.instance.ScaleformConsumedInput();
                }
            }
        }
    }

    IEnumerator _PostSwipeDelay(float seconds) {
        yield return new WaitForSeconds(seconds);
        didJustSwipe = false;
    }

    #endregion
}
