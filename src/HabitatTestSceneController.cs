/*
 * At start, each object tagged AspectShiftable has its horizontal distance from this object scaled
 * by the camera's aspect ratio.
 */
using UnityEngine;

public class HabitatTestSceneController : MonoBehaviour
{
    void Start()
    {
        var cam = GetComponent<Camera>();
        GameObject[] shiftables = GameObject.FindGameObjectsWithTag("AspectShiftable");
        for (int i=0; i<shiftables.Length; i++)
        {
            float xDist = shiftables[i].transform.position.x - transform.position.x;
            var newPos = shiftables[i].transform.position;
            // Example: an object 2 units to the right under a 16:9 camera (aspect about 1.78)
            // moves to about 3.56 units right; y and z are unchanged.
            newPos.x = transform.position.x + xDist * cam.aspect;
            shiftables[i].transform.position = newPos;
        }

    }

    void UpdateBackground()
    {
    }
}
