using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.StartRunner;
using static Game.Tests.HabitatTests;

namespace Game.Tests
{
    /// <summary>
    /// Spider care in the NGUI habitat from the start: the gem refills, the info card's tabs, the stats card, swipes on
    /// the spider and the food remains, and the rules they rest on.
    /// </summary>
    public class CareTests
    {
        private const string Offline = "127.0.0.1:1";

        /// <summary>From the habitat back to the roster and into the habitat again.</summary>
        private const string Again = "tap BACK\nwait 3\ntap MexicanRedkneePolaroid\nwait 3\n";

        private const string Grid = "UI Root/GameUI/SpiderAttributeGrid/";
        private const string InfoCard = "UI Root/GameUI/InfoPopup/Info/";

        /// <summary>The player was last on that many hours ago (the spider's mood and health decay over the time away).</summary>
        private static void Away(string device, int hours)
        {
            EditPrefs(device, prefs =>
            {
                DateTime last = DateTime.ParseExact(prefs["LastOnTimeString"].GetValue<string>().Substring(2), "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                prefs["LastOnTimeString"] = "s:" + last.AddHours(-hours).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            });
        }

        /// <summary>A player already at level 5 with no coins (the first entry then pays no level-up).</summary>
        private static void Broke(string device)
        {
            EditPrefs(device, prefs => { prefs["Coins"] = "i:0"; prefs["Level"] = "i:5"; prefs["Exp"] = "i:2500"; });
        }

        [Fact]
        public void TheGemBarRefillsALowMoodAndTheIconGoes()
        {
            string device = Keeper(20);
            Away(device, 10);
            string output = StartRunner.Run(device, ToHabitat + "tap \"" + Grid + "MoodButton/Button\"\nwait 1\n"
                + "tap \"" + Grid + "MoodButton/SlidingBar/BarTransform\"\nwait 1\ntap \"" + Grid + "MoodButton/Button\"\npause\nquit\n", "--server", Offline);

            // Ten hours away leave mood and health under 50: both icons show, each refill priced 2 gems.
            At(output, "label " + Grid + "MoodButton/SlidingBar/GemPriceText: 2");
            int refill = At(output, "label UI Root/UI/CurrencyButton/GemText: 21", output.IndexOf("> tap \"" + Grid + "MoodButton/SlidingBar"));
            At(output, "tap: no active object named " + Grid + "MoodButton/Button", refill);
            Assert.DoesNotContain("Exception", output);
            Assert.Equal(21, Int(device, "Gems"));
            JsonElement spider = Spider(device);
            Assert.Equal(100, spider.GetProperty("m_Mood").GetDouble());
            Assert.True(spider.GetProperty("m_Health").GetDouble() < 50);
        }

        [Fact]
        public void InfoTabsUnlockForCoinsAndTheCardIsCompleted()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = Keeper(0);
                string taps = "";
                foreach (string tab in new[] { "Habitat", "Origin", "Description", "Size", "Temperament" })
                    taps += "tap \"" + InfoCard + tab + "/Disc\"\n";
                string output = StartRunner.Run(device, ToHabitat + "tap INFO\nwait 1\n" + taps + "wait 1\n"
                    + "tap \"" + InfoCard + "Size/Tab/CardTabBG\"\ntap \"" + InfoCard + "Size/Disc\"\npause\nwait 3\nquit\n", "--server", server.Address);

                At(output, "label UI Root/GameUI/InfoPopup/Temperament/Header: Temperament: Docile");
                int bought = At(output, "[Flurry] logEvent Spider Info Unlocked {Info=Habitat, Spider=MexicanRedknee}");
                int card = At(output, "[GoalSystem] Goal complete: TUT-InfoCard", bought);
                At(output, "[PlayGamesPlatform] ReportProgress(ACHIEVEMENT_ID_INFO_10, 50): now 50%", card);
                // The opened tab shows its page: the info page and its price discs are hidden.
                At(output, "tap: no active object named " + InfoCard + "Size/Disc", card);
                Assert.DoesNotContain("Exception", output);
                // 10 coins and +40 XP a tab; the card's goal pays 340 XP and 100 coins.
                Assert.Equal(1250 - 50 + 100, Int(device, "Coins"));
                Assert.Equal(2500 + 5 * 40 + 340, Int(device, "Exp"));
                Assert.Equal(5, Int(device, "InfoPagesBought"));
                JsonElement spider = Spider(device);
                foreach (string check in new[] { "m_HabitatCheck", "m_OriginCheck", "m_DescriptionCheck", "m_SizeCheck", "m_TemperamentCheck" })
                    Assert.True(spider.GetProperty(check).GetBoolean(), check);
                Assert.Equal(5, server.Document("User").GetProperty("InfoPagesBought").GetInt32());
            }
        }

        [Fact]
        public void TheStatsCardShowsTheSpiderAndRenamesItForCoins()
        {
            string device = Keeper(0);
            string output = StartRunner.Run(device, ToHabitat + "tap STATS\nwait 1\ncall Stats ChangeSpiderName\nanswer Ok \"bob jr\"\nwait 1\npause\nquit\n",
                "--server", Offline);

            string stats = "label UI Root/GameUI/StatsOverviewPopup/Stats/";
            At(output, stats + "StatsTabIcons/Temperature/Detail/Text: 25°C");
            At(output, stats + "SpiderStatsInfo/GrowthLevelText/Tab: Spiderling");
            int name = At(output, stats + "SpiderName: Fluffy");
            At(output, "NativeDialogs: prompt \"Name your Mexican Redknee Tarantula\" (max 18) [Ok] (waiting for an answer)", name);
            Assert.Equal("Bob Jr", Spider(device).GetProperty("m_SpiderNickname").GetString());
            Assert.Equal(1250 - 20, Int(device, "Coins"));
        }

        [Fact]
        public void SwipesOnTheSpiderCountBackflipsAndForwardRolls()
        {
            // A swipe right sends the spider off to the glass; each special (a roll for a swipe down, a backflip for
            // one up) lasts until its animation's end event, so each is done on a new entry, with the spider in view.
            string device = Keeper(0);
            string output = StartRunner.Run(device, ToHabitat + "swipe 0.2 0.5 0.8 0.5\n" + Again + "swipe 0.5 0.7 0.5 0.3\n" + Again
                + "swipe 0.5 0.3 0.5 0.7\nwait 1\npause\nquit\n", "--server", Offline);

            int down = At(output, "[Flurry] logEvent DeliverySceneSwipe {Type=Down}");
            At(output, "[PlayGamesPlatform] ReportProgress(ACHIEVEMENT_ID_FORWARDROLL_100, 1): now 1%", down);
            int up = At(output, "[Flurry] logEvent DeliverySceneSwipe {Type=Up}", down);
            At(output, "[PlayGamesPlatform] ReportProgress(ACHIEVEMENT_ID_BACKFLIP_100, 1): now 1%", up);
            Assert.Equal(1, Int(device, "Backflips"));
            Assert.Equal(1, Int(device, "ForwardRolls"));
            // Mood +2 for each swipe; XP +1 for the swipe right and +3 for each special.
            JsonElement spider = Spider(device);
            Assert.Equal(7, spider.GetProperty("m_SpiderExp").GetInt32());
            Assert.Equal(6, spider.GetProperty("m_Mood").GetDouble() - spider.GetProperty("m_Health").GetDouble(), 3);
        }

        [Fact]
        public void AMealFinishedWhileAwayLeavesRemainsThatATapClearsForTheirFoodsGoal()
        {
            // The spider had caught a fly and was eating it when the player left (the catch is the end of the spider's
            // leap, which its animation drives); the meal ends while away.
            string device = Keeper(0, spider => { spider["m_IsFeeding"] = true; spider["m_FoodName"] = "Fly"; });
            StartRunner.Run(device, ToHabitat + "tap FOOD\nwait 1\ncall FoodPopup StopPopup\nwait 1\npause\nquit\n", "--server", Offline);

            // The remains are kept, and come back on the next visit, where a tap clears them and the coin it drops.
            JsonElement left = Spider(device);
            Assert.False(left.GetProperty("m_IsFeeding").GetBoolean());
            Assert.Equal("FlyDead", left.GetProperty("m_FoodName").GetString());
            string output = StartRunner.Run(device, ToHabitat + "tap FlyDead\nwait 1\ntap \"GenericPickup(Clone)\"\nwait 2\n"
                + "tap \"GenericPickup(Clone)\"\npause\nquit\n", "--server", Offline);

            int cleared = At(output, "debris name is Fly\n");
            At(output, "tap: no active object named GenericPickup(Clone)", cleared);
            Assert.DoesNotContain("Exception", output);
            Assert.Equal(1250 + 1, Int(device, "Coins"));
            Assert.Contains("<ObjectiveProgress goal=\"RemoveFood-Flies10\" objective=\"CLEAR_Fly\" value=\"1\" />", StartRunner.Pref(device, "GoalDataXML"));
            JsonElement spider = Spider(device);
            Assert.Equal("", spider.GetProperty("m_FoodName").GetString());
            // Clearing remains cheers the spider by 10.
            Assert.Equal(10, spider.GetProperty("m_Mood").GetDouble() - spider.GetProperty("m_Health").GetDouble(), 3);
        }

        [Fact]
        public void ATapOnASpiderEatingItsResumedMealIsRefusedQuietly()
        {
            // The spider was eating a fly when the player left a moment ago: the fly is back in its mouth.
            string now = DateTime.Now.ToString(CultureInfo.CurrentCulture);
            string device = Keeper(0, spider =>
            {
                spider["m_IsFeeding"] = true;
                spider["m_FoodName"] = "Fly";
                spider["m_TimerCountdown"] = 500;
                spider["m_TimerLeaveString"] = now;
            });
            string output = StartRunner.Run(device, ToHabitat + "tap Spider\nwait 2\npause\nquit\n", "--server", Offline);

            At(output, "DROPABLE FOOD: setting dead to true.");
            Assert.DoesNotContain("Exception", output);
            JsonElement spider = Spider(device);
            Assert.True(spider.GetProperty("m_IsFeeding").GetBoolean());
            Assert.Equal("Fly", spider.GetProperty("m_FoodName").GetString());
            Assert.Equal(0, spider.GetProperty("m_SpiderExp").GetInt32());
        }

        [Fact]
        public void GemRefillsAndInfoTabsAreRefusedWithoutFunds()
        {
            string device = Keeper(0);
            Broke(device);
            Away(device, 10);
            string output = StartRunner.Run(device, ToHabitat + "tap \"" + Grid + "WellBeingButton/Button\"\nwait 1\n"
                + "tap \"" + Grid + "WellBeingButton/SlidingBar/BarTransform\"\nwait 3\ntap BACK\nwait 3\n"
                + "tap INFO\nwait 1\ntap \"" + InfoCard + "Habitat/Disc\"\nwait 1\npause\nquit\n", "--server", Offline);

            // No gems: the store opens instead (its BACK returns to the habitat); no coins: gems are offered for them.
            int gems = At(output, "[PlayerData] Not enough gems: 0 of 2.");
            At(output, "label UI Root/MenuUI/StoreMenu/Grid/Gems01/Quantity: x10", gems);
            At(output, "[PlayerData] Not enough gold: 0 of 10, offering 1 gems.", gems);
            Assert.DoesNotContain("Spider Info Unlocked", output);
            Assert.Equal(0, Int(device, "Gems"));
            Assert.Equal(0, Int(device, "InfoPagesBought"));
            JsonElement spider = Spider(device);
            Assert.True(spider.GetProperty("m_Health").GetDouble() < 50);
            Assert.False(spider.GetProperty("m_HabitatCheck").GetBoolean());
        }
    }
}
