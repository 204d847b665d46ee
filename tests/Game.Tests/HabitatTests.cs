using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.StartRunner;

namespace Game.Tests
{
    /// <summary>Spider care in the habitat from the start, and the rules they rest on.</summary>
    public class HabitatTests
    {
        private const string Offline = "127.0.0.1:1";

        /// <summary>A new player's launch, the first spider's crate opened, its goal and level-up cards closed, the
        /// tutorial's card asking for the name.</summary>
        private const string FirstSpider =
            "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\ntap MexicanRedkneePolaroid\nwait 5\ntap Crate\nwait 8\n" +
            "call GoalComplete ActivateRewards\ncall GoalComplete ActivateRewards\ncall GoalComplete ActivateRewards\n" +
            "call GoalCompletePopup StopPopup\nwait 3\ncall LevelUpPopup StopPopup\nwait 3\ntap CardBacking\n";

        /// <summary>A relaunch of a saved player into the first spider's habitat.</summary>
        internal const string ToHabitat = "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\ntap MexicanRedkneePolaroid\nwait 3\n";

        private static readonly Lazy<string> s_Keeper = new Lazy<string>(() =>
        {
            string device = StartRunner.NewDevice();
            StartRunner.Run(device, FirstSpider + "answer Ok Fluffy\nwait 1\nquit\n", "--server", Offline);
            return device;
        });

        /// <summary>
        /// A device whose player named the first spider and has since finished the tutorial (the care jobs that
        /// pay out in mood and XP only do so after it), with the gems given and the first spider's saved data changed
        /// as asked (the habitat's first entry then pays the level-up to level 5: 600 coins and 3 gems).
        /// </summary>
        internal static string Keeper(int gems, Action<JsonObject> spider = null)
        {
            string device = StartRunner.NewDevice();
            File.Copy(Path.Combine(s_Keeper.Value, "PlayerPrefs.json"), Path.Combine(device, "PlayerPrefs.json"));
            EditPrefs(device, prefs =>
            {
                foreach (string key in new[] { "TutorialComplete", "GotToSecondSpider", "ARTutorialComplete", "ConditionTutorialComplete" })
                    prefs[key] = "s:True";
                prefs["Gems"] = "i:" + gems;
                if (spider == null) return;
                JsonObject data = JsonNode.Parse(prefs["MexicanRedknee"].GetValue<string>().Substring(2)).AsObject();
                spider(data);
                prefs["MexicanRedknee"] = "s:" + data.ToJsonString();
            });
            return device;
        }

        internal static JsonElement Spider(string device, string species = "MexicanRedknee")
        {
            using (JsonDocument doc = JsonDocument.Parse(StartRunner.Pref(device, species)))
                return doc.RootElement.Clone();
        }

        internal static int Int(string device, string key) { return int.Parse(StartRunner.Pref(device, key)); }

        [Fact]
        public void TheDeliveredCrateOpensAndThePromptNamesTheSpider()
        {
            string device = StartRunner.NewDevice();
            string output = StartRunner.Run(device, FirstSpider + "answer Ok \"fluffy-the #great destroyer\"\nwait 1\nquit\n", "--server", Offline);

            int reveal = At(output, "[GoalSystem] Goal complete: TUT-RevealFirstSpider");
            int prompt = At(output, "NativeDialogs: prompt \"Name your Mexican Redknee Tarantula\" (max 18) [Ok] (waiting for an answer)", reveal);
            At(output, "[GoalSystem] Goal complete: TUT-NameSpider", prompt);
            // The prompt keeps 18 characters; symbols are dropped and each word capitalised.
            JsonElement spider = Spider(device);
            Assert.Equal("Fluffythe Great", spider.GetProperty("m_SpiderNickname").GetString());
            Assert.True(spider.GetProperty("m_IsOpened").GetBoolean());
            Assert.False(spider.GetProperty("m_FirstTimeDelivery").GetBoolean());
            Assert.Equal(1, Int(device, "SpidersCollected"));
        }

        [Fact]
        public void AnEmptyNameGivesTheSpeciesNameCutToThePromptsLength()
        {
            string device = StartRunner.NewDevice();
            StartRunner.Run(device, FirstSpider + "answer Ok\nwait 1\nquit\n", "--server", Offline);

            Assert.Equal("Mexican Redknee Ta", Spider(device).GetProperty("m_SpiderNickname").GetString());
        }

