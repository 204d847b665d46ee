/*
 * Component whose Update method is empty, so it does nothing.
 */
using UnityEngine;

public class MusicTester : MonoBehaviour {

	void Update () 
	{
	
	}
}
