using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.StartRunner;

namespace Game.Tests
{
    /// <summary>
    /// Rewards, goals, level-up, tutorial and welcome from the start, in the NGUI game and the Flash menu,
    /// and the rules they rest on.
    /// </summary>
    public class RewardTests
    {
        private const string Launch = "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n";
        private const string Offline = "127.0.0.1:1";

        /// <summary>Into the first spider's habitat, where the crate is revealed and its goal card shows every reward.</summary>
        private const string Reveal = Launch + "tap MexicanRedkneePolaroid\nwait 5\ntap Crate\nwait 8\n"
            + "call GoalComplete ActivateRewards\nwait 1\ncall GoalComplete ActivateRewards\nwait 1\ncall GoalComplete ActivateRewards\nwait 1\n";

        /// <summary>The Flash main menu as the movie opens it.</summary>
        private const string FlashMenu = "wait 5\nflash SetMainMenuObject mainMenu\nflash RequestMainMenuInit\n";

        /// <summary>
        /// A device that has played before, its save changed as a later day would find it: the tutorial finished (it
        /// ends in AR) and the last prize taken some days ago with that streak.
        /// </summary>
        private static string ReturningPlayer(int daysSincePrize, int streak)
        {
            string device = StartRunner.NewDevice();
            StartRunner.Run(device, Launch + "quit\n", "--server", Offline);
            EditPrefs(device, new Dictionary<string, string>
            {
                { "TutorialComplete", "s:True" },
                { "LastRewardString", "s:" + DateTime.Today.AddDays(-daysSincePrize) },
                { "RewardMultiplier", "i:" + streak },
            });
            return device;
        }

        private static void EditPrefs(string device, Dictionary<string, string> values)
        {
            string file = Path.Combine(device, "PlayerPrefs.json");
            JsonObject prefs = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            foreach (KeyValuePair<string, string> value in values) prefs[value.Key] = value.Value;
            File.WriteAllText(file, prefs.ToJsonString());
        }

        /// <summary>The gold of the picked crate, as the popup first tells it.</summary>
        private static int PrizeWon(string output)
        {
            Match won = Regex.Match(output, @"DailyReward/Main/Description: You won (\d+) gold!");
            Assert.True(won.Success, "no prize was won");
            return int.Parse(won.Groups[1].Value);
        }

        private const string PickACrate = "tap DailyPrizeCrate2\nwait 5\ncall DailyPopup StopPopup\nwait 2\n";

        [Fact]
        public void OnALaterDayTheDailyPrizePaysThePickedCrateTimesTheStreakOncePerDay()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = ReturningPlayer(1, 1);
                int coins = int.Parse(StartRunner.Pref(device, "Coins"));

                string output = StartRunner.Run(device, Launch + PickACrate + "quit\n", "--server", server.Address);

                // Welcome back, the prize popup with tomorrow's streak reminder, the three crates' prizes.
                int popup = At(output, "label UI Root/UI/DailyPopup/DailyReward/Main/Header: Welcome Back!");
                At(output, "[Notification] scheduled #100 \"DailyStreakNotification\" at " + DateTime.Today.AddDays(1).ToString("yyyy-MM-dd") + " 20:00", popup);
                foreach (string card in new[] { "Prize1", "Prize2", "Prize3" })
                    At(output, "label UI Root/UI/DailyPopup/DailyReward/" + card + "/Card/PrizeText: ", popup);
                int paid = 2 * PrizeWon(output);
                At(output, "label UI Root/UI/CurrencyButton/CoinText: " + (coins + paid), popup);
                Assert.Equal((coins + paid).ToString(), StartRunner.Pref(device, "Coins"));
                Assert.Equal("2", StartRunner.Pref(device, "RewardMultiplier"));
                Assert.Equal(DateTime.Parse(StartRunner.Pref(device, "LastRewardString")), DateTime.Today);
                Assert.Equal(2, server.Document("User").GetProperty("RewardMultiplier").GetInt32());
                Assert.Equal(coins + paid, server.Document("User").GetProperty("Coins").GetInt32());