        [Fact]
        public void TappingTheSpiderAndTheFloorCheersItUp()
        {
            string device = Keeper(0);
            string output = StartRunner.Run(device, ToHabitat + "tap Spider\nwait 1\ntap FloorCollider\nwait 1\npause\nquit\n", "--server", Offline);

            At(output, "[Flurry] logEvent TappedSpiderDelivery {Spider=MexicanRedknee}");
            // Mood +2 and XP +1 for the spider, +0.5 and +1 for the floor: the saved mood is 2.5 over the health,
            // which decays with it from the same 75.
            JsonElement spider = Spider(device);
            Assert.Equal(2, spider.GetProperty("m_SpiderExp").GetInt32());
            Assert.Equal(2.5, spider.GetProperty("m_Mood").GetDouble() - spider.GetProperty("m_Health").GetDouble(), 3);
        }

        [Fact]
        public void FeedingFromTheFoodPopupTakesCoinsAndFeeds()
        {
            string device = Keeper(0);
            string output = StartRunner.Run(device, ToHabitat + "tap FOOD\nwait 1\ntap Food1\nwait 2\npause\nquit\n", "--server", Offline);

            At(output, "label UI Root/GameUI/FoodPopup/Food1/Text: Fly");
            At(output, "[Flurry] logEvent Spider Fed {Type=Fly, Spider=MexicanRedknee}");
            Assert.Equal(1245, Int(device, "Coins"));
            JsonElement spider = Spider(device);
            Assert.True(spider.GetProperty("m_IsFeeding").GetBoolean());
            Assert.Equal(20, spider.GetProperty("m_TimerDuration").GetInt32());
            // A fly heals 25 and cheers 5.
            Assert.Equal(20, spider.GetProperty("m_Health").GetDouble() - spider.GetProperty("m_Mood").GetDouble(), 3);
        }

        [Fact]
        public void ALockedFoodUnlocksEarlyForGems()
        {
            string device = Keeper(8);
            string output = StartRunner.Run(device, ToHabitat + "tap FOOD\nwait 1\ntap Food3\nwait 1\npause\nquit\n", "--server", Offline);

            int locked = At(output, "label UI Root/GameUI/FoodPopup/Food3/Text: Unlocks at level 6");
            At(output, "[Flurry] logEvent Food Early Unlock {Type=Locust, LevelGap=1}", locked);
            Assert.Equal(6, Int(device, "Gems"));
            Assert.True(Spider(device).GetProperty("m_FoodUnlocked")[2].GetBoolean());
        }

        [Fact]
        public void CleaningTheGlassAndSettingTheConditionsAreSaved()
        {
            // A wipe across the glass lowers the clean's price; the thermostat's dial turned a quarter round
            // (counter-clockwise, from 25 in a 0-50 range) sets 12.5.
            string device = Keeper(0);
            string output = StartRunner.Run(device, ToHabitat +
                "call SpiderAttributeGrid ButtonEvent_ScreenCondition\nwait 1\nswipe 0.05 0.2 0.95 0.2 20\ncall ScreenConditionPopup CleanButton\nwait 1\n" +
                "call SpiderAttributeGrid ButtonEvent_Conditions\nwait 1\ncall ConditionScreen IncreaseHumidity\n" +
                "drag Dial 0.6 0.5 0.5 0.6\ncall ConditionScreen FinishButton\nwait 1\npause\nquit\n", "--server", Offline);

            int wiped = At(output, "label UI Root/GameUI/ScreenConditionPopup/CostText: 25", At(output, "> swipe"));
            At(output, "Screen clean complete", wiped);
            At(output, "label UI Root/GameUI/ConditionScreen/TemperatureLevel: 12°C", At(output, "> drag Dial"));
            Assert.Equal(1225, Int(device, "Coins"));
            JsonElement spider = Spider(device);
            Assert.Equal(0, spider.GetProperty("m_ScreenCondition").GetDouble());
            Assert.Equal(12.5, spider.GetProperty("m_Temp").GetDouble(), 2);
            Assert.True(spider.GetProperty("m_Humidity").GetDouble() > 74);
        }

        [Fact]
        public void TheConditionsTutorialRunsThroughTheSprayerAndTheThermostat()
        {
            string device = Keeper(0);
            EditPrefs(device, prefs => prefs["ConditionTutorialComplete"] = "s:False");
            string output = StartRunner.Run(device, ToHabitat + "call SpiderAttributeGrid ButtonEvent_Conditions\nwait 3\n"
                + "tap CardBacking\nwait 2\ntap CardBacking\nwait 2\ntap SquirtButton\nwait 2\ndrag Dial 0.6 0.5 0.5 0.6\nwait 2\n"
                + "tap CardBacking\nwait 2\ntap CardBacking\nwait 2\ncall ConditionScreen FinishButton\nwait 1\nquit\n", "--server", Offline);

            int thermostat = At(output, "label UI Root/UI/TutorialPopup/TutorialText: Drag the thermostat to set the temperature.", At(output, "> tap SquirtButton"));
            At(output, "label UI Root/UI/TutorialPopup/TutorialText: Temperature and humidity both affect how your spider feels.", At(output, "> drag Dial", thermostat));
            Assert.DoesNotContain("Exception", output);
            Assert.Equal("True", StartRunner.Pref(device, "ConditionTutorialComplete"));
            Assert.Equal(12.5, Spider(device).GetProperty("m_Temp").GetDouble(), 2);
        }

