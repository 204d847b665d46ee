using UnityEngine;

/// <summary>
/// Singleton GameObject that can display debug information on screen.
/// </summary>
public class DebugWatch : SingletonMonoBehaviour<DebugWatch>
{
    /// <summary>
    /// Add a watcher to the static DebugWatcher instance. Users can Trace a specific 
    /// watcher, which will persist the information on screen.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void AddWatch(string user, string message)
    {
    }

    /// <summary>
    /// Will make a watcher's message permient (until the application closes).
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public void Trace(string user, string message)
    {
    }

    /// <summary>
    /// Spawns an instance of this GameObject in the hierarchy.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    public static void SpawnInstance()
    {
    }
}
