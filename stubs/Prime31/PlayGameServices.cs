// Stand-in for Prime31's Play Game Services plugin (PlayGameServices): sign-in signs in one local player (fixed id and
// name); the achievements are those the game's Play Games console defines (below), and what the game unlocks or
// increments is kept for the signed-in player in PlayGameServices.json in the data folder, as the service keeps it for
// the account; cloud (app state) data saved with setStateData is the signed-in player's, kept in the data folder (the
// device's Google account, which the Google Play Games plugin signs in too) and given back by
// stateDataForKey/loadCloudDataForKey. Prints each call. Results are announced through GPGManager's events, at once.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public static class PlayGameServices
{
    private const string LocalPlayerId = "local-player";
    private const string LocalPlayerName = "Local Player";

    private const string ProgressFile = "PlayGameServices.json";

    /// <summary>
    /// The console's achievements: the ids the game reports under and the steps of each (0: unlocked at once).
    /// </summary>
    private static readonly Dictionary<string, int> s_Console = new Dictionary<string, int>
    {
        { "ACHIEVEMENT_ID_RAISE_SPIDER", 0 }, { "ACHIEVEMENT_ID_SPIDERS_5", 5 }, { "ACHIEVEMENT_ID_SPIDERS_10", 10 },
        { "ACHIEVEMENT_ID_SPIDERS_15", 15 }, { "ACHIEVEMENT_ID_INFO_10", 10 }, { "ACHIEVEMENT_ID_INFO_25", 25 },
        { "ACHIEVEMENT_ID_INFO_50", 50 }, { "ACHIEVEMENT_ID_BUY_PREMIUM", 0 }, { "ACHIEVEMENT_ID_BACKFLIP_100", 100 },
        { "ACHIEVEMENT_ID_FORWARDROLL_100", 100 }, { "ACHIEVEMENT_ID_LEVEL_5", 0 }, { "ACHIEVEMENT_ID_LEVEL_10", 0 },
        { "ACHIEVEMENT_ID_LEVEL_15", 0 }, { "ACHIEVEMENT_ID_LEVEL_20", 0 }, { "ACHIEVEMENT_ID_LEVEL_25", 0 },
        { "ACHIEVEMENT_ID_DAYS_7", 7 }, { "ACHIEVEMENT_ID_DAYS_14", 14 }, { "ACHIEVEMENT_ID_DAYS_30", 30 },
        { "ACHIEVEMENT_ID_STUN_FLYING", 0 }, { "ACHIEVEMENT_ID_HAND_FEED", 0 },
    };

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
        List<string> parts = s_Achievements.Values.Where(a => a.IsComplete() || a.completedSteps > 0)
            .Select(a => a.achievementId + (a.IsComplete() ? " unlocked" : " " + a.completedSteps + "/" + a.numberOfSteps + " steps")).ToList();
        Debug.Log("[PlayGameServices] showAchievements: " + (parts.Count == 0 ? "no achievements recorded" : string.Join(", ", parts)));
    }

    /// <summary>
    /// The metadata of the console's achievements with the player's progress, as new objects so that changes by the
    /// caller stay with the caller.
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
        SaveProgress();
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
        SaveProgress();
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
        s_Achievements.Clear();
        foreach (KeyValuePair<string, int> defined in s_Console)
        {
            Achievement(defined.Key).numberOfSteps = defined.Value;
        }
        Dictionary<string, int[]> saved;
        if (ReadProgress().TryGetValue(LocalPlayerId, out saved))
        {
            foreach (KeyValuePair<string, int[]> pair in saved)
            {
                GPGAchievementMetadata achievement = Achievement(pair.Key);
                achievement.state = pair.Value[0];
                achievement.completedSteps = pair.Value[1];
                achievement.progress = achievement.IsComplete() ? 1 : achievement.numberOfSteps > 0 ? Mathf.Min(1f, (float)achievement.completedSteps / achievement.numberOfSteps) : 0;
            }
        }
        Debug.Log("[PlayGameServices] signed in local player '" + LocalPlayerName + "' (id " + LocalPlayerId + ")");
        GPGManager.OnAuthenticationSucceeded(LocalPlayerId);
    }

    /// <summary>The players' progress kept in the data folder: {player id: {achievement id: [state, steps]}}.</summary>
    private static Dictionary<string, Dictionary<string, int[]>> ReadProgress()
    {
        string file = Path.Combine(Application.persistentDataPath, ProgressFile);
        return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, int[]>>>(File.ReadAllText(file))
            : new Dictionary<string, Dictionary<string, int[]>>();
    }

    private static void SaveProgress()
    {
        Dictionary<string, Dictionary<string, int[]>> players = ReadProgress();
        players[LocalPlayerId] = s_Achievements.Values.Where(a => a.IsComplete() || a.completedSteps > 0)
            .ToDictionary(a => a.achievementId, a => new[] { a.state, a.completedSteps });
        File.WriteAllText(Path.Combine(Application.persistentDataPath, ProgressFile), JsonSerializer.Serialize(players));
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
