// Stand-in for Prime31's Play Game Services GPGManager: the events that announce sign-in and cloud load results.
using System;

public static class GPGManager
{
    public static event Action<string> authenticationSucceededEvent;
    /// <summary>
    /// This event is never raised in this stub, so sign-in never fails here.
    /// </summary>
    public static event Action<string> authenticationFailedEvent;
    public static event Action<int, string> loadCloudDataForKeySucceededEvent;
    public static event Action<string> loadCloudDataForKeyFailedEvent;

    internal static void OnAuthenticationSucceeded(string playerId)
    {
        if (authenticationSucceededEvent != null)
        {
            authenticationSucceededEvent(playerId);
        }
    }

    internal static void OnLoadCloudDataForKeySucceeded(int key, string data)
    {
        if (loadCloudDataForKeySucceededEvent != null)
        {
            loadCloudDataForKeySucceededEvent(key, data);
        }
    }

    internal static void OnLoadCloudDataForKeyFailed(string reason)
    {
        if (loadCloudDataForKeyFailedEvent != null)
        {
            loadCloudDataForKeyFailedEvent(reason);
        }
    }
}
