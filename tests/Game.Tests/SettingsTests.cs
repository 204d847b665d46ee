using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Settings, the full reset, autosave and decay, navigation and the old cloud conflict,
    /// each run from the start.
    /// </summary>
    public class SettingsTests
    {
        private const string Offline = "127.0.0.1:1";

        /// <summary>The launch up to the roster (new player, tutorial).</summary>
        private const string Launch = "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n";

        /// <summary>Changes a device's PlayerPrefs value of that key (kept as "s:text").</summary>
        private static void SetPref(string device, string key, string from, string to)
        {
            string file = Path.Combine(device, "PlayerPrefs.json");
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"" + key + "\": \"" + from + "\"", "\"" + key + "\": \"" + to + "\""));
        }

        /// <summary>
        /// A player with an opened spider (the first crate smashed and the spider named Fluffy), who has since finished
        /// the tutorial.
        /// </summary>
        private static string PlayerPastTheTutorial()
        {
            string device = StartRunner.NewDevice();
            StartRunner.Run(device, Launch + "tap MexicanRedkneePolaroid\nwait 5\ntap Crate\nwait 8\ncall GoalComplete ActivateRewards\n"
                + "call GoalCompletePopup StopPopup\nwait 2\ncall CrateDeliveryController TriggerRename\nanswer Ok Fluffy\nwait 1\npause\nquit\n", "--server", Offline);
            SetPref(device, "TutorialComplete", "s:False", "s:True");
            return device;
        }

        /// <summary>That player, last on two hours ago.</summary>
        private static string PlayerAwayTwoHours()
        {
            string device = PlayerPastTheTutorial();
            string lastOn = StartRunner.Pref(device, "LastOnTimeString");
            DateTime away = DateTime.ParseExact(lastOn, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture).AddHours(-2);
            SetPref(device, "LastOnTimeString", "s:" + lastOn, "s:" + away.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            return device;
        }

        private static float SpiderValue(string device, string field)
        {
            return float.Parse(Regex.Match(StartRunner.Pref(device, "MexicanRedknee"), "\"" + field + "\":([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void NgSettingsSaveTheSlidersAndCopyTheIdAndTheNextLaunchShowsThem()
        {
            string device = StartRunner.NewDevice();
            string output = StartRunner.Run(device, Launch + "tap SETTINGS\nframes 3\nslide Music 0\nslide ChildLock 1\n"
                + "call SettingsPage ButtonEvent_CopyIDToClipboard\nquit\n", "--server", Offline);

            string id = StartRunner.Pref(device, "AnonymousIdentifier");
            Assert.Contains("label UI Root/MenuUI/SettingsPopup/Settings/FuzzNetID: ID: " + id, output);
            Assert.Contains("label UI Root/MenuUI/SettingsPopup/Settings/ChildLock/Description: Child lock is on.", output);
            Assert.Contains("UniClipboard: copied \"" + id + "\"", output);
            Assert.Equal("False", StartRunner.Pref(device, "MusicActive"));
            Assert.Equal("True", StartRunner.Pref(device, "ChildLockActive"));

            // A player past the tutorial keeps the choices (one still in it starts again from the defaults).
            SetPref(device, "TutorialComplete", "s:False", "s:True");
            string second = StartRunner.Run(device, Launch + "tap SETTINGS\nframes 3\nquit\n", "--server", Offline);

            Assert.Contains("label UI Root/MenuUI/SettingsPopup/Settings/ChildLock/Description: Child lock is on.", second);
            Assert.Equal("False", StartRunner.Pref(device, "MusicActive"));
        }

        [Fact]
        public void ReturningDecaysTheSpiderAndPauseAndTheBackKeySaveIt()
        {
            string device = PlayerAwayTwoHours();
            float played = float.Parse(StartRunner.Pref(device, "TotalTimePlayed"), CultureInfo.InvariantCulture);
            float humidity = SpiderValue(device, "m_Humidity");

            string output = StartRunner.Run(device, Launch + "pause\nresume\nkey Escape\nanswer OK\nframes 7\nquit\n", "--server", Offline);

            // Mood and health fall by the decay per minute (at the spider's temperature) over the time away.
            float perMinute = SpiderAttributeData.GetNewDecayMinute(25, new[] { 24, 28 });
            foreach (string field in new[] { "m_Mood", "m_Health" })
            {
                float minutes = (75 - SpiderValue(device, field)) / perMinute;
                Assert.InRange(minutes, 120f, 126f);
            }
            // Humidity falls by 100 over 36 hours less the degrees from the range's midpoint (one here).
            Assert.InRange((humidity - SpiderValue(device, "m_Humidity")) / (100f / (35 * 60)), 120f, 126f);
            Assert.True(float.Parse(StartRunner.Pref(device, "TotalTimePlayed"), CultureInfo.InvariantCulture) > played);
            Assert.Contains("[Notification] scheduled #1 \"SpiderCare_1\"", output);
            // The back key asks before quitting; OK saves and quits (the lines after it are not read).
            Assert.Contains("NativeDialogs: \"Quit\": Close the application? [OK] [Cancel]", output);
            Assert.DoesNotContain("> frames 7", output);
        }

        [Fact]
        public void TheBackKeyDuringTheTutorialAsksNothing()
        {
            string output = StartRunner.Run(StartRunner.NewDevice(), Launch + "key Escape\nframes 7\nquit\n", "--server", Offline);

            Assert.DoesNotContain("Close the application?", output);
            Assert.Contains("> frames 7", output);
        }

        [Fact]
        public void NgNavigationSwapsHabitatsAndGoesBackToTheRosterAndThroughTheStore()
        {
            string device = PlayerPastTheTutorial();
            // A second spider (bought, its crate smashed, named), then from its habitat: the swap bar's tile for Fluffy,
            // BACK to the roster, the store and BACK again.
            string output = StartRunner.Run(device, Launch + "tap BlueFangPolaroid\nwait 5\ntap Crate\nwait 8\ncall CrateDeliveryController TriggerRename\n"
                + "answer Ok Bluey\nwait 2\ntap Fluffy\nwait 5\npause\nresume\ntap BACK\nwait 5\ntap StoreButton\nwait 5\ntap BACK\nwait 5\n"
                + "tap MexicanRedkneePolaroid\nquit\n", "--server", Offline);

            int swapped = output.IndexOf("Init with bundle started.", output.IndexOf("> tap Fluffy"));
            Assert.True(swapped > 0, "the swap loads a habitat");
            Assert.Contains("SpiderCondition {Species=MexicanRedknee", output.Substring(swapped));
            int roster = output.IndexOf("label UI Root/MenuUI/RosterMenu/Grid/BlueFangPolaroid/Label: Bluey", output.IndexOf("> tap BACK"));
            Assert.True(roster > 0, "BACK shows the roster");
            int store = output.IndexOf("label UI Root/MenuUI/StoreMenu/Grid/Gems01/Quantity: x10", roster);
            Assert.True(store > 0, "the store button opens the store");
            Assert.Contains("[UI]Spider Clicked: FluffyOpened", output.Substring(store));
            // Each unload saved the spiders: Bluey is opened in the saved state.
            Assert.Contains("\"m_IsOpened\":true", StartRunner.Pref(device, "BlueFang"));
        }

        /// <summary>The movie's curtain callbacks around a scene change: closed, then open.</summary>
        private const string Curtains = "flash OnTransitionInStart\nflash OnTransitionInEnd\nwait 1\nflash OnTransitionOutStart\nflash OnTransitionOutEnd\n";

        [Fact]
        public void SfScenesChangeBehindTheCurtainsAndTheMovieShowsEachMenu()
        {
            string output = StartRunner.Run(StartRunner.NewDevice(), "wait 3\nflash OnTransitionOutStart\nflash OnTransitionOutEnd\n"
                + "flash SetSpider MexicanRedknee\nflash LoadLevelByName SpiderUnlock false\nflash LoadLevelByName ARScene false\n" + Curtains
                + "flash LoadLevelByName ARScene false\n" + Curtains + "flash MenuBarButtonPressed Back\nquit\n",
                "--scene", "mainMenu", "--server", Offline);

            // The curtains close on the main menu; a second change asked for meanwhile is ignored.
            int closing = output.IndexOf("flash> LoadNewMenu(SpiderUnlock)");
            Assert.True(closing > 0);
            int toAr = output.IndexOf("flash> LoadNewMenu(AR)");
            Assert.True(toAr > output.IndexOf("> flash OnTransitionOutEnd", closing), "the AR change waits for the curtains");
            // Behind closed curtains the habitat scene loads (its camera finds the movie already there), then its menu shows.
            int loaded = output.IndexOf("flash> SetLoadPercent(1)", closing);
            Assert.True(loaded > 0 && loaded < toAr);
            Assert.Contains("flash> AddMenuButton(Back)", output.Substring(loaded, toAr - loaded));
            Assert.DoesNotContain("CreateGameHud() running", output.Substring(loaded));
            // In AR, Back during the tutorial offers to skip it.
            Assert.Contains("flash> ShowTutorialSkipPopup(NO)", output.Substring(toAr));
        }

        [Fact]
        public void SfFullResetAsksFirstAndOnOkWipesGoalsTutorialAndPlayer()
        {
            string device = StartRunner.NewDevice();
            string output = StartRunner.Run(device, "wait 3\nflash OnTransitionOutStart\nflash OnTransitionOutEnd\nflash DebugBoostXP\n"
                + "flash DebugBoostGems\nflash RequestFullReset\nanswer Cancel\nflash RequestPlayerStatsData stats\n"
                + "flash RequestFullReset\nanswer OK\nflash RequestPlayerStatsData stats\nflash RequestQuestData quests\nflash SendXP\nquit\n",
                "--scene", "mainMenu", "--server", Offline);

            Assert.Contains("NativeDialogs: \"Reset\": Are you sure you want to reset all player data?", output);
            // Cancel keeps the level and the currency; OK starts the player over and saves the new player.
            int cancelled = output.IndexOf("> answer Cancel");
            int confirmed = output.IndexOf("> answer OK");
            Assert.Contains("flash> ProcessStatsData(3|Arachnid Amateur Grade 3|0|1|0 days 0 hours 0 mins.|500|50)", output.Substring(cancelled, confirmed - cancelled));
            string after = output.Substring(confirmed);
            Assert.Contains("Full Reset confirmed.", after);
            Assert.Contains("flash> ProcessStatsData(1|Arachnid Amateur Grade 1|0|0|0 days 0 hours 0 mins.|0|0)", after);
            Assert.Contains("flash> ProcessGoalData(Reveal your first creepy arachnid", after);
            Assert.Contains("flash> UpdateExperienceLevel(1|0|250)", after);
            Assert.Equal("1", StartRunner.Pref(device, "PlayerStats_Level"));
            Assert.Equal("0", StartRunner.Pref(device, "PlayerStats_Gold"));
            Assert.True(File.Exists(Path.Combine(device, "1.2.1", "GoalData_0.xml")), "the reset saves the fresh data");
        }

        /// <summary>
        /// A device whose Scaleform run signed in to Google Play and saved (the full reset saves through the legacy save
        /// code, which uploads to the player's Google Play save), then had the app reinstalled: its data is gone but the
        /// account's saves stay, and the new install has its own file key. Returns the first install's key and the new one.
        /// </summary>
        private static int[] UploadThenReinstall(string device)
        {
            StartRunner.Run(device, "wait 3\nflash MenuBarButtonPressed googlePlay\nflash RequestFullReset\nanswer OK\nquit\n",
                "--scene", "mainMenu", "--server", Offline);
            int oldKey = int.Parse(StartRunner.Pref(device, "Guard"));
            int newKey = oldKey % 254 + 1;
            foreach (string entry in Directory.GetFileSystemEntries(device))
                if (Path.GetFileName(entry) != "PlayGameServices")
                {
                    if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
                }
            File.WriteAllText(Path.Combine(device, "PlayerPrefs.json"), "{ \"Guard\": \"i:" + newKey + "\" }");
            return new[] { oldKey, newKey };
        }

        [Theory]
        [InlineData("ButtonEvent_CloudDataButton", true)]
        [InlineData("ButtonEvent_LocalDataButton", false)]
        public void AnOldGooglePlaySaveBesideALocalSaveIsOfferedAndTheChoiceApplies(string button, bool cloud)
        {
            string device = StartRunner.NewDevice();
            int[] keys = UploadThenReinstall(device);
            // The new install saved on its own (offline, not signed in), an hour before this launch.
            StartRunner.Run(device, "wait 3\nflash RequestFullReset\nanswer OK\nquit\n", "--scene", "mainMenu", "--server", Offline);
            string saved = StartRunner.Pref(device, "localTimeStamp");
            string earlier = DateTime.ParseExact(saved, "dd/MM/yyyy H:mm:ss", CultureInfo.InvariantCulture).AddHours(-1)
                .ToString("dd/MM/yyyy H:mm:ss", CultureInfo.InvariantCulture);
            SetPref(device, "localTimeStamp", "s:" + saved, "s:" + earlier);

            string output = StartRunner.Run(device, "wait 5\ncall OldCloudConflictPopup " + button + "\nwait 3\nquit\n", "--server", Offline);

            Assert.Contains("label UI Root/UI/OldCloudConflictPopup/Header: Save Conflict", output);
            Assert.Contains("label UI Root/UI/OldCloudConflictPopup/CloudGrid/DataItemTemplate(Clone)/DataText", output);
            Assert.Contains("label UI Root/MenuUI/WelcomeMessage/Title: Welcome!", output.Substring(output.IndexOf("> call OldCloudConflictPopup")));
            // Taking the cloud save takes its file key as well; the launch checks the Google save only once.
            Assert.Equal((cloud ? keys[0] : keys[1]).ToString(), StartRunner.Pref(device, "Guard"));
            Assert.Equal("True", StartRunner.Pref(device, "AttemptedGoogleLoad"));
        }

        [Fact]
        public void AnOldGooglePlaySaveLoadsWithoutAskingOnADeviceWithNoSave()
        {
            string device = StartRunner.NewDevice();
            int[] keys = UploadThenReinstall(device);

            string output = StartRunner.Run(device, "wait 5\nquit\n", "--server", Offline);

            Assert.Contains("[IntroVideo]Data hase been loaded from the cloud.", output);
            Assert.Contains("No local data so defaulting to cloud data", output);
            Assert.DoesNotContain("label UI Root/UI/OldCloudConflictPopup", output);
            Assert.Equal(keys[0].ToString(), StartRunner.Pref(device, "Guard"));
        }

        [Fact]
        public void SfOptionsPanelShowsTheMuteChildLockAndQualityChoices()
        {
            string output = StartRunner.Run(StartRunner.NewDevice(), "wait 3\nflash MenuBarButtonPressed Settings\nflash SetOptionsPanel popup false\n"
                + "flash SetMuteFlag true\nflash SetChildLock true\nflash SetHighQuality false\nflash RequestMainSettings\nquit\n",
                "--scene", "mainMenu", "--server", Offline);

            int opened = output.IndexOf("flash> ShowSettingsPopup(NO)");
            Assert.True(opened >= 0);
            int shown = output.IndexOf("flash> SetMuteState(false)", opened);
            Assert.True(shown > 0);
            // The quality override makes PhoneOptimizer treat the device as slow; the panel shows the new choices.
            int again = output.IndexOf("Slow device detect: True    override? 1", shown);
            Assert.True(again > 0);
            Assert.Contains("flash> SetHighQualityState(false)", output.Substring(again));
            Assert.Contains("flash> SetChildLockState(true)", output.Substring(again));
            Assert.Contains("flash> SetMuteState(true)", output.Substring(again));
        }
    }
}
