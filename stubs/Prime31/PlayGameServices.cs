// Stand-in for Prime31's Play Game Services plugin (PlayGameServices): sign-in signs in one local player (fixed id and
// name); achievements the game unlocks or increments are kept for the run; cloud (app state) data saved with
// setStateData is the signed-in player's, kept in the data folder (the device's Google account, which the Google Play
// Games plugin signs in too) and given back by stateDataForKey/loadCloudDataForKey. Prints each call.
// Results are announced through GPGManager's events, at once.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class PlayGameServices
{
    private const string LocalPlayerId = "local-player";
    private const string LocalPlayerName = "Local Player";

    private static bool s_SignedIn;
    private static readonly Dictionary<string, GPGAchievementMetadata> s_Achievements = new Dictionary<string, GPGAchievementMetadata>();

    public static bool isSignedIn()
    {
        return s_SignedIn;
    }

    public static GPGPlayerInfo getLocalPlayerInfo()
    {
        if (!s_SignedIn)
        {
            return null;
        }
        return new GPGPlayerInfo(LocalPlayerName);
    }

    public static void attemptSilentAuthentication()
    {
        Debug.Log("[PlayGameServices] attemptSilentAuthentication");
        SignInLocalPlayer();
    }

    public static void authenticate()
    {
        Debug.Log("[PlayGameServices] authenticate");
        SignInLocalPlayer();
    }

    public static void signOut()
    {
        Debug.Log("[PlayGameServices] signOut");
        s_SignedIn = false;
    }

    public static void showAchievements()
    {
        List<string> parts = s_Achievements.Values.Select(a => a.achievementId + (a.IsComplete() ? " unlocked" : " " + a.completedSteps + " steps")).ToList();
        Debug.Log("[PlayGameServices] showAchievements: " + (parts.Count == 0 ? "no achievements recorded" : string.Join(", ", parts)));
    }

    /// <summary>
    /// The metadata of the achievements this run has unlocked or incremented (the stand-in holds no definitions from a
    /// developer console), as new objects so that changes by the caller stay with the caller.
    /// </summary>
    public static List<GPGAchievementMetadata> getAllAchievementMetadata()
    {
        List<GPGAchievementMetadata> list = s_Achievements.Values.Select(a => a.Copy()).ToList();
        Debug.Log("[PlayGameServices] getAllAchievementMetadata: " + list.Count + " achievement(s)");
        return list;
    }

    public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
    {
        if (!s_SignedIn)
        {
            Debug.Log("[PlayGameServices] unlockAchievement(" + achievementId + "): not signed in, ignored");
            return;
        }
        GPGAchievementMetadata achievement = Achievement(achievementId);
        achievement.state = GPGAchievementMetadata.StateUnlocked;
        achievement.progress = 1;
        Debug.Log("[PlayGameServices] unlockAchievement(" + achievementId + ", notification " + showsCompletionNotification + ")");
    }

    public static void incrementAchievement(string achievementId, int numSteps)
    {
        if (!s_SignedIn)
        {
            Debug.Log("[PlayGameServices] incrementAchievement(" + achievementId + ", " + numSteps + "): not signed in, ignored");
            return;
        }
        GPGAchievementMetadata achievement = Achievement(achievementId);
        achievement.completedSteps += numSteps;
        if (achievement.numberOfSteps > 0)
        {
            achievement.progress = Mathf.Min(1f, (float)achievement.completedSteps / achievement.numberOfSteps);
            if (achievement.completedSteps >= achievement.numberOfSteps)
            {
                achievement.state = GPGAchievementMetadata.StateUnlocked;
            }
        }
        Debug.Log("[PlayGameServices] incrementAchievement(" + achievementId + ", " + numSteps + "): " + achievement.completedSteps + " steps");
    }

    public static void setStateData(string data, int key)
    {
        Debug.Log("[PlayGameServices] setStateData(key " + key + ", " + (data == null ? 0 : data.Length) + " chars)");
        if (!AccountSignedIn)
        {
            return;
        }
        Directory.CreateDirectory(Path.GetDirectoryName(SlotFile(key)));
        File.WriteAllText(SlotFile(key), data ?? "");
    }

    public static string stateDataForKey(int key)
    {
        string data = AccountSignedIn && File.Exists(SlotFile(key)) ? File.ReadAllText(SlotFile(key)) : null;
        Debug.Log("[PlayGameServices] stateDataForKey(" + key + "): " + (data == null ? "none" : data.Length + " chars"));
        return data;
    }

    public static void loadCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
    {
        Debug.Log("[PlayGameServices] loadCloudDataForKey(" + key + ", " + useRemoteDataForConflictResolution + ")");
        if (!AccountSignedIn)
        {
            GPGManager.OnLoadCloudDataForKeyFailed("not signed in");
        }
        else if (File.Exists(SlotFile(key)))
        {
            GPGManager.OnLoadCloudDataForKeySucceeded(key, File.ReadAllText(SlotFile(key)));
        }
        else
        {
            GPGManager.OnLoadCloudDataForKeyFailed("no data saved for key " + key);
        }
    }

    public static void deleteCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
    {
        Debug.Log("[PlayGameServices] deleteCloudDataForKey(" + key + ", " + useRemoteDataForConflictResolution + ")");
        if (AccountSignedIn) File.Delete(SlotFile(key));
    }

    public static void clearCloudDataForKey(int key, bool useRemoteDataForConflictResolution)
    {
        Debug.Log("[PlayGameServices] clearCloudDataForKey(" + key + ", " + useRemoteDataForConflictResolution + ")");
        if (AccountSignedIn) File.Delete(SlotFile(key));
    }

    /// <summary>The device's Google account is signed in, through this plugin or through the Google Play Games plugin.</summary>
    private static bool AccountSignedIn
    {
        get { return s_SignedIn || (Social.Active is GooglePlayGames.PlayGamesPlatform && Social.localUser.authenticated); }
    }

    /// <summary>The file in the data folder that holds the local player's saved data of that slot.</summary>
    private static string SlotFile(int key)
    {
        return Path.Combine(Application.persistentDataPath, "PlayGameServices", LocalPlayerId, "slot" + key + ".txt");
    }

    private static void SignInLocalPlayer()
    {
        s_SignedIn = true;
        Debug.Log("[PlayGameServices] signed in local player '" + LocalPlayerName + "' (id " + LocalPlayerId + ")");
        GPGManager.OnAuthenticationSucceeded(LocalPlayerId);
    }

    private static GPGAchievementMetadata Achievement(string achievementId)
    {
        GPGAchievementMetadata achievement;
        if (!s_Achievements.TryGetValue(achievementId, out achievement))
        {
            achievement = new GPGAchievementMetadata(achievementId);
            s_Achievements[achievementId] = achievement;
        }
        return achievement;
    }
}
