using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.StartRunner;

namespace Game.Tests
{
    /// <summary>The launch from the start, with the server stand-in, and the rules it rests on.</summary>
    public class LaunchTests
    {
        private const string Launch = "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n";

        [Fact]
        public void LaunchRunsToTheRosterAndUploadsTheCloudKeys()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string output = StartRunner.Run(StartRunner.NewDevice(), Launch + "quit\n", "--server", server.Address);

                // Intro video, sign-in, connect and sync, goals, then the roster with the first spider and the coins.
                int video = At(output, "Handheld.PlayFullScreenMovie: IntroVideo.mp4");
                int signIn = At(output, "Social login success so connecting cloud save up to it.", video);
                int synced = At(output, "[IntroVideo]Sync complete so can beging load into game.", signIn);
                int goals = At(output, "[GoalSystem] Loaded", synced);
                int coins = At(output, "label UI Root/UI/CurrencyButton/CoinText: 350", goals);
                At(output, "label UI Root/MenuUI/RosterMenu/Grid/MexicanRedkneePolaroid/Label: Mexican Redknee", coins);
                Assert.Contains("label UI Root/MenuUI/RosterMenu/Grid/BlueFangPolaroid/PriceTag/Text: 336", output);
                // The sync the roster starts puts the keys User wrote in the cloud document.
                Assert.Equal(350, server.Document("User").GetProperty("Coins").GetInt32());
                Assert.Contains("m_StoreIndex", server.Document("User").GetProperty("MexicanRedknee").GetString());
            }
        }

        [Fact]
        public void ARelaunchBeforeTheSecondSpiderReadsTheSaveThenStartsTheTutorialAgain()
        {
            string device = StartRunner.NewDevice();
            string first = StartRunner.Run(device, Launch + "tap BlueFangPolaroid\nframes 5\nquit\n", "--server", "127.0.0.1:1");
            string identifier = Regex.Match(first, @"Post social login attempt AnonymousIdentifier = (\S+)").Groups[1].Value;

            string second = StartRunner.Run(device, "wait 5\nquit\n", "--server", "127.0.0.1:1");

            // The saved state comes back (this device's identity, the coins left after the purchase); then the
            // player, who left the tutorial before the second spider, starts it again with the starting coins.
            At(second, "AnonymousIdentifier = " + identifier);
            int saved = At(second, "label UI Root/UI/CurrencyButton/CoinText: 14");
            At(second, "label UI Root/UI/CurrencyButton/CoinText: 350", saved);
        }
    }
}
