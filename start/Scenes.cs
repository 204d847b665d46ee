using System;
using System.Collections;
using System.Linq;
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
            Engine.RegisterScene("CloudLoading", BuildCloudLoading);
            Engine.RegisterScene("FirstScene", BuildFlashScene);
            Engine.RegisterScene("SpiderUnlock", BuildSpiderUnlock);
        }

        /// <summary>
        /// The Scaleform game's launch (the scene DownloadObbExample loads after its check): the intro video, whose
        /// controller loads the Google or local save and then loads "FirstScene", where the Flash movie starts.
        /// </summary>
        private static void BuildCloudLoading()
        {
            Add(new GameObject("IntroVideoController"), "IntroVideoController");
        }

        /// <summary>
        /// The Flash habitat: what the habitat's scripts reach (the spider data and game controllers, the glass, audio,
        /// the achievements, the NGUI screens under a UI root) and, under the "MainGame" object, the common habitat
        /// parts and the habitat of the spider the movie chose (SetSpider), from the prefab table.
        /// </summary>
        private static void BuildSpiderUnlock()
        {
            BuildFlashScene();
            foreach (string shared in new[] { "GameController", "DirtyGlass", "FFAudioPoolManager", "FFAchievementManager" })
                Add(new GameObject(shared), shared);
            GameObject screens = new GameObject("UI Root");
            Add(screens, "UIRoot");
            foreach (string screen in new[] { "GameUI", "TutorialUI" }) Add(Child(screens, screen), screen);
            SceneSettings(screens);
            ServiceSettings();
            // The photos are taken as the game camera (the movie's, kept across loads) renders; it takes one.
            if (Object.FindObjectOfType<DelayedScreenshot>() == null) Add(GameObject.Find("Main Camera"), "DelayedScreenshot");
            GameObject mainGame = new GameObject("MainGame");
            mainGame.tag = "MainGame";
            // Loaded as the first scene, before the movie chose a spider, it holds no habitat.
            if (SpiderInfoDatabase.activeDataBundle == null) return;
            foreach (string prefab in new[] { "Spiders/SpiderUnlockCommon", "Habitats/" + SpiderInfoDatabase.activeDataBundle.m_NewHabitat })
                Object.Instantiate(Resources.Load<GameObject>(prefab)).transform.parent = mainGame.transform;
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
            // The game's parts sit on the target, as a scene's children do: built at its origin, then moved with it.
            Vector3 seen = target.transform.position;
            target.transform.position = Vector3.zero;
            Add(target, "TRUImageTarget");
            TRUController controller = (TRUController)Add(Child(target, "TRUController"), "TRUController");
            // The ring the flies circle (the scene's WanderingPath, found before TRUFlyer makes its fallback ring), hung
            // 2 above the controller with the fallback's wander speed, its outer swing at the range the spider shoots
            // within. The tuning the code leaves to the scene: a caught fly escapes beyond the ring's swing (radius + 2
            // swings), and each tap on the spider reels a tenth of the strand's reach in. A drag across the screen turns
            // the spider half round, a wave's flies come one a second, and each second left when a wave is cleared pays 10.
            GameObject ring = Child(controller.gameObject, "WanderingPath");
            ring.transform.localPosition = new Vector3(0f, 2f, 0f);
            WanderingPath path = (WanderingPath)Add(ring, "WanderingPath");
            path.wanderStrength = 1f;
            path.radius = controller.captureRange - path.wanderStrength;
            path.wanderSpeed = 0.25f;
            controller.flyerEscapeDistanceMod = 2f;
            controller.reelDuration = 0.5f;
            controller.reelStrength = 0.2f;
            controller.rotationSpeed = Mathf.PI;
            controller.delayBetweenSpawns = 1f;
            controller.bonusScorePerSecond = 10;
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
            target.transform.position = seen;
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
        /// target template), the photo taken as the camera renders, the toy spider's game (for the toy spider), and
        /// what the AR controller's code reaches: the user store, player data, text, audio, spider data, the game
        /// controller (the AR spider's bundle), the screens it shows its popups and goals on, and the "MainGame" object
        /// its targets go under.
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
            // The toy box's game only where the toy spider goes out (the player points the camera at its box).
            if ("ToySpider".Equals(SpiderInfoDatabase.activeSpiderSpecies, StringComparison.OrdinalIgnoreCase)) TRUGame(mainGame);
        }

        /// <summary>
        /// A Scaleform scene: the camera whose ScaleformCam creates the Flash movie, RSPCore (the scene's GameCore),
        /// which both stay across scene loads (the copies a later scene brings destroy themselves), and the managers
        /// the movie's callbacks reach through their static instances.
        /// </summary>
        private static void BuildFlashScene()
        {
            // In the habitat the movie's camera is the game camera, which sits in a rig as in the NGUI game.
            GameObject camera = Child(Child(new GameObject("CameraRig"), "CameraShake"), "Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<Animation>();
            Add(camera, "ScaleformCam");
            Add(new GameObject("FacebookController"), "RSPCore");
            // A manager that stays across loads (FFAdverts) is not brought again by a later scene.
            foreach (string manager in new[] { "GoalSystem", "PopupManager", "TutorialSystem", "Tapsad", "VideoRecording", "FFAdverts", "SalesController" })
                if (manager != "FFAdverts" || Object.FindObjectOfType<FFAdverts>() == null)
                {
                    Component added = Add(new GameObject(manager), manager);
                    // The tutorial's popup texts, one line per message, which it reads as it starts.
                    if (added is TutorialSystem) ((TutorialSystem)added).tutorialMessages = Resources.Load<TextAsset>("TutorialMessages");
                }
            // What the shared Facebook code (VelreLorFacebook) reaches: the user store, the player's currency, the popups
            // and their text; and what RSPCore's pause, resume and back-key code reaches: the spider data it saves and decays.
            foreach (string shared in new[] { "User", "PlayerDataController", "LocalisationManager", "SpiderDataController" })
                Add(new GameObject(shared), shared);
            GameObject ui = new GameObject("UI");
            Add(ui, "UI");
            SceneSettings(ui);
            // The replay recorder keeps the thumbnails Everyplay takes beside it.
            Add(GameObject.Find("VideoRecording"), "EveryplayThumbnailPool");
            // The goal pool the scene's goal system was given (GameLoader hands the same one over in the NGUI game).
            GoalSystem goals = Object.FindObjectOfType<GoalSystem>();
            goals.goalPoolXml = Resources.Load<TextAsset>("Goals/GoalPoolData");
            ServiceSettings();
            // The welcome messages the scene's text asset manager was given, which it loads as it wakes.
            GameObject texts = new GameObject("TextAssetManager");
            texts.SetActive(false);
            SetField(Add(texts, "TextAssetManager"), "welcomeSheet", Resources.Load<TextAsset>("WelcomeMessages"));
            texts.SetActive(true);
        }

        private static void BuildMain()
        {
            // The game camera sits in a rig: the habitat camera sways the rig and shakes the camera's parent.
            GameObject camera = Child(Child(new GameObject("CameraRig"), "CameraShake"), "Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<Animation>();
            // Where the habitat camera looks from: above and in front of the tank, at its centre.
            camera.transform.position = new Vector3(0f, 4.6f, -14.35f);
            camera.transform.rotation = Quaternion.LookRotation(-camera.transform.position);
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
            Add(new GameObject("PlatformSocialButton"), "PlatformSocialButton");
            SceneSettings(uiRoot);
            ServiceSettings();
        }

        /// <summary>
        /// What the scene's inspector holds beside references: the tween-finished links (each panel's tween calls
        /// back the script that plays it, through NGUI's onFinished list, as the scripts' FadeComplete and
        /// OnTweenComplete handlers expect), the roster grid's row length, the HUD (menu bar, currency, store
        /// and quest buttons), which the scene shows from the start and the screens hide and show again, and the
        /// parts of a popup that show whenever it does (the goal card in the goal popup, the settings and level-up
        /// pages), the daily popup's prize cards and streak discs, the buttons the tutorial's steps name (tagged TutButton),
        /// the thermostat's dial and the cleaning price's link to its bar.
        /// </summary>
        /// <summary>The popups whose content page (that field) shows whenever the popup does.</summary>
        private static readonly System.Collections.Generic.Dictionary<string, string> s_PopupPages = new System.Collections.Generic.Dictionary<string, string>
        {
            { "GoalCompletePopup", "m_GoalComplete" }, { "SettingsPopup", "m_Settings" }, { "LevelUpPopup", "m_LevelUp" },
            { "ConvertPopup", "m_ConvertGems" }, { "GrowthLevelPopup", "m_GrowthLevel" }, { "StatsOverview", "m_Stats" },
        };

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
                        // Each swap-bar tile (a copy of the template) runs its handler when clicked; a menu-bar button
                        // handles its press itself.
                        if (script is MenuBar) Template(script, "m_ButtonTemplate", typeof(MenuBarButton), null);
                        if (script is SpiderSwapBar) Template(script, "m_TileTemplate", typeof(SpiderSwapButton), "ButtonEvent_GoToSpider");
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
                        // The quest button is one the tutorial points at.
                        Component quests = Field<Component>(script, "m_QuestButton");
                        if (quests != null) quests.gameObject.tag = "TutButton";
                        // The coin rain sits in a holder that orders it in front of or behind the popup it rains on.
                        Component rain = Field<Component>(script, "m_CurrencyRain");
                        if (rain != null && rain.transform.parent.GetComponent<RenderQueueModifier>() == null)
                        {
                            GameObject holder = Child(script.gameObject, "CurrencyRainHolder");
                            holder.AddComponent<RenderQueueModifier>();
                            rain.transform.parent = holder.transform;
                        }
                        break;
                    case "GoalCompletePopup":
                    case "SettingsPopup":
                    case "LevelUpPopup":
                    case "ConvertPopup":
                    case "GrowthLevelPopup":
                    case "StatsOverview":
                        // The popup's content page shows with it.
                        Component page = Field<Component>(script, s_PopupPages[script.GetType().Name]);
                        if (page != null) page.gameObject.SetActive(true);
                        break;
                    case "GoalComplete":
                        // The sparkle over each reward plays the atlas's burst frames.
                        Bursts(script, "m_StarSparkle", "m_GoldSparkle", "m_GemSparkle");
                        // Each reward's icon sits in its own group, which the card shows and hides.
                        foreach (string reward in new[] { "m_StarIcon", "m_GoldIcon", "m_GemIcon" })
                        {
                            Component part = Field<Component>(script, reward);
                            if (part != null) part.transform.parent = Child(script.gameObject, part.name + "Group").transform;
                        }
                        break;
                    case "DailyReward":
                        // The prize card over each crate slot (its text on a card, a mark for the chosen one) and the
                        // seven streak discs.
                        GameObject[] prizes = new GameObject[3];
                        for (int i = 0; i < prizes.Length; i++)
                        {
                            prizes[i] = Child(script.gameObject, "Prize" + (i + 1));
                            prizes[i].AddComponent<TweenScale>();
                            Child(prizes[i], "Chosen");
                            Child(Child(prizes[i], "Card"), "PrizeText").AddComponent<UILabel>();
                        }
                        SetField(script, "m_Prizes", prizes);
                        UISprite[] discs = new UISprite[7];
                        for (int i = 0; i < discs.Length; i++)
                        {
                            GameObject disc = Child(script.gameObject, "Disc" + (i + 1));
                            discs[i] = disc.AddComponent<UISprite>();
                            disc.AddComponent<TweenScale>();
                        }
                        SetField(script, "m_MultiplierDiscs", discs);
                        break;
                    case "LevelUpPage":
                        // Each reward appears when the one before has tweened in: rosette, rank, gold, gem, spider.
                        LinkShown(script, "m_Rosette", typeof(TweenScale), "RosetteBurst", "SetupNewRank");
                        LinkShown(script, "m_NewRank", typeof(TweenAlpha), "SetupGold");
                        LinkShown(script, "m_Gold", typeof(TweenScale), "GoldBurst", "SetupGoldExtras", "SetupGem");
                        LinkShown(script, "m_Gem", typeof(TweenScale), "GemBurst", "SetupGemExtras", "SetupNewSpiderUnlock");
                        LinkShown(script, "m_NewSpiderUnlock", typeof(TweenScale), "NewSpiderBurst", "SetupNewSpiderUnlockExtras");
                        Bursts(script, "m_RosetteBurst", "m_GoldBurst", "m_GemBurst", "m_NewSpiderUnlockBurst");
                        break;
                    case "TutorialPopup":
                        // The card's backing is the button of the steps that point at the card itself.
                        GameObject backing = Child(script.gameObject, "CardBacking");
                        backing.tag = "TutButton";
                        backing.AddComponent<UISprite>();
                        SetField(script, "m_CardButton", backing.AddComponent<UIButton>());
                        break;
                    case "MenuUI":
                        // The Facebook invite button: its click sends the invite; it shows once the player is logged in.
                        GameObject invite = Field<GameObject>(script, "m_FbInviteButton");
                        if (invite == null) break;
                        invite.GetComponent<UIButton>().onClick.Add(new EventDelegate(invite.AddComponent<SpidersFacebookInvite>(), "FriendInviteButton"));
                        invite.SetActive(false);
                        break;
                    case "QuestPopup":
                        // The friends' levels page: its screens (connect, waiting, the friends' table) show one at a time.
                        GameObject friends = Field<GameObject>(script, "m_FriendsLvl");
                        if (friends == null) break;
                        friends.AddComponent<FriendsLvl>();
                        foreach (string screen in new[] { "Connect", "Waiting", "Facebook" }) friends.transform.FindChild(screen).tag = "DoNotShow";
                        break;
                    case "StoreUI":
                        // A store tile's button begins the purchase of its item.
                        foreach (string template in new[] { "m_TileTemplate", "m_SpiderWranglerTemplate" })
                        {
                            GameObject tile = Field<GameObject>(script, template);
                            if (tile != null) tile.GetComponent<UIButton>().onClick.Add(new EventDelegate(tile.GetComponent<StoreBar>(), "ButtonEvent_BeginPurchase"));
                        }
                        break;
                    case "BoughtPopup":
                        // The particles' textures: gold, then gems (blank art).
                        script.GetType().GetField("m_Currencies", BindingFlags.Instance | BindingFlags.NonPublic)
                            .SetValue(script, new[] { new Texture2D(1, 1) { name = "Gold" }, new Texture2D(1, 1) { name = "Gems" } });
                        break;
                    case "SpiderAttributeGrid":
                        // The health and mood icons each hold their sliding gem bar, which the scene shows closed: a
                        // click on the icon slides it out or back, a click on the bar buys the refill.
                        foreach (string attribute in new[] { "m_WellBeingButton", "m_MoodButton" })
                        {
                            GameObject button = Field<GameObject>(script, attribute);
                            if (button == null) continue;
                            AttributeGridBar slider = Child(button, "SlidingBar").AddComponent<AttributeGridBar>();
                            Transform sliding = Field<Transform>(slider, "m_BarTransform");
                            sliding.localPosition = new Vector3(-120f, 0f, 0f);
                            Link(sliding.GetComponent<TweenPosition>(), slider, "OnTweenComplete");
                            button.transform.FindChild("Button").gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(slider, "ToggleBar"));
                            sliding.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(slider, "ButtonEvent_InstantImprove"));
                        }
                        break;
                    case "InfoPopup":
                        // The card's pages hold their scripts, each a page its tab shows (tagged Page); the temperament
                        // page has four spider poses, one shown per temperament. Each locked page's unlocker on the
                        // info page buys it with its price disc (whose burst plays the atlas's burst frames), and the
                        // tab it slides out shows that page.
                        foreach (string name in new[] { "m_Info", "m_Habitat", "m_Origin", "m_Description", "m_Size", "m_Temperament" })
                        {
                            GameObject card = Field<GameObject>(script, name);
                            if (card == null) continue;
                            card.tag = "Page";
                            card.AddComponent<GenericPage>();
                            card.AddComponent(Program.GameType(name == "m_Habitat" ? "HabitatPage" : name.Substring(2)));
                        }
                        Component temperament = Field<GameObject>(script, "m_Temperament").GetComponent<Temperament>();
                        GameObject[] poses = new GameObject[4];
                        for (int i = 0; i < poses.Length; i++) poses[i] = Child(temperament.gameObject, "Spider" + i);
                        SetField(temperament, "m_Spider", poses);
                        foreach (TabUnlocker unlocker in Field<GameObject>(script, "m_Info").GetComponentsInChildren<TabUnlocker>(true))
                        {
                            GenericPage shown = Field<GameObject>(script, "m_" + unlocker.name).GetComponent<GenericPage>();
                            Object.Destroy(Field<GenericPage>(unlocker, "m_Page").gameObject);
                            SetField(unlocker, "m_Page", shown);
                            Transform disc = unlocker.transform.FindChild("Disc");
                            disc.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(unlocker, "OnPress"));
                            GameObject burst = disc.FindChild("DisneyParticles").gameObject;
                            UISpriteAnimation frames = burst.AddComponent<UISpriteAnimation>();
                            frames.namePrefix = "burst_";
                            frames.frameCount = 12;
                            burst.SetActive(false);
                            GameObject tab = Field<GameObject>(unlocker, "m_Tab").transform.FindChild("CardTabBG").gameObject;
                            tab.AddComponent<UIButton>().onClick.Add(new EventDelegate(shown, "TabPress"));
                        }
                        break;
                    case "FoodPopup":
                        // The popup's three food buttons show with it; a click on one feeds (or unlocks) its food.
                        foreach (string food in new[] { "m_Food1", "m_Food2", "m_Food3" })
                        {
                            FoodButton button = Field<FoodButton>(script, food);
                            if (button == null) continue;
                            button.gameObject.SetActive(true);
                            button.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(button, "ButtonEvent_FeedSpider"));
                        }
                        break;
                    case "SettingsPage":
                        // Each on/off slider reports its changes to the page.
                        foreach (string row in new[] { "ChildLock", "Music" })
                            script.transform.FindChild(row).gameObject.AddComponent<UISlider>().onChange.Add(new EventDelegate(script, "Update" + row));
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
                    case "ConditionScreen":
                        // The conditions tutorial's sprayer step points at the whole screen, and its thermostat step
                        // at the screen's Temperature/Dial: the dial the user turns (its thermostat, in front of the UI
                        // camera, which it is turned around). The sprayer's button raises the humidity.
                        script.gameObject.tag = "TutButton";
                        GameObject dial = Field<GameObject>(script, "m_ThermostatDial");
                        Camera uiCamera = (root.GetComponentInChildren<UI>(true) ?? Object.FindObjectOfType<UI>()).UICamera;
                        dial.name = "Dial";
                        dial.transform.parent = script.transform.FindChild("Temperature");
                        dial.transform.position = uiCamera.transform.position + uiCamera.transform.forward;
                        Thermostat thermostat = dial.AddComponent<Thermostat>();
                        foreach (string blank in new[] { "m_UICam", "m_ConditionScreen" }) Object.Destroy(Field<Component>(thermostat, blank).gameObject);
                        SetField(thermostat, "m_UICam", uiCamera);
                        SetField(thermostat, "m_ConditionScreen", script);
                        script.transform.FindChild("Humidity").FindChild("SquirtButton").gameObject.AddComponent<UIButton>()
                            .onClick.Add(new EventDelegate(script, "IncreaseHumidity"));
                        break;
                    case "ScreenConditionPopup":
                        // The price follows the cleaning bar.
                        Field<UIProgressBar>(script, "m_ProgressBar").onChange.Add(new EventDelegate(script, "UpdateCost"));
                        break;
                    case "Roster":
                        UIGrid grid = Field<UIGrid>(script, "m_Grid");
                        if (grid != null) grid.maxPerLine = 3;
                        break;
                }
            }
        }

        /// <summary>
        /// The inspector lists of the service managers: the achievement manager maps each of the game's achievements
        /// to its platform ids and count (those SpidersAchievements keeps for the same names), and the advert manager
        /// holds the full-screen spaces VelreLorAdverts shows from (AdColony's zone named after the space). A manager
        /// kept from an earlier scene keeps its lists.
        /// </summary>
        private static void ServiceSettings()
        {
            foreach (FFAchievementManager manager in Object.FindObjectsOfType<FFAchievementManager>())
            {
                if (manager.m_Achievements != null && manager.m_Achievements.Length > 0) continue;
                IEnumerable known = (IEnumerable)typeof(SpidersAchievements).GetField("_achievementList", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                var list = new System.Collections.Generic.List<FFAchievementManager.FAchievement>();
                foreach (object entry in known)
                {
                    FFAchievement type;
                    if (!Enum.TryParse(Field<string>(entry, "name"), out type)) continue;
                    int steps = (int)entry.GetType().GetField("steps").GetValue(entry);
                    list.Add(new FFAchievementManager.FAchievement { m_Type = type, m_iOSID = Field<string>(entry, "iosID"),
                        m_AndroidID = Field<string>(entry, "droidID"), m_Count = Math.Max(1, steps) });
                }
                manager.m_Achievements = list.ToArray();
            }
            foreach (FFAdverts adverts in Object.FindObjectsOfType<FFAdverts>())
            {
                if (adverts.adSpaces != null && adverts.adSpaces.Length > 0) continue;
                adverts.adSpaces = new[] { "MainMenuVideo", "MainMenuInterstitial" }
                    .Select(name => new FFAdverts.AdSpaceData { name = name, androidID = name, size = AdvertSize.Fullscreen }).ToArray();
            }
        }

        private static T Field<T>(object owner, string name) where T : class
        {
            FieldInfo field = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return field == null ? null : field.GetValue(owner) as T;
        }

        /// <summary>When the tween of that part finishes, those methods of the script run in turn.</summary>
        private static void LinkShown(MonoBehaviour script, string part, Type tween, params string[] methods)
        {
            GameObject go = Field<GameObject>(script, part);
            if (go == null) return;
            UITweener t = (UITweener)(go.GetComponent(tween) ?? go.AddComponent(tween));
            foreach (string method in methods) Link(t, script, method);
        }

        /// <summary>A burst plays the atlas's burst frames (burst_0 to burst_11).</summary>
        private static void Bursts(MonoBehaviour script, params string[] fields)
        {
            foreach (string field in fields)
            {
                GameObject burst = Field<GameObject>(script, field);
                if (burst == null) continue;
                UISpriteAnimation frames = burst.GetComponent<UISpriteAnimation>() ?? burst.AddComponent<UISpriteAnimation>();
                frames.namePrefix = "burst_";
                frames.frameCount = 12;
            }
        }

        private static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
        }

        private static void Link(UITweener tween, MonoBehaviour target, string method)
        {
            if (tween != null) tween.onFinished.Add(new EventDelegate(target, method));
        }

        /// <summary>
        /// A template the script copies: kept in an inactive holder (it stays still; its copies are active), with a
        /// button whose click runs the method of the template's component of that type (if one is named).
        /// </summary>
        private static void Template(MonoBehaviour owner, string field, Type type, string method)
        {
            GameObject template = Field<GameObject>(owner, field);
            if (template == null) return;
            GameObject holder = Child(owner.gameObject, "Templates");
            holder.SetActive(false);
            template.transform.parent = holder.transform;
            UIButton button = template.GetComponent<UIButton>() ?? template.AddComponent<UIButton>();
            if (method != null) button.onClick.Add(new EventDelegate((MonoBehaviour)template.GetComponent(type), method));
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
