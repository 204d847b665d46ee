using System;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.StartRunner;

namespace Game.Tests
{
    /// <summary>AR, photos, replays and the toy-box scan from the start, in the NGUI game and the Flash scenes.</summary>
    public class ARTests
    {
        /// <summary>The launch up to the roster.</summary>
        private const string Launch = "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n";

        /// <summary>
        /// The habitat and the AR button: the spider, at the centre, leaves through the teleporter, whose animation
        /// ends by changing the scene (its event delivered by name: the stand-in animation sends none).
        /// </summary>
        private const string ToAR = Launch + "tap MexicanRedkneePolaroid\nwait 5\ncall HabitatARButton ButtonEvent_GoToAR\nwait 1\n"
            + "call DeliveryCollectionTeleporter TriggerHide\nwait 5\n";

        /// <summary>The goal popup: each reward revealed, then closed.</summary>
        private const string CloseGoal = "call GoalComplete ActivateRewards\ncall GoalComplete ActivateRewards\n"
            + "call GoalComplete ActivateRewards\ncall GoalCompletePopup StopPopup\nwait 1\n";

        private static string Yesterday
        {
            get { return DateTime.Today.AddDays(-1).ToString("MM/dd/yyyy 00:00:00", CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// A player who has raised the first spider: a first run to the roster, then the save written through the game's
        /// own keys (the spider grown up and opened, with no name yet so it waits in the middle of its habitat; the
        /// tutorial done; the level its XP gives; the two growth goals done; the last AR visit yesterday).
        /// </summary>
        private static string AdultSpiderDevice(ServerRunner server, int lifeStage = 3, bool arTutorialDone = true)
        {
            string device = StartRunner.NewDevice();
            StartRunner.Run(device, Launch + "quit\n", "--server", server.Address);
            string file = Path.Combine(device, "PlayerPrefs.json");
            JsonObject prefs = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            JsonObject spider = JsonNode.Parse(prefs["MexicanRedknee"].GetValue<string>().Substring(2)).AsObject();
            spider["m_CurrentLifeStage"] = lifeStage;
            spider["m_IsOpened"] = true;
            spider["m_FirstTimeDelivery"] = false;
            prefs["MexicanRedknee"] = "s:" + spider.ToJsonString();
            prefs["TutorialComplete"] = "s:True";
            prefs["ARTutorialComplete"] = "s:" + arTutorialDone;
            prefs["LastARString"] = "s:" + Yesterday;
            prefs["Level"] = "i:8";
            prefs["Exp"] = "i:7000";
            prefs["GoalDataXML"] = prefs["GoalDataXML"].GetValue<string>().Replace("<completedGoals />",
                "<completedGoals><string>MoltJuvenile-MexicanRedknee</string><string>MoltFull-MexicanRedknee</string></completedGoals>");
            File.WriteAllText(file, prefs.ToJsonString());
            return device;
        }

        /// <summary>
        /// The Flash menu, a spider picked, the AR button (GotoAR): the curtains close, the AR video plays in the
        /// ARTutorial scene, then the ARScene loads and the curtains open on it.
        /// </summary>
        private const string FlashToAR = "wait 5\nflash SetMainMenuObject mainMenu\nflash RequestMainMenuInit\nflash SetSpider MexicanRedknee\n"
            + "flash GotoAR\nflash OnTransitionInEnd\nwait 1\nflash LeaveARTutorial\nwait 1\nflash OnTransitionOutStart\nflash OnTransitionOutEnd\n"
            + "flash RequestARInit\n";

        private static string Flash(string device, string input)
        {
            return StartRunner.Run(device, input + "quit\n", "--scene", "mainMenu", "--server", "127.0.0.1:1");
        }

        [Fact]
        public void AdultSpiderGoesToARIsPlacedOnTheScannedTargetEarnsItsTimeAndComesBack()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = AdultSpiderDevice(server);
                // The AR button bounces and scans; the delivery target's animation events show and hide the crate,
                // whose tap reveals the spider; two minutes pass; back to the habitat.
                string output = StartRunner.Run(device, ToAR + "tap ARButton\nwait 2\n"
                    + "call ARDeliveryTarget ShowCrate\ncall ARDeliveryTarget TriggerHide\nwait 1\n" + CloseGoal + "wait 4\n"
                    + "tap Crate_Primary\nwait 4\n" + CloseGoal + "wait 125\ncall ARUI BackButton\nwait 5\nquit\n", "--server", server.Address);

                int teleport = At(output, "TELEPORT TO AUGMENTED REALITY");
                int scanning = At(output, "Entering scanning mode.", teleport);
                int built = At(output, "Vuforia: created trackable 1 'UserDefinedTarget-0' on UserDefinedTarget(Clone)", scanning);
                int tracked = At(output, "Vuforia: target 'UserDefinedTarget-0' TRACKED", built);
                int placed = At(output, "ARSpider.Start() complete.", tracked);
                int crate = At(output, "[GoalSystem] Goal complete: TUT-ARCrate", placed);
                int reward = At(output, "Triggering pickup burst for ARTimeStep", crate);
                At(output, "Init with bundle started.", reward);

                // The first visit is over, the streak day is today, and the goals reached in AR are saved and uploaded.
                Assert.Equal("False", StartRunner.Pref(device, "FirstARVisit"));
                Assert.Equal(DateTime.Today.ToString("MM/dd/yyyy 00:00:00", CultureInfo.InvariantCulture), StartRunner.Pref(device, "LastARString"));
                Assert.Contains("<string>TUT-ARCrate</string>", StartRunner.Pref(device, "GoalDataXML"));
                Assert.False(server.Document("User").GetProperty("FirstARVisit").GetBoolean());
            }
        }

        [Fact]
        public void TheMenuBarsARButtonPutsTheSpiderAwayAndTheNextTapScansOnce()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = AdultSpiderDevice(server);
                string output = StartRunner.Run(device, ToAR + "tap ARButton\nwait 2\ncall ARUI ResetupAR\nwait 2\ntap ARButton\nwait 2\nquit\n",
                    "--server", server.Address);

                At(output, "Vuforia: created trackable 2 'UserDefinedTarget-1'", At(output, "> call ARUI ResetupAR"));
                Assert.DoesNotContain("created trackable 3", output);
            }
        }

