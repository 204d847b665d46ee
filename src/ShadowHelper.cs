/*
 * Destroys every object in itemsToClear once delay seconds have passed after this component wakes,
 * using a coroutine started in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShadowHelper : MonoBehaviour {

    public GameObject[] itemsToClear;
    public float delay;
    
    void Awake()
    {
        StartCoroutine(_Clear());
    }

    private IEnumerator _Clear()
    {
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < itemsToClear.Length; i++)
        {
            Destroy(itemsToClear[i]);
        }
    }
}
