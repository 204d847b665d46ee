/*
 * Forwards PirateSwordEvent calls to the DeliverySpider instance when one exists.
 */
using UnityEngine;

public class SpiderMecanimEventDetect : MonoBehaviour {

	void PirateSwordEvent () {
        if (DeliverySpider.instance != null) {
            DeliverySpider.instance.PirateSwordEvent();
        }
	}

}
