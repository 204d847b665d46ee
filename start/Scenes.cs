using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace Start
{
    /// <summary>
    /// The scene table: scene name -> the root objects the scene holds. Scene files are not part of the source, so
    /// each scene is built from the objects its code finds. A component goes in as soon as its class builds.
    /// </summary>
    internal static class Scenes
    {
        /// <summary>The NGUI game: one scene holding GameLoader, the singletons and the named objects it finds.</summary>
        public const string First = "Main";

        public static void Register()
        {
            Engine.RegisterScene(First, BuildMain);
        }

        private static void BuildMain()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();

            GameObject mainGame = new GameObject("MainGame");
            mainGame.tag = "MainGame";
            new GameObject("GoalsController");
            new GameObject("FacebookController");

            // The user store wakes first: the rest read it in their Awake and Start.
            Add(new GameObject("User"), "User");
            GameObject uiRoot = new GameObject("UI Root");
            Add(uiRoot, "UIRoot");
            foreach (string ui in new[] { "UI", "MenuUI", "GameUI", "ARUI", "TutorialUI", "CloudSynchronisingScreen" })
                Add(Child(uiRoot, ui), ui);
            foreach (string manager in new[] { "GameController", "ChangeScene", "PlayerDataController", "SpiderDataController",
                "FFAchievementManager", "LocalisationManager", "SpidersStoreManager", "FFAudioPoolManager", "GameLoader" })
                Add(new GameObject(manager), manager);
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        /// <summary>Adds the game's component of that name, if its class is built.</summary>
        private static Component Add(GameObject go, string typeName)
        {
            Type type = Program.GameType(typeName);
            return type == null ? null : go.AddComponent(type);
        }
    }
}
