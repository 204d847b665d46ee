// Stand-in for Google's Play OBB downloader plug-in: GooglePlayDownloader. The game runs as the Android build, its
// expansion folder is obb/ in the data folder and the main OBB is present there (the file is made when first asked
// for); there is no patch OBB, and fetching prints and downloads nothing.
using System.IO;
using UnityEngine;

public class GooglePlayDownloader
{
    private const string MainObbName = "main.obb";

    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static string GetExpansionFilePath()
    {
        string path = Path.Combine(Application.persistentDataPath, "obb");
        Directory.CreateDirectory(path);
        return path;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null)
        {
            return null;
        }
        string path = Path.Combine(expansionFilePath, MainObbName);
        if (!File.Exists(path))
        {
            Directory.CreateDirectory(expansionFilePath);
            File.WriteAllBytes(path, new byte[0]);
        }
        return path;
    }

    public static string GetPatchOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null)
        {
            return null;
        }
        string path = Path.Combine(expansionFilePath, "patch.obb");
        return File.Exists(path) ? path : null;
    }

    public static void FetchOBB()
    {
        Debug.Log("GooglePlayDownloader: FetchOBB (the main OBB is already present)");
    }
}