        [Fact]
        public void APhotoInARAndOneInTheHabitatAreSavedAndCountOnceTowardsThePhotoGoals()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = AdultSpiderDevice(server);
                string output = StartRunner.Run(device, ToAR + "tap ARButton\nwait 2\ncall ARUI ScreenshotScene\nwait 1\n"
                    + "tap CamButton\nwait 3\n" + CloseGoal + "call ARUI BackButton\nwait 5\ncall GameUI ScreenshotSetup\nwait 3\nquit\n",
                    "--server", server.Address);

                int ar = At(output, "ScreenshotManager: saved " + Path.Combine(device, "RSPScreenshot.png"));
                int saved = At(output, "label UI Root/UI/ImageSavedPopup/Text: Image saved to your photos!", ar);
                int goal = At(output, "[GoalSystem] Goal complete: TUT-TakePhoto", saved);
                int habitat = At(output, "ScreenshotManager: saved", goal);
                At(output, "[Flurry] logEvent ScreenshotTaken-HABITAT", habitat);
                Assert.True(File.Exists(Path.Combine(device, "RSPScreenshot.png")));
                Assert.Contains("objective=\"TAKE_PHOTO\" value=\"1\"", StartRunner.Pref(device, "GoalDataXML"));
            }
        }

        [Fact]
        public void FlashARScansPlacesTheSpiderTurnsTheTorchOnAndOffAndLeavesThroughTheTutorialSkip()
        {
            string output = Flash(StartRunner.NewDevice(), FlashToAR + "flash ARUIMainButtonPressed\nwait 2\nflash MenuBarButtonPressed Light\n"
                + "flash MenuBarButtonPressed Light\nflash MenuBarButtonPressed AR\nflash MenuBarButtonPressed Back\nflash ConfirmARTutorialSkip\n"
                + "flash OnTransitionInStart\nflash OnTransitionInEnd\nwait 1\n");

            int video = At(output, "Leaving ARTutorial. loading ARScene and swapping to ARUI");
            int light = At(output, "flash> AddMenuButton(Light)", At(output, "Vuforia: CameraDevice.SetFlashTorchMode(False)", video));
            int built = At(output, "Vuforia: created trackable 1 'UserDefinedTarget-0' on UserDefinedTarget(Clone)", light);
            int placed = At(output, "ARSpider.Start() complete.", At(output, "Vuforia: target 'UserDefinedTarget-0' TRACKED", built));
            int on = At(output, "Vuforia: CameraDevice.SetFlashTorchMode(True)", placed);
            int off = At(output, "Vuforia: CameraDevice.SetFlashTorchMode(False)", on);
            int rescan = At(output, "Entering scanning mode.", off);
            // The AR tutorial is not done: leaving asks to skip it, and the skip goes back to the habitat (not to the
            // AR video again), which loads behind the closed curtains.
            int skip = At(output, "flash> ShowTutorialSkipPopup(NO)", rescan);
            int closed = At(output, "> flash OnTransitionInEnd", At(output, "flash> LoadNewMenu(SpiderUnlock)", skip));
            At(output, "Init with bundle started.", At(output, "flash> SetLoadPercent(1)", closed));
        }

        [Fact]
        public void AFlashARPhotoIsSavedCountsTowardsThePhotoGoalAndIsPostedToFacebook()
        {
            // A player logs in to Facebook from the menu (the install post declined), then takes a photo in AR.
            string device = StartRunner.NewDevice();
            string photo = Path.Combine(device, "RSPScreenshot.png");
            string output = Flash(device, FlashToAR.Replace("flash SetSpider", "flash LoginToFacebook\nanswer Continue\nanswer Cancel\nflash SetSpider")
                + "flash ARUIMainButtonPressed\nwait 2\nflash MenuBarButtonPressed Camera\nflash EnterARScreenshotMode\n"
                + "flash ARUIMainButtonPressed\nwait 2\nflash PhotoUploadPopupEnterComplete\nflash PhotoUploadPopupResponse true\nwait 1\nanswer Continue\nwait 1\n");

            int mode = At(output, "flash> EnterScreenshotMode()");
            int saved = At(output, "ScreenshotManager: saved " + photo, mode);
            int goal = At(output, "[GoalSystem] Goal complete: TUT-TakePhoto", saved);
            Assert.True(File.Exists(photo));
            // The post is offered with the photo in the preview; posting asks Facebook for the publish permission,
            // which the Flash log-in did not ask for: the player logs in again with it, and the photo is posted.
            int offer = At(output, "flash> TriggerPhotoPopup(50)", At(output, "texture path provided: " + photo, goal));
            int post = At(output, "PostScreenshot called for file: " + photo, At(output, "PhotoPreview.instance.SetVisible() called", offer));
            At(output, "[FB] API POST me/photos", At(output, "[FB] LogInWithPublishPermissions(publish_actions)", post));
            Assert.Equal("True", StartRunner.Pref(device, "PostedImageToFb"));
        }

        [Fact]
        public void ASecondAndThirdFlashARPhotoInOneVisitAreEachSavedOfferedAndCountedOnce()
        {
            // A player logged in to Facebook takes three photos in one AR visit, the first and second offers declined.
            string device = StartRunner.NewDevice();
            string photo = "flash MenuBarButtonPressed Camera\nflash EnterARScreenshotMode\nflash ARUIMainButtonPressed\nwait 2\n";
            string output = Flash(device, FlashToAR.Replace("flash SetSpider", "flash LoginToFacebook\nanswer Continue\nanswer Cancel\nflash SetSpider")
                + "flash ARUIMainButtonPressed\nwait 2\n" + photo
                + "flash PhotoUploadPopupResponse false\nwait 1\n" + photo + "flash PhotoUploadPopupResponse false\nwait 1\n" + photo);

            int third = output.LastIndexOf("> flash MenuBarButtonPressed Camera", StringComparison.Ordinal);
            At(output, "flash> TriggerPhotoPopup(50)", At(output, "ScreenshotManager: saved " + Path.Combine(device, "RSPScreenshot.png"),
                third));
            Assert.Equal(3, output.Split("flash> TriggerPhotoPopup(50)").Length - 1);
            Assert.Equal(3, output.Split("MoonBug: [Metrics] ScreenshotTaken").Length - 1);
            Assert.DoesNotContain("Goal complete: TakePhoto-5", output);
            Assert.DoesNotContain("NullReferenceException", output);
        }

        [Fact]
        public void ReplaysRecordTheARVisitOnceEnabledAndItsSharingOffersTheThumbnail()
        {
            // The tutorial skipped (replays are recorded after it), replays switched on, the feed watched; then AR.
            string output = Flash(StartRunner.NewDevice(), "wait 5\nflash SetMainMenuObject mainMenu\nflash RequestMainMenuInit\n"
                + "flash SetEveryplayEnabled true\nflash SetEveryplayCommentary Off\nflash WatchEveryplayReplays\nflash SkipTutorial\nanswer OK\n"
                + "wait 2\nflash OnTransitionInEnd\nwait 2\n" + FlashToAR.Substring(FlashToAR.IndexOf("flash SetSpider"))
                + "wait 2\nflash MenuBarButtonPressed Back\nflash ShowEverplayThumbnail\nflash EverplayPopupResponse true\n");

            int warned = At(output, "flash> TriggerGeneralPopup(Warning, Recording replays can cause slow performance");
            int feed = At(output, "Everyplay: ShowWithPath(/feed/game)", warned);
            int recording = At(output, "Everyplay: StartRecording", At(output, "Leaving ARTutorial.", feed));
            int thumbnail = At(output, "Everyplay: TakeThumbnail", recording);
            int stopped = At(output, "Everyplay: StopRecording", thumbnail);
            int prompt = At(output, "flash> DisplayEverplayPrompt(true)", stopped);
            int preview = At(output, "Setting thumbnail to thumbnail index: 0", prompt);
            int shared = At(output, "Everyplay: ShowSharingModal (metadata: Species=Mexican Redknee)", preview);
            // Closing the sharing view leaves AR.
            At(output, "flash> LoadNewMenu(SpiderUnlock)", shared);
        }

        [Fact]
        public void TheToyBoxScanFindsTheBoxAndItsPokeUnlocksTheToySpider()
        {
            // The menu's curtains open; the store's scan button loads the scan; its back button works once.
            string output = Flash(StartRunner.NewDevice(), "wait 5\nflash SetMainMenuObject mainMenu\nflash RequestMainMenuInit\n"
                + "flash OnTransitionOutEnd\nflash LoadTRUScan\nflash OnTransitionInEnd\nwait 1\nflash OnTransitionOutStart\n"
                + "flash OnTransitionOutEnd\nwait 1\ntap ScanBox\nwait 2\nflash VisitTRUWebsite\nflash TRUScanReturnToStore\n"
                + "flash TRUScanReturnToStore\n");

            int scan = At(output, "flash> ShowTRUScanningUI()", At(output, "flash> LoadNewMenu(TRUScan)"));
            int found = At(output, "TRUImage target found: TRUBoxTarget", At(output, "Vuforia: target 'TRUBox' TRACKED", scan));
            int hint = At(output, "flash> TriggerPopup(TutorialPopup|Point your camera at the back of your toy spider box", found);
            int poke = At(output, "Result is good.", hint);
            int unlocked = At(output, "flash> ShowUnlockTRUPopup()", At(output, "[Flurry] logEvent TRU-Spider Unlocked", poke));
            int site = At(output, "Application.OpenURL: http://www.spiders.example/toyredirect", unlocked);
            int back = At(output, "flash> LoadNewMenu(MainMenu)", site);
            At(output, "TRUScan unable to act on button, responses disabled.", back);
        }

        [Fact]
        public void ASecondFlashARVisitInOneLaunchGoesStraightToARWithTheInfoButton()
        {
            // The tutorial skipped; the first visit plays the video, then back to the habitat and AR again.
            string output = Flash(StartRunner.NewDevice(), FlashToAR.Replace("flash SetSpider", "flash SkipTutorial\nanswer OK\nflash OnTransitionInEnd\nwait 1\n"
                + "flash OnTransitionOutStart\nflash OnTransitionOutEnd\nflash SetSpider") + "flash MenuBarButtonPressed Back\nflash OnTransitionInEnd\nwait 1\n"
                + "flash OnTransitionOutStart\nflash OnTransitionOutEnd\nflash GotoAR\nflash OnTransitionInEnd\nwait 1\n"
                + "flash OnTransitionOutStart\nflash OnTransitionOutEnd\nflash RequestARInit\n");

            int second = At(output, "flash> LoadNewMenu(AR)", At(output, "> flash GotoAR", At(output, "Leaving ARTutorial.")));
            Assert.DoesNotContain("CloseCurtainsWithoutLoad", output.Substring(second));
            At(output, "flash> AddMenuButton(Info)", At(output, "> flash RequestARInit", second));
        }

        [Fact]
        public void TheToySpidersFlyGameOpensItsBoxRunsAWaveTimesOutAndCanBeRetriedOrLeft()
        {
            string output = Flash(StartRunner.NewDevice(), FlashToAR.Replace("SetSpider MexicanRedknee", "SetSpider ToySpider")
                + "wait 1\ntap TRUBox\nwait 5\nflash TRUStartGame\nflash TRUStartWave\nwait 1\ntap TRUFly(Clone)\nwait 52\n"
                + "flash TRURetryRequest\nflash TRUQuitRequest\n");

            int opening = At(output, "flash> ShowTRUOpening()", At(output, "Box tap"));
            int card = At(output, "flash> ShowTRUWaveCard(1|5|48 secs|NO)", At(output, "flash> ShowTRUScoreBoard()", opening));
            int flies = At(output, "Creating Fly Flyer", card);
            Assert.Equal(5, System.Text.RegularExpressions.Regex.Matches(output, "Adding flyer to all active list.").Count);
            // A fly out of the spider's reach is not webbed; the wave runs out with nothing caught.
            int tapped = At(output, "Fly tap", flies);
            Assert.DoesNotContain("ShootWeb called", output);
            int over = At(output, "flash> TriggerPopup(tru|0|0|1|0|0|NO)", At(output, "high score is: 0", tapped));
            int retry = At(output, "flash> ShowTRUWaveCard(1|5|48 secs|NO)", At(output, "Restart the TRU Game", over));
            At(output, "flash> LoadNewMenu(SpiderUnlock)", retry);
        }

        [Fact]
        public void ASpiderTooYoungIsRefusedAndLeavingBeforeTheARTutorialEndsAsksToSkipIt()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string young = AdultSpiderDevice(server, lifeStage: 1);
                string refused = StartRunner.Run(young, ToAR + "quit\n", "--server", server.Address);
                Assert.Contains("is too young to go out into the real world.", refused);
                Assert.DoesNotContain("TELEPORT TO AUGMENTED REALITY", refused);
                Assert.Equal("True", StartRunner.Pref(young, "FirstARVisit"));
            }
            // The Flash habitat's AR button refuses a spider that is not an adult.
            string flash = Flash(StartRunner.NewDevice(), "wait 5\nflash SetMainMenuObject mainMenu\nflash RequestMainMenuInit\n"
                + "flash OnTransitionOutEnd\nflash SetSpider MexicanRedknee\nflash LoadLevelByName SpiderUnlock\nflash OnTransitionInEnd\n"
                + "wait 2\nflash MenuBarButtonPressed AR\n");
            At(flash, "flash> TriggerGeneralPopup(Too Young, your spider must be an adult before you can use Augmented Reality.)");
            using (ServerRunner server = new ServerRunner())
            {
                string device = AdultSpiderDevice(server, arTutorialDone: false);
                string output = StartRunner.Run(device, ToAR + "call ARUI BackButton\nwait 1\ncall ARSkipTutorialPopup YesButton\nwait 5\nquit\n",
                    "--server", server.Address);
                int skip = At(output, "label UI Root/ARUI/ARSkipTutorialPopup/Header:");
                At(output, "Init with bundle started.", skip);
                Assert.Contains("<string>ARTime-5</string>", StartRunner.Pref(device, "GoalDataXML"));
                Assert.Equal("False", StartRunner.Pref(device, "ARTutorialComplete"));
            }
        }
    }
}
