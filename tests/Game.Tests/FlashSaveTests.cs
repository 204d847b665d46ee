using System.Collections.Generic;
using System.IO;
using Xunit;
using static Game.Tests.StartRunner;

namespace Game.Tests
{
    /// <summary>
    /// The Scaleform game's save and load (in the Flash flow), each run from the Flash launch: the intro
    /// video loads the save, FirstScene starts the movie, whose curtains load the main menu.
    /// </summary>
    public class FlashSaveTests
    {
        private const string Offline = "127.0.0.1:1";

        /// <summary>The Flash launch up to the main menu with its curtains open.</summary>
        private const string Launch = "wait 3\nflash OnTransitionInStart\nflash OnTransitionInEnd\nwait 1\nflash OnTransitionOutStart\nflash OnTransitionOutEnd\n";

        internal static string Run(string device, string input, IDictionary<string, string> environment = null)
        {
            return StartRunner.Run(device, Launch + input, environment, "--scene", "CloudLoading", "--server", Offline);
        }

        /// <summary>The movie picks the first spider and loads its habitat behind the curtains, which then open.</summary>
        internal const string Habitat = "flash SetSpider MexicanRedknee\nflash LoadLevelByName SpiderUnlock\nflash OnTransitionInEnd\nwait 1\n"
            + "flash OnTransitionOutStart\nflash OnTransitionOutEnd\nwait 1\n";

        [Fact]
        public void PauseSavesTheTimePlayed()
        {
            string device = StartRunner.NewDevice();
            string output = Run(device, "flash SetGoalObjective OPEN_CRATE 1\nwait 1\npause\nresume\nquit\n");

            Assert.Contains("[GoalSystem] Goal activated: TUT-NameSpider", output);
            Assert.DoesNotContain("Exception", output);
            Assert.True(float.Parse(StartRunner.Pref(device, "TotalTimePlayed"), System.Globalization.CultureInfo.InvariantCulture) > 0f);
        }

        [Fact]
        public void ACloudCopyThatDoesNotDecodeLeavesTheLocalSaveAndIsOfferedAgainAtTheNextSave()
        {
            // The Google account's cloud copy was uploaded cut short; a new device of that account plays and saves.
            string first = StartRunner.NewDevice(), device = StartRunner.NewDevice();
            Run(first, "pause\nresume\nquit\n");
            string slot = Path.Combine("PlayGameServices", "local-player", "slot0.txt");
            string[] parts = File.ReadAllText(Path.Combine(first, slot)).Split(',');
            parts[4] = parts[4].Substring(0, parts[4].Length / 2);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(device, slot)));
            File.WriteAllText(Path.Combine(device, slot), string.Join(",", parts));

            string output = Run(device, "pause\nresume\nanswer \"Use cloud data\"\nwait 1\npause\nresume\nquit\n");

