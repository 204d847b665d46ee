using System.Globalization;
using Xunit;

namespace Game.Tests
{
    /// <summary>The save and sync jobs (and the launch offline), each run from the start against the server stand-in.</summary>
    public class CloudSaveTests
    {
        /// <summary>The launch up to the roster: intro, sign-in, connect, sync, the first-load welcome, continue.</summary>
        private const string Launch = "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n";

        /// <summary>The launch, taking the downloaded data when the cloud save popup offers it.</summary>
        private const string LaunchAndUpdate = Launch + "call CloudSyncPopup ButtonEvent_DismissedCallback\nwait 3\n";

        /// <summary>
        /// Parses with the invariant culture, so a saved "12.5" reads as 12.5 even where the
        /// machine's culture writes decimals with a comma.
        /// </summary>
        private static float TimePlayed(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

        /// <summary>
        /// Runs once per conflict choice; each run must end with the chosen copy on the server.
        /// </summary>
        [Theory]
        [InlineData("ButtonEvent_UseLocalCallback")]
        [InlineData("ButtonEvent_UseCloudCallback")]
        public void BothDevicesChangedShowsTheConflictAndTheChoiceWins(string choice)
        {
            using (ServerRunner server = new ServerRunner())
            {
                string phone = StartRunner.NewDevice(), tablet = StartRunner.NewDevice();
                // The offline address is the one the no-server test shows failing, so the phone's
                // later play cannot sync.
                string online = server.Address, offline = "127.0.0.1:1";
                // Both devices first launch online against the same server, before their saves
                // diverge.
                StartRunner.Run(phone, LaunchAndUpdate + "quit\n", "--server", online);
                StartRunner.Run(tablet, LaunchAndUpdate + "quit\n", "--server", online);
                // The phone plays offline (its save stays local); the tablet plays longer and syncs.
                StartRunner.Run(phone, LaunchAndUpdate + "wait 20\npause\nresume\nwait 61\nquit\n", "--server", offline);
                StartRunner.Run(tablet, LaunchAndUpdate + "wait 130\nquit\n", "--server", online);
                float phoneTime = TimePlayed(StartRunner.Pref(phone, "TotalTimePlayed"));
                float tabletTime = server.Document("User").GetProperty("TotalTimePlayed").GetSingle();
                // The two times must differ, or the closing asserts could not tell which copy was
                // kept.
                Assert.NotEqual(phoneTime, tabletTime);

                // Taking the cloud copy offers it to load once the roster is up.
                string after = choice == "ButtonEvent_UseLocalCallback" ? "wait 3\n" : Launch;
                // A fresh launch on the phone, now online, meets both changed copies; the choice
                // is made on the popup that launch raises.
                string output = StartRunner.Run(phone, "wait 5\ncall CloudConflictPopup " + choice + "\n" + after + "quit\n", "--server", online);

                Assert.Contains("label UI Root/UI/CloudConflictPopup", output);
                // Read after the phone's run, so it shows what the choice left on the server.
                float cloudTime = server.Document("User").GetProperty("TotalTimePlayed").GetSingle();
                if (choice == "ButtonEvent_UseLocalCallback")
                    Assert.Equal(phoneTime, cloudTime);
                else
                {
                    // The cloud copy stays.
                    Assert.Equal(tabletTime, cloudTime);
                    Assert.Contains("label UI Root/UI/CloudSyncPopup", output);
                }
            }
        }

        [Fact]
        public void SecondDeviceAppliesTheDownloadThroughTheCloudSyncPopup()
        {
            string state;
            using (ServerRunner server = new ServerRunner())
            {
                StartRunner.Run(StartRunner.NewDevice(), Launch + "quit\n", "--server", server.Address);
                // The state directory outlives this server and seeds the next one, so the account
                // written here is still there.
                state = server.StateDir;
            }
            // The first device has since finished the tutorial and earned coins.
            ServerRunner.EditAccount(state, json => json.Replace("\"TutorialComplete\": false", "\"TutorialComplete\": true").Replace("\"Coins\": 350", "\"Coins\": 1234"));
            using (ServerRunner server = new ServerRunner(state))
            {
                string tablet = StartRunner.NewDevice();
                string output = StartRunner.Run(tablet, Launch + "call CloudSyncPopup ButtonEvent_DismissedCallback\nwait 1\nquit\n", "--server", server.Address);

                Assert.Contains("label UI Root/UI/CloudSyncPopup/Description", output);
                // 1234 can only come from the edited cloud copy, so the download was applied.
                Assert.Equal("1234", StartRunner.Pref(tablet, "Coins"));
            }
        }

        [Fact]
        public void ADownloadMadePastTheSecondSpiderCompletesTheFirstSpidersTutorialGoals()
        {
            string state;
            using (ServerRunner server = new ServerRunner())
            {
                StartRunner.Run(StartRunner.NewDevice(), Launch + "quit\n", "--server", server.Address);
                state = server.StateDir;
            }
            // The first device has since bought the second spider, mid-tutorial.
            ServerRunner.EditAccount(state, json => json.Replace("\"GotToSecondSpider\": false", "\"GotToSecondSpider\": true"));
            using (ServerRunner server = new ServerRunner(state))
            {
                string output = StartRunner.Run(StartRunner.NewDevice(), LaunchAndUpdate + "quit\n", "--server", server.Address);

                // Each search is given the position found before it, so the goals must appear in
                // this order.
                int named = StartRunner.At(output, "[GoalSystem] Goal complete: TUT-NameSpider", StartRunner.At(output, "[GoalSystem] Goal complete: TUT-RevealFirstSpider"));
                StartRunner.At(output, "[GoalSystem] Goal activated: TUT-RevealSecondSpider", StartRunner.At(output, "[GoalSystem] Goal complete: TUT-BuySecondSpider", named));
            }
        }

        [Fact]
        public void ANewerCloudDocumentAsksForAClientUpdate()
        {
            string state;
            using (ServerRunner server = new ServerRunner())
            {
                StartRunner.Run(StartRunner.NewDevice(), Launch + "quit\n", "--server", server.Address);
                state = server.StateDir;
            }
            // A newer client (data structure version 2) has written the document since.
            ServerRunner.EditAccount(state, json => json.Replace("\"DataStructureVersion\": 1", "\"DataStructureVersion\": 2"));
            using (ServerRunner server = new ServerRunner(state))
            {
                string output = StartRunner.Run(StartRunner.NewDevice(), Launch + "call ClientUpdatePopup ButtonEvent_UpdateCallback\nquit\n", "--server", server.Address);

                Assert.Contains("label UI Root/UI/ClientUpdatePopup", output);
                // Only the store scheme is checked, not the full address.
                Assert.Contains("Application.OpenURL: market://", output);
            }
        }

        [Fact]
        public void WithNoServerTheSyncReportsItsErrorAndTheGameGoesOn()
        {
            // Nothing answers on port 1 of the loopback address, so the sync fails at the network.
            string output = StartRunner.Run(StartRunner.NewDevice(), Launch + "quit\n", "--server", "127.0.0.1:1");

            Assert.Contains("Cloud sync failed (FuzzNetNetworkAccessError)", output);
            // The tutorial text still appears, so the failed sync does not stop the launch.
            Assert.Contains("label UI Root/UI/TutorialPopup/TutorialText", output);
        }
    }
}
