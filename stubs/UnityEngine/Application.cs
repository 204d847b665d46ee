// Stand-in for the Unity engine (UnityEngine): Application. The data folder is the one the start was given; levels
// load through the start's scene table; an opened URL is printed; Quit ends the run.
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; }
        }

        public static string dataPath { get { return Engine.ResourcesPath; } }

        /// <summary>The game is the Android build (Google Play Games, Amazon and Google Play billing).</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static int targetFrameRate { get; set; }

        public static string loadedLevelName { get { return Engine.LoadedScene; } }
        public static int levelCount { get { return Engine.SceneCount; } }

        public static void LoadLevel(string name) { Engine.RequestScene(name); }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void Quit() { Engine.QuitRequested = true; }
    }
}