            int taken = At(output, "Error decoding cloud data", At(output, "> answer \"Use cloud data\""));
            // The local save stays in use and unmarked as uploaded, so the next save asks again.
            At(output, "NativeDialogs: \"Cloud Conflict\"", At(output, "> pause", taken));
        }

        [Fact]
        public void TheFirstCrateDropsAndPaysItsRevealOnceAlsoAfterARelaunchWhichShowsTheSavedGoals()
        {
            // Opened and named (the name saves the Flash save), then visited again: no crate.
            string device = StartRunner.NewDevice();
            string output = Run(device, Habitat + "tap Crate\nwait 8\nflash RenameCurrentSpider\nanswer Ok Sparky\n" + Habitat + "tap Crate\nquit\n");

            int reveal = At(output, "[GoalSystem] Goal complete: TUT-RevealFirstSpider");
            At(output, "tap: no active object named Crate", At(output, "> answer Ok Sparky", reveal));
            Assert.Equal("false", (string)FlashHabitatTests.SavedSpider(device).Element("firstTimeDelivery"));

            // The next launch takes the goals and the delivered spider from the Flash save.
            string second = Run(device, "flash RequestQuestData quests\n" + Habitat + "tap Crate\nquit\n");

            At(second, "flash> ProcessGoalData(Buy one get one free! Buy your first gems from the store and get twice the gems for free!~100~0~0~active|Use the touch screen");
            At(second, "tap: no active object named Crate");
            Assert.DoesNotContain("TUT-RevealFirstSpider", second);
        }

        [Fact]
        public void AFlashPurchaseSavesTheGemsAndTheChoicesMadeBeforeItAndTheNextFlashLaunchLoadsThem()
        {
            string device = StartRunner.NewDevice();
            Dictionary<string, string> paid = new Dictionary<string, string>
            {
                ["DOTNET_STARTUP_HOOKS"] = typeof(FlashSaveTests).Assembly.Location,
                [StartupHook.PaidProducts] = "rss_gems_01",
            };
            string output = Run(device, "flash SetMuteFlag true\nflash SetChildLock true\nflash SetHighQuality false\n"
                + "flash MakeStorePurchase GemBundle2 false\nwait 1\nquit\n", paid);

            // The first gems bought are doubled, and the purchase saves the whole player (and uploads it to the device's
            // Google Play account).
            Assert.Contains("flash> UpdateCurrency(0|50)", output);
            Assert.Contains("Saving complete!", output);
            Assert.True(File.Exists(Path.Combine(device, "1.2.1", "TW-Info_1.xml")), "the purchase saves the player's data");

            string second = Run(device, "flash SetMainMenuObject menu\nflash RequestMainMenuInit\nflash SetOptionsPanel popup false\nquit\n");

            Assert.Contains("Data hase been loaded from the cloud.", second);
            Assert.Contains("flash> ReceiveFirstPlayFlag(NO)", second);
            Assert.Contains("flash> UpdateCurrency(0|50)", second);
            Assert.Contains("flash> SetChildLock(YES)", second);
            int panel = second.IndexOf("> flash SetOptionsPanel");
            Assert.Contains("flash> SetHighQualityState(false)", second.Substring(panel));
            Assert.Contains("flash> SetChildLockState(true)", second.Substring(panel));
            Assert.Contains("flash> SetMuteState(true)", second.Substring(panel));
        }

        [Fact]
        public void ASkippedFlashTutorialKeepsLevelSixAfterAPauseAndTheRelaunchItsDialogAsksFor()
        {
            string device = StartRunner.NewDevice();
            Run(device, "flash SkipTutorial\nanswer OK\nwait 1\npause\nquit\n");
            string second = Run(device, "flash SetMainMenuObject menu\nflash RequestMainMenuInit\nquit\n");

            At(second, "flash> IsTutorialComplete(YES)", At(second, "flash> UpdateExperienceLevel(6|0|1500)", At(second, "flash> ReceiveFirstPlayFlag(NO)")));
        }

        [Fact]
        public void TheFacebookLoginAndInvitePayTheMoviesGoldOnceAlsoAfterAPauseAndARelaunch()
        {
            string device = StartRunner.NewDevice();
            string first = Run(device, "flash LoginToFacebook\nanswer Continue\nanswer Post\nflash InviteFacebook\nanswer Send 3001 3002\nwait 1\npause\nquit\n");
            At(first, "flash> UpdateCurrency(300|0)", At(first, "flash> UpdateCurrency(250|0)"));

            // Logged in, install posted, the same friends invited: nothing is paid or posted again, and the options show the login.
            string second = Run(device, "flash LoginToFacebook\nanswer Continue\nflash InviteFacebook\nanswer Send 3001 3002\nwait 1\nflash SetOptionsPanel popup false\nquit\n");
            Assert.DoesNotContain("gold added!", second);
            Assert.DoesNotContain("I just installed", second);
            At(second, "flash> SetFacebookStatus(true, true)");
        }

        [Fact]
        public void TheBackKeyInTheFlashMenuAsksOnceTheFlashTutorialIsSkippedAndOnOkQuits()
        {
            // A new player: the back key asks nothing while the Flash tutorial is under way.
            string first = Run(StartRunner.NewDevice(), "key Escape\nframes 7\nquit\n");
            Assert.DoesNotContain("Close the application?", first);
            Assert.Contains("> frames 7", first);

            // The Flash tutorial skipped: the shared back key reads it from the user store.
            string device = StartRunner.NewDevice();
            string output = Run(device, "flash SkipTutorial\nanswer OK\nflash OnTransitionInEnd\nwait 1\nflash OnTransitionOutStart\nflash OnTransitionOutEnd\n"
                + "key Escape\nanswer OK\nframes 7\nquit\n");

            Assert.Contains("NativeDialogs: \"Quit\": Close the application? [OK] [Cancel]", output);
            Assert.DoesNotContain("> frames 7", output);
            Assert.Equal("True", StartRunner.Pref(device, "TutorialComplete"));
        }
    }
}
