// Stand-in for the MoonBug debugging library: MoonBug (Log, State, eBehaviors). Each note is printed through
// Debug.Log; State keeps the behaviour asked for (Off: no on-screen notes, which the stand-in never draws anyway).
using UnityEngine;

public class MoonBug
{
    public enum eBehaviors
    {
        Off
    }

    private static eBehaviors s_Behavior;

    public static void State(eBehaviors behavior)
    {
        s_Behavior = behavior;
        Debug.Log("MoonBug: state " + behavior);
    }

    public static void Log(string message)
    {
        Log(message, true);
    }

    public static void Log(string message, bool notify)
    {
        Debug.Log("MoonBug: " + message);
    }
}
