/*
 * While loaded is true, each frame requests loading the scene named TestTiltScene.
 */
using UnityEngine;

public class FirstSceneLoader : MonoBehaviour {

    private bool loaded = true;

	void Update () {
	    if(loaded)
		Application.LoadLevel("TestTiltScene");
	}
}
