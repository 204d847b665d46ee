using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Object = UnityEngine.Object;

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

        /// <summary>The Scaleform scenes Application.LoadLevel names (RSPCore.TriggerSceneTransition and the others).</summary>
        private static readonly string[] FlashScenes = { "mainMenu", "SpiderUnlock", "ARScene", "ARTutorial", "TRUScan" };

        public static void Register()
        {
            Engine.RegisterScene(First, BuildMain);
            foreach (string scene in FlashScenes) Engine.RegisterScene(scene, BuildFlashScene);
            Engine.RegisterScene("ARScene", BuildARScene);
            Engine.RegisterScene("TRUScan", BuildTRUScan);
        }

        /// <summary>
        /// The toy-box scan: the scanner's screen, and the image target of the box's back (a target of the app's own
        /// database) with the highlight shown over it and the box the player pokes to unlock the toy spider.
        /// </summary>
        private static void BuildTRUScan()
        {
            BuildFlashScene();
            Add(new GameObject("TRUScannerUI"), "TRUScannerUI");
            GameObject target = ImageTarget("TRUBoxTarget", "TRUBox");
            TRUScanTarget scan = (TRUScanTarget)Add(target, "TRUScanTarget");
            GameObject box = Child(target, "ScanBox");
            box.AddComponent<BoxCollider>();
            ((TRUScanBox)Add(box, "TRUScanBox")).uiPlane = scan.uiPlane;
        }

        /// <summary>
        /// The toy spider's fly-catching game, on the image target of its box: the game's controller, the spider with
        /// its web (the tip it pulls a fly in by, at the far end of the full-length strand), the box it comes out of,
        /// and the floor a finger turns the spider on.
        /// </summary>
        private static void TRUGame(GameObject parent)
        {
            GameObject target = ImageTarget("TRUBoxTarget", "TRUBox");
            target.transform.parent = parent.transform;
            Add(target, "TRUImageTarget");
            Add(Child(target, "TRUController"), "TRUController");
            GameObject spider = Child(target, "TRUSpider");
            spider.AddComponent<BoxCollider>();
            GameObject web = Child(spider, "WebLine");
            web.AddComponent<Animation>();
            web.AddComponent<SkinnedMeshRenderer>();
            WebLine line = (WebLine)Add(web, "WebLine");
            line.tipTransform.localPosition = new Vector3(0f, 0f, -line.reach);
            ((TRUSpider)Add(spider, "TRUSpider")).webLine = line;
            GameObject box = Child(target, "TRUBox");
            box.AddComponent<BoxCollider>();
            box.AddComponent<Animation>();
            Add(box, "TRUBox");
            Child(target, "Floor").AddComponent<BoxCollider>().gameObject.tag = "Floor";
        }

        /// <summary>
        /// An image target of the app's own target database, by the name the database gives it, where the camera sees
        /// it: in front of it, below its line of sight.
        /// </summary>
        private static GameObject ImageTarget(string objectName, string targetName)
        {
            GameObject go = new GameObject(objectName);
            go.transform.position = new Vector3(0f, -2f, 10f);
            Component target = Add(go, "Vuforia.ImageTargetBehaviour");
            typeof(Vuforia.TrackableBehaviour).GetField("mTrackableName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, targetName);
            return go;
        }

        /// <summary>
        /// The Flash AR scene: what the ARScenePrefab holds (the AR camera, the target builder, the controller and the
        /// target template), the photo taken as the camera renders and its preview, the toy spider's game, and what the
        /// AR controller's code reaches: the user store, player data, text, audio, spider data, the game controller
        /// (the AR spider's bundle), the screens it shows its popups and goals on, and the "MainGame" object its
        /// targets go under.
        /// </summary>
        private static void BuildARScene()
        {
            BuildFlashScene();
            Add(GameObject.Find("Main Camera"), "DelayedScreenshot");
            // Each one once: the Flash scenes may already hold some of them.
            foreach (string shared in new[] { "User", "PlayerDataController", "LocalisationManager", "FFAudioPoolManager", "SpiderDataController", "GameController" })
                if (Object.FindObjectOfType(Program.GameType(shared)) == null) Add(new GameObject(shared), shared);
            GameObject screens = new GameObject("UI Root");
            Add(screens, "UIRoot");
            foreach (string screen in new[] { "UI", "ARUI" })
                if (Object.FindObjectOfType(Program.GameType(screen)) == null) Add(Child(screens, screen), screen);
            SceneSettings(screens);
            GameObject mainGame = new GameObject("MainGame");
            mainGame.tag = "MainGame";
            Prefabs.ARScene(Child(mainGame, "ARScene"));
            Add(new GameObject("PhotoPreview"), "PhotoPreview");
            TRUGame(mainGame);
        }

        /// <summary>
        /// A Scaleform scene: the camera whose ScaleformCam creates the Flash movie, RSPCore (the scene's GameCore),
        /// which both stay across scene loads (the copies a later scene brings destroy themselves), and the managers
        /// the movie's callbacks reach through their static instances.
        /// </summary>
        private static void BuildFlashScene()
        {
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            Add(camera, "ScaleformCam");
            Add(new GameObject("FacebookController"), "RSPCore");
            foreach (string manager in new[] { "GoalSystem", "PopupManager", "TutorialSystem", "Tapsad", "VideoRecording", "FFAdverts" })
                Add(new GameObject(manager), manager);
            // The replay recorder keeps the thumbnails Everyplay takes beside it.
            Add(GameObject.Find("VideoRecording"), "EveryplayThumbnailPool");
            // The goal pool the scene's goal system was given (GameLoader hands the same one over in the NGUI game).
            GoalSystem goals = Object.FindObjectOfType<GoalSystem>();
            goals.goalPoolXml = Resources.Load<TextAsset>("Goals/GoalPoolData");
        }

        private static void BuildMain()
        {
            // The game camera sits in a rig: the habitat camera sways the rig and shakes the camera's parent.
            GameObject camera = Child(Child(new GameObject("CameraRig"), "CameraShake"), "Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<Animation>();
            Add(camera, "DelayedScreenshot"); // the photos are taken as the game camera renders

            GameObject mainGame = new GameObject("MainGame");
            mainGame.tag = "MainGame";
            new GameObject("GoalsController");
            new GameObject("FacebookController");

            // The user store wakes first: the rest read it in their Awake and Start. RSPCore is the scene's
            // GameCore, which ApplicationInfo finds for the app version.
            Add(new GameObject("User"), "User");
            Add(new GameObject("RSPCore"), "RSPCore");
            GameObject uiRoot = new GameObject("UI Root");
            Add(uiRoot, "UIRoot");
            foreach (string ui in new[] { "UI", "MenuUI", "GameUI", "ARUI", "TutorialUI", "CloudSynchronisingScreen" })
                Add(Child(uiRoot, ui), ui);
            foreach (string manager in new[] { "GameController", "ChangeScene", "PlayerDataController", "SpiderDataController",
                "SpiderResources", "FoodData", "DirtyGlass", "GenericDataController", "SalesController", "FFAchievementManager",
                "LocalisationManager", "SpidersStoreManager", "BrivaRo.Store.SpidersIAPManager", "SpidersMetrics", "FFAdverts",
                "TextAssetManager", "FFAudioPoolManager", "GameLoader" })
                Add(new GameObject(manager.Substring(manager.LastIndexOf('.') + 1)), manager);
            SceneSettings(uiRoot);
        }

        /// <summary>
        /// What the scene's inspector holds beside references: the tween-finished links (each panel's tween calls
        /// back the script that plays it, through NGUI's onFinished list, as the scripts' FadeComplete and
        /// OnTweenComplete handlers expect), the roster grid's row length, the HUD (menu bar, currency, store
        /// and quest buttons), which the scene shows from the start and the screens hide and show again, and the
        /// parts of a popup that show whenever it does (the goal card in the goal popup).
        /// </summary>
        private static void SceneSettings(GameObject root)
        {
            foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                switch (script.GetType().Name)
                {
                    case "FadePanel":
                        Link(Field<UITweener>(script, "m_AlphaTween"), script, "FadeComplete");
                        break;
                    case "MenuBar":
                    case "SpiderSwapBar":
                    case "AttributeGridBar":
                        Transform bar = Field<Transform>(script, "m_BarTransform");
                        if (bar != null) Link(bar.GetComponent<TweenPosition>(), script, "OnTweenComplete");
                        break;
                    case "LoadingScreen":
                        Link(Field<UITweener>(script, "m_LeftPanel"), script, "FadeComplete");
                        GameObject icon = Field<GameObject>(script, "m_LoadImage");
                        if (icon != null) Link(icon.GetComponentInChildren<TweenPosition>(true), script, "TweenLoadComplete");
                        break;
                    case "UI":
                        foreach (string hud in new[] { "m_MenuBar", "m_CurrencyButton", "m_StoreButton", "m_QuestButton" })
                        {
                            Component part = Field<Component>(script, hud);
                            if (part != null) part.gameObject.SetActive(true);
                        }
                        break;
                    case "GoalCompletePopup":
                        Component goal = Field<Component>(script, "m_GoalComplete");
                        if (goal != null) goal.gameObject.SetActive(true);
                        break;
                    case "GoalComplete":
                        // The sparkle over each reward plays the atlas's burst frames (burst_0 to burst_11).
                        foreach (string sparkle in new[] { "m_StarSparkle", "m_GoldSparkle", "m_GemSparkle" })
                        {
                            GameObject burst = Field<GameObject>(script, sparkle);
                            if (burst == null) continue;
                            UISpriteAnimation frames = burst.GetComponent<UISpriteAnimation>() ?? burst.AddComponent<UISpriteAnimation>();
                            frames.namePrefix = "burst_";
                            frames.frameCount = 12;
                        }
                        // Each reward's icon sits in its own group, which the card shows and hides.
                        foreach (string reward in new[] { "m_StarIcon", "m_GoldIcon", "m_GemIcon" })
                        {
                            Component part = Field<Component>(script, reward);
                            if (part != null) part.transform.parent = Child(script.gameObject, part.name + "Group").transform;
                        }
                        break;
                    case "ARUI":
                        // The AR and camera buttons bounce when clicked; the end of the bounce takes the action.
                        foreach (string button in new[] { "m_ARButton", "m_CamButton" })
                        {
                            GameObject part = Field<GameObject>(script, button);
                            if (part != null) part.GetComponent<UIButton>().onClick.Add(new EventDelegate(part.GetComponent<TweenScale>(), "PlayForward"));
                        }
                        // The camera button is the screenshot screen's own.
                        GameObject cam = Field<GameObject>(script, "m_CamButton"), shot = Field<GameObject>(script, "m_ScreenshotScene");
                        if (cam != null && shot != null) cam.transform.parent = shot.transform;
                        break;
                    case "Roster":
                        UIGrid grid = Field<UIGrid>(script, "m_Grid");
                        if (grid != null) grid.maxPerLine = 3;
                        break;
                }
            }
        }

        private static T Field<T>(object owner, string name) where T : class
        {
            FieldInfo field = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return field == null ? null : field.GetValue(owner) as T;
        }

        private static void Link(UITweener tween, MonoBehaviour target, string method)
        {
            if (tween != null) tween.onFinished.Add(new EventDelegate(target, method));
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