        [Fact]
        public void SpeedingGrowthThenMoltingRaisesTheLifeStageAndSchedulesItsEnd()
        {
            string device = Keeper(12);
            string output = StartRunner.Run(device, ToHabitat +
                "call SpiderAttributeGrid ButtonEvent_GrowthLevel\nwait 1\ncall GrowthLevel SpeedGrowSpider\nwait 1\n" +
                "call GrowthLevel MoltNowButton\nwait 1\npause\nquit\n", "--server", Offline);

            int molt = At(output, "[UI]Spider Molting!");
            At(output, "[Notification] scheduled #101 \"Molting_1\"", molt);
            // Leaving the app schedules the care reminder (job B11).
            At(output, "[Notification] scheduled #1 \"SpiderCare_1\"", molt);
            // 12 gems and the 3 of the tutorial's level-up, less 10.
            Assert.Equal(5, Int(device, "Gems"));
            JsonElement spider = Spider(device);
            Assert.Equal(2, spider.GetProperty("m_CurrentLifeStage").GetInt32());
            Assert.True(spider.GetProperty("m_IsMolting").GetBoolean());
        }

        [Fact]
        public void TheFlashMovieLoadsTheHabitatSceneAndItsCareCallbacksRun()
        {
            string device = StartRunner.NewDevice();
            string output = StartRunner.Run(device,
                "wait 3\nflash OnTransitionOutStart\nflash OnTransitionOutEnd\nwait 1\nflash SetSpider MexicanRedknee\n" +
                "flash LoadLevelByName SpiderUnlock\nwait 1\nflash OnTransitionInStart\nflash OnTransitionInEnd\nwait 2\n" +
                "flash OnTransitionOutStart\nflash TriggerHumiditySpray\nflash SetNewTemperature 28\nflash RenameCurrentSpider\n" +
                "answer Ok \"Sparky!\"\nwait 1\nquit\n", "--server", Offline, "--scene", "mainMenu");

            // The curtains close on the menu, the movie reports them closed, the scene loads behind them and one
            // movie (the first scene's, kept) opens them on the habitat's buttons.
            int curtains = At(output, "flash> LoadNewMenu(SpiderUnlock)");
            int loaded = At(output, "flash> SetLoadPercent(1)", curtains);
            At(output, "flash> AddMenuButton(Back)", loaded);
            Assert.Equal(1, System.Text.RegularExpressions.Regex.Matches(output, "Scaleform Cam.Start\\(\\) Called").Count);
            // Spraying raises the humidity from half to 53%; the temperature is set; the prompt names the spider.
            At(output, "flash> SetTempHumidData(53|Too Dry|50|Ideal|25)", loaded);
            At(output, "Temperature value set: 28", loaded);
            At(output, "flash> SetOverviewData(Sparky|Mexican Redknee|", loaded);
        }

        [Fact]
        public void GemSpeedUpsAndCoinFeedingAreRefusedWithoutFunds()
        {
            string device = Keeper(5);
            // A player already at level 5 with no coins (the tutorial's level-up pays no more).
            EditPrefs(device, prefs => { prefs["Coins"] = "i:0"; prefs["Level"] = "i:5"; prefs["Exp"] = "i:2500"; });
            string output = StartRunner.Run(device, ToHabitat +
                "tap FOOD\nwait 1\ntap Food1\nwait 1\ncall SpiderAttributeGrid ButtonEvent_GrowthLevel\nwait 1\n" +
                "call GrowthLevel SpeedGrowSpider\nwait 1\npause\nquit\n", "--server", Offline);

            At(output, "[PlayerData] Not enough gems: 5 of 10.");
            Assert.DoesNotContain("Spider Fed", output);
            Assert.Equal(5, Int(device, "Gems"));
            JsonElement spider = Spider(device);
            Assert.False(spider.GetProperty("m_IsFeeding").GetBoolean());
            Assert.Equal(0, spider.GetProperty("m_SpiderExp").GetInt32());
        }
    }
}
