/*
 * Runs a given callback at the end of the current frame through a coroutine. The most recent Awake
 * sets the shared Instance.
 */
using UnityEngine;
using System;
using System.Collections;

public class PopupTester : MonoBehaviour
{
	//SINGLETON
	public static PopupTester Instance { get; private set; }
	void Awake()
	{
		Instance = this;
	}
	
	public void PopupTest(System.Action lCallback)
	{
		StartCoroutine(ShowTestHold(lCallback));
	}
	
	IEnumerator ShowTestHold(System.Action lCallback)
	{
		yield return new WaitForEndOfFrame();
		lCallback();
	}
}
