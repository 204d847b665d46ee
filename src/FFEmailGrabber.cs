/*
 * Static calls for email access: requesting has no effect, and lookup always returns an empty
 * string.
 */
using UnityEngine;
using FFUnity;

public class FFEmailGrabber
{
    public static void RequestAccess()
    {
    }

    public static string GetUserEmail() 
    {
        return string.Empty;
    }
}
