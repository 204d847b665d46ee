// Stand-in for the DetectIfAnotherAppIsInstalled plug-in: no other app is installed on this device.
using UnityEngine;

public class DetectIfAnotherAppIsInstalled
{
    public static bool CheckIfAppInstalled(string urlScheme)
    {
        Debug.Log("DetectIfAnotherAppIsInstalled: " + urlScheme + " is not installed");
        return false;
    }
}