                // The same day again: no prize, the coins kept.
                string again = StartRunner.Run(device, Launch + "quit\n", "--server", server.Address);
                Assert.DoesNotContain("DailyPopup", again);
                Assert.Contains("label UI Root/UI/CurrencyButton/CoinText: " + (coins + paid), again);
            }
        }

        [Theory]
        [InlineData(3, 5, 1)]   // a day missed: the streak starts again
        [InlineData(1, 7, 7)]   // a week kept up: the multiplier stays at seven
        public void TheStreakRestartsAfterAMissedDayAndStopsAtSeven(int daysSincePrize, int streak, int expected)
        {
            string device = ReturningPlayer(daysSincePrize, streak);
            int coins = int.Parse(StartRunner.Pref(device, "Coins"));

            string output = StartRunner.Run(device, Launch + PickACrate + "quit\n", "--server", Offline);

            Assert.Equal(expected.ToString(), StartRunner.Pref(device, "RewardMultiplier"));
            Assert.Equal((coins + expected * PrizeWon(output)).ToString(), StartRunner.Pref(device, "Coins"));
        }

        [Fact]
        public void NoDailyPrizeIsOfferedBeforeTheTutorialIsFinished()
        {
            string device = StartRunner.NewDevice();
            StartRunner.Run(device, Launch + "quit\n", "--server", Offline);
            EditPrefs(device, new Dictionary<string, string> { { "LastRewardString", "s:" + DateTime.Today.AddDays(-1) } });

            string output = StartRunner.Run(device, Launch + "quit\n", "--server", Offline);

            Assert.Contains("label UI Root/MenuUI/WelcomeMessage/Title: Welcome!", output);
            Assert.DoesNotContain("DailyPopup", output);
        }

        [Fact]
        public void TheFlashPrizeGameShowsEachCratesPrizeAndPaysTheChosenOne()
        {
            string device = StartRunner.NewDevice();
            string output = StartRunner.Run(device, FlashMenu + "flash TriggerDailyPrizeGamePrefab prizePanel\nwait 1\ntap DailyPrizeCrate1\nwait 4\n"
                + "flash DailyPrizeUIClosed\nwait 1\nflash RequestStreakData streakWindow\nquit\n", "--scene", "mainMenu", "--server", Offline);

            // The chosen crate's prize first, then the other two, each at its crate; a first day pays it once.
            Match chosen = Regex.Match(output, @"flash> ShowPrize\(([0-9.]+)\|[0-9.]+\|(\d+)\|YES\)");
            Assert.True(chosen.Success, "the chosen crate's prize is not shown");
            Assert.Equal(2, Regex.Matches(output, @"flash> ShowPrize\([0-9.]+\|[0-9.]+\|\d+\|NO\)").Count);
            string gold = chosen.Groups[2].Value;
            int total = At(output, "flash> ShowPrizeTotal(" + gold + "|1)");
            At(output, "flash> UpdateCurrency(" + gold + "|0)", total);
            Assert.Equal(gold, StartRunner.Pref(device, "PlayerStats_Gold"));
            // Closed: back to the store with the menu bar; the streak window lists the week's rewards.
            At(output, "flash> OpenParchmentStore(Spiders)", total);
            At(output, "flash> Setup(gems, 5 gems, false)", total);
        }

        [Fact]
        public void TheQuestLogListsTheActiveGoals()
        {
            string output = StartRunner.Run(StartRunner.NewDevice(), Launch + "call QuestButton ButtonEvent_ShowQuestLog\nwait 2\nquit\n",
                "--server", Offline);

            int log = At(output, "label UI Root/UI/QuestsPopup/QuestLog/Header: Quest Log");
            At(output, "QuestLog/Grid/TileTemplate(Clone)/Label: Reveal your first creepy arachnid by tapping the crate to smash it open.", log);
            At(output, "QuestLog/Grid/TileTemplate(Clone)/Star: +250", log);
            At(output, "label UI Root/UI/QuestsPopup/UserStats/Level: Level 1:", log);
        }

        [Fact]
        public void TheRevealsGoalPaysItsRewardsLevelsUpAndTheTutorialMovesOnToNaming()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = StartRunner.NewDevice();
                string output = StartRunner.Run(device, Reveal + "call GoalCompletePopup StopPopup\nwait 3\ncall LevelUpPopup StopPopup\nwait 3\n"
                    // The app going to the background saves to the cloud.
                    + "tap CardBacking\nwait 2\nanswer OK Fang\nwait 3\npause\nwait 2\nresume\nquit\n", "--server", server.Address);

                // The goal card, then the level-up page with its rewards one after another.
                int goal = At(output, "[GoalSystem] Goal complete: TUT-RevealFirstSpider");
                At(output, "[GoalSystem] Goal activated: TUT-NameSpider", goal);
                At(output, "label UI Root/UI/GoalPopup/GoalComplete/StarText: +250", goal);
                int level = At(output, "label UI Root/UI/LevelUpPopup/LevelUp/Level: Level 2", goal);
                At(output, "label UI Root/UI/LevelUpPopup/LevelUp/NewRank: NEW RANK: Arachnid Amateur Grade 2", level);
                At(output, "label UI Root/UI/LevelUpPopup/LevelUp/GoldExtras/Text: +100 Gold", level);
                // Closing it moves the tutorial on: the card asks for a name; tapping it opens the name prompt.
                int naming = At(output, "label UI Root/UI/TutorialPopup/TutorialText: Give your new spider a name!", level);
                int prompt = At(output, "NativeDialogs: prompt \"Name your Mexican Redknee Tarantula\"", naming);
                At(output, "label UI Root/UI/TutorialPopup/TutorialText: Tap and drag on the screen to play with your spider.", prompt);
                At(output, "[GoalSystem] Goal complete: TUT-NameSpider", prompt);

                // 350 + 100 (goal) + 100 (level 2) + 100 (naming); 250 + 200 stars; 1 + 1 gem.
                Assert.Equal("2", StartRunner.Pref(device, "Level"));
                Assert.Equal("450", StartRunner.Pref(device, "Exp"));
                Assert.Equal("650", StartRunner.Pref(device, "Coins"));
                Assert.Equal("2", StartRunner.Pref(device, "Gems"));
                Assert.Equal("2", StartRunner.Pref(device, "GoalsCompleted"));
                string goals = StartRunner.Pref(device, "GoalDataXML");
                Assert.Matches(@"<completedGoals>\s*<string>TUT-RevealFirstSpider</string>\s*<string>TUT-NameSpider</string>", goals);
                Assert.Contains("<string>TUT-Interact</string>", goals);
                // Early unlock of a locked spider costs 3 gems a level short of it: Rio Grande Gold (level 3) now 3.
                Assert.Contains("\"m_UnlockPrice\":3,", StartRunner.Pref(device, "RioGrandeGold"));
                JsonElement cloud = server.Document("User");
                Assert.Equal(2, cloud.GetProperty("Level").GetInt32());
                Assert.Equal(2, cloud.GetProperty("GoalsCompleted").GetInt32());
            }
        }

        [Fact]
        public void AGoalTheFlashMovieReportsPaysItsRewardsAndShowsTheLevelUp()
        {
            string device = StartRunner.NewDevice();
            string output = StartRunner.Run(device, FlashMenu + "flash MenuBarButtonPressed Quest\nflash RequestQuestData questPanel\n"
                + "flash PopupClosed QuestPanel\nflash SetGoalObjective OPEN_CRATE 1\nwait 2\nflash PopupClosed GoalPopup\nflash PopupClosed LevelUp\nwait 1\nquit\n",
                "--scene", "mainMenu", "--server", Offline);

            // The quest panel opens and is given the active goals.
            int quests = At(output, "flash> SetupGoalMenu()");
            At(output, "flash> ProcessGoalData(Reveal your first creepy arachnid by tapping the crate to smash it open.~250~100~0~active|", quests);
            At(output, "Popup closed. Type: QuestPanel", quests);
            // The movie's report completes the goal: level 2, its gold, its card, the next goal.
            int goal = At(output, "[GoalSystem] Goal complete: TUT-RevealFirstSpider", quests);
            At(output, "flash> TriggerPopup(LevelUp|2)", goal);
            At(output, "flash> UpdateCurrency(100|0)", goal);
            At(output, "flash> TriggerPopup(GoalPopup|Reveal your first creepy arachnid by tapping the crate to smash it open.|100|0|250)", goal);
            At(output, "[GoalSystem] Goal activated: TUT-NameSpider", goal);
            At(output, "Popup closed. Type: LevelUp", goal);
            Assert.Equal("2", StartRunner.Pref(device, "PlayerStats_Level"));
            Assert.Equal("250", StartRunner.Pref(device, "PlayerStats_XP"));
            Assert.Equal("1", StartRunner.Pref(device, "PlayerStats_Goals"));
        }

        [Fact]
        public void SkippingTheFlashTutorialCompletesItsGoalsAndRaisesThePlayer()
        {
            string device = StartRunner.NewDevice();
            string output = StartRunner.Run(device, FlashMenu + "flash TutorialProgression\nflash SkipTutorial\nanswer OK\nwait 2\nflash RequestMainMenuInit\nquit\n",
                "--scene", "mainMenu", "--server", Offline);

            At(output, "flash> IsTutorialComplete(NO)");
            int progress = At(output, "> flash TutorialProgression");
            At(output, "flash> ShowHand(0)", progress);
            int asked = At(output, "NativeDialogs: \"Skip Tutorial\"", progress);
            int skipped = At(output, "Tutorial Skip Complete.", asked);
            At(output, "[GoalSystem] Goal complete: TUT-Complete \"Complete tutorial\"", asked);
            At(output, "flash> UpdateExperienceLevel(6|0|1500)", asked);
            At(output, "flash> IsTutorialComplete(YES)", skipped);
            Assert.Equal("6", StartRunner.Pref(device, "PlayerStats_Level"));
        }

        [Fact]
        public void TheFlashTutorialsStepsShowTheirTextAndStartOnceTheirPopupCloses()
        {
            string output = StartRunner.Run(StartRunner.NewDevice(), FlashMenu + "flash OnTransitionOutStart\nflash OnTransitionOutEnd\n"
                + "flash WelcomeScreenComplete\nflash SetSpiderPageOpen\nwait 1\nflash SetNoPopupOnScreen\nwait 1\n"
                + "flash SetSpider MexicanRedknee\nflash LoadLevelByName SpiderUnlock\nflash OnTransitionInEnd\nwait 1\nflash OnTransitionOutStart\n"
                + "flash OnTransitionOutEnd\nwait 1\nflash TutorialProgression\nwait 1\nflash SetNoPopupOnScreen\nwait 1\nflash SetSpecialTrigger 1\nwait 1\nquit\n",
                "--scene", "mainMenu", "--server", Offline);

            // The spider store open after the welcome: the first step's text, and once it is closed the hand on the crate.
            int first = At(output, "flash> TriggerPopup(TutorialPopup|A mysterious crate has been delivered to your spider store. Tap it to take it to its habitat.)");
            At(output, "flash> SetHand(4)", At(output, "> flash SetNoPopupOnScreen", first));
            // In the habitat the movie moves on to the naming step: its text, then its goal, and its box closed opens the prompt.
            int naming = At(output, "flash> TriggerPopup(TutorialPopup|Your new spider needs a name. Close this box and give it one.)");
            int goal = At(output, "[GoalSystem] Goal activated: TUT-NameSpider", At(output, "> flash SetNoPopupOnScreen", naming));
            At(output, "NativeDialogs: prompt \"Name your Mexican Redknee\"", goal);
        }

        [Fact]
        public void TheFlashWelcomeScreenShowsAMessageThenOpensTheStore()
        {
            string output = StartRunner.Run(StartRunner.NewDevice(), FlashMenu + "flash TriggerWelcomeScreen\nflash WelcomeScreenComplete\nquit\n",
                "--scene", "mainMenu", "--server", Offline);

            int welcome = At(output, "flash> TriggerWelcomeScreen(normal|Welcome!|A mysterious crate has been delivered. Let's see what's inside.)");
            At(output, "flash> OpenParchmentStore(Spiders)", welcome);
            At(output, "flash> SetMenuBarVisible(YES)", welcome);

            // A sheet that does not parse leaves no messages, so the screen gets the default welcome.
            MessagesDatabase.InitMessagesFromString("<ArrayOfWelcomeMessage><WelcomeMessage>");
            Assert.Equal("Welcome", MessagesDatabase.GetWelcomeMessage().title);
        }
    }
}
