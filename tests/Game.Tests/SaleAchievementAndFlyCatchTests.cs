using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Xunit;
using static Game.Tests.StartRunner;

namespace Game.Tests
{
    /// <summary>
    /// From the start: the Flash flow's item advert, the adult spider's achievement and the toy spider's fly catch.
    /// </summary>
    public class SaleAchievementAndFlyCatchTests
    {
        private const string Offline = "127.0.0.1:1";

        // Store -------------------------------------------------------------------------------------------------

        [Fact]
        public void AnActiveSaleShowsTheAdvertAfterTheWelcomeScreenAndItsButtonBuysTheSpiderForGems()
        {
            using (ServerRunner server = new ServerRunner())
            {
                // Past the tutorial (its own skip); the welcome screen closes while the server's sales are active.
                Dictionary<string, string> paid = new Dictionary<string, string>
                {
                    ["DOTNET_STARTUP_HOOKS"] = typeof(SaleAchievementAndFlyCatchTests).Assembly.Location,
                    [StartupHook.PaidProducts] = "rss_gems_02",
                };
                string output = StartRunner.Run(StartRunner.NewDevice(), "wait 3\nflash SetMainMenuObject menu\nflash RequestMainMenuInit\n"
                    + "flash SkipTutorial\nanswer OK\nwait 5\nflash TriggerWelcomeScreen\nflash WelcomeScreenComplete\nwait 1\n"
                    + "flash AdvertPurchaseRequested\nflash MakeStorePurchase GemBundle3 false\nwait 1\nflash AdvertPurchaseRequested\nquit\n",
                    paid, "--scene", "mainMenu", "--server", server.Address);

                int advert = At(output, "flash> TriggerAdvertScreen(normal|Robot|Meet the Robot spider, now in the spider store.|80|NO|YES|Robot)",
                    At(output, "> flash WelcomeScreenComplete"));
                // Without gems the button is refused and the currency store opens; with the 110 gems bought it buys the Robot.
                int refused = At(output, "flash> OpenParchmentStore(Gold)", At(output, "Purchase attempt for advert for : SPIDER:Robot", advert));
                int gems = At(output, "flash> UpdateCurrency(400|112)", refused);
                int bought = At(output, "[Flurry] logEvent Advert Spider Purchased {Species=Robot}", At(output, "flash> UpdateCurrency(400|32)", gems));
                At(output, "flash> CloseWelcomeScreen()", bought);
            }
        }

        // Toy-box scan ------------------------------------------------------------------------------------------

        [Fact]
        public void AFlyTheToySpiderWebsIsReeledInEatenAndScored()
        {
            // The Flash menu to AR with the toy spider; its box opened, the first wave started.
            string output = StartRunner.Run(StartRunner.NewDevice(), "wait 5\nflash SetMainMenuObject mainMenu\nflash RequestMainMenuInit\n"
                + "flash SetSpider ToySpider\nflash GotoAR\nflash OnTransitionInEnd\nwait 1\nflash LeaveARTutorial\nwait 1\n"
                + "flash OnTransitionOutStart\nflash OnTransitionOutEnd\nflash RequestARInit\nwait 1\ntap TRUBox\nwait 5\n"
                + "flash TRUStartGame\nflash TRUStartWave\nwait 1\n"
                // Taps on a circling fly until one passes behind the spider within its range, then taps on the spider.
                + string.Concat(System.Linq.Enumerable.Repeat("tap TRUFly(Clone)\nwait 1\n", 10)) + "tap TRUSpider\nwait 1\ntap TRUSpider\nwait 40\nquit\n",
                "--scene", "mainMenu", "--server", Offline);

            int caught = At(output, "Flyer captured", At(output, "ShootWeb called"));
            int eaten = At(output, "SCORE", At(output, "Spider tap", caught));
            int scored = At(output, "flash> UpdateTRUData(100)", At(output, "New high score set to: 100", eaten));
            // The wave runs out: one fly caught on wave 1, 100 points, a new high score of 100.
            At(output, "flash> TriggerPopup(tru|1|0|1|100|100|YES)", At(output, "high score is: 100", scored));
        }

        // Achievements ------------------------------------------------------------------------------------------

        /// <summary>The spider's stats card: growth sped up for gems, then the molt started.</summary>
        private const string Molt = "call SpiderAttributeGrid ButtonEvent_GrowthLevel\nwait 1\ncall GrowthLevel SpeedGrowSpider\nwait 1\n"
            + "call GrowthLevel MoltNowButton\n";

        [Fact]
        public void MoltingTheSpiderToAnAdultReportsTheRaiseSpiderAchievementWhenItsCrateOpens()
        {
            // A player who named the first spider, then finished the tutorial, with 35 gems (10 and 25 for the two speed-ups).
            string device = StartRunner.NewDevice();
            StartRunner.Run(device, "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\ntap MexicanRedkneePolaroid\nwait 5\n"
                + "tap Crate\nwait 8\n" + string.Concat(System.Linq.Enumerable.Repeat("call GoalComplete ActivateRewards\n", 3))
                + "call GoalCompletePopup StopPopup\nwait 3\ncall LevelUpPopup StopPopup\nwait 3\ntap CardBacking\nanswer Ok Fluffy\nwait 1\nquit\n", "--server", Offline);
            string file = Path.Combine(device, "PlayerPrefs.json");
            var prefs = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
            foreach (string key in new[] { "TutorialComplete", "GotToSecondSpider", "ARTutorialComplete", "ConditionTutorialComplete" })
                prefs[key] = "s:True";
            prefs["Gems"] = "i:35";
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));

            // Spiderling to juvenile (a 22.5 minute molt), then juvenile to adult (30 minutes); each crate opened by a tap.
            string output = StartRunner.Run(device, "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n"
                + "tap MexicanRedkneePolaroid\nwait 3\n" + Molt + "wait 1360\ntap Crate\nwait 8\ncall GoalComplete ActivateRewards\n"
                + "call GoalCompletePopup StopPopup\nwait 3\n" + Molt + "wait 1810\ntap Crate\nwait 8\nquit\n", "--server", Offline);

            int juvenile = At(output, "MOLTING HAS ENDED.");
            int adult = At(output, "MOLTING HAS ENDED.", At(output, "Goal complete: MoltJuvenile-MexicanRedknee", juvenile));
            // Only the adult's crate reports it.
            Assert.True(output.IndexOf("ACHIEVEMENT_ID_RAISE_SPIDER", StringComparison.Ordinal) > adult);
            At(output, "[PlayGamesPlatform] ReportProgress(ACHIEVEMENT_ID_RAISE_SPIDER, 100): now 100% (unlocked)", adult);
            Assert.Contains("\"ACHIEVEMENT_ID_RAISE_SPIDER\":100", File.ReadAllText(Path.Combine(device, "PlayGamesPlatform.json")));
            using (JsonDocument spider = JsonDocument.Parse(StartRunner.Pref(device, "MexicanRedknee")))
                Assert.Equal(3, spider.RootElement.GetProperty("m_CurrentLifeStage").GetInt32());
        }
    }
}
