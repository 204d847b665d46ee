using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;
using static Game.Tests.StartRunner;

namespace Game.Tests
{
    /// <summary>
    /// Spider care in the Scaleform habitat (the SpiderUnlock scene, through the movie's callbacks) from
    /// the start, and the rules they rest on.
    /// </summary>
    public class FlashHabitatTests
    {
        /// <summary>The Flash launch: the main menu's movie set up and its curtains open.</summary>
        private const string Launch = "wait 3\nflash SetMainMenuObject mainMenu\nflash RequestMainMenuInit\nflash OnTransitionOutStart\nflash OnTransitionOutEnd\n";

        /// <summary>The tutorial skipped from the menu (400 coins, 2 gems, level 6, both tutorial spiders named), back on the menu.</summary>
        private const string Skip = "flash SkipTutorial\nanswer OK\nflash OnTransitionInEnd\nwait 1\nflash OnTransitionOutStart\nflash OnTransitionOutEnd\n";

        /// <summary>The movie picks a spider and loads its habitat behind the curtains, which then open.</summary>
        private static string Habitat(string species)
        {
            return "flash SetSpider " + species + "\nflash LoadLevelByName SpiderUnlock\nflash OnTransitionInEnd\nwait 1\n"
                + "flash OnTransitionOutStart\nflash OnTransitionOutEnd\nwait 1\n";
        }

        /// <summary>The first spider's name given again (free): the rename saves the whole Flash save.</summary>
        private const string Save = "flash RenameCurrentSpiderPaid 20\nanswer Ok \"Spider 1\"\n";

        private static string Run(string device, string input)
        {
            return StartRunner.Run(device, input + "quit\n", "--scene", "mainMenu", "--server", "127.0.0.1:1");
        }

        /// <summary>
        /// A part of the device's Flash save as GameDataController last wrote it (its newest slot file in 1.2.1, each
        /// byte XORed with the device's file key, "Guard" in its PlayerPrefs).
        /// </summary>
        internal static XDocument Saved(string device, string part)
        {
            int key = int.Parse(StartRunner.Pref(device, "Guard"));
            string file = Directory.GetFiles(Path.Combine(device, "1.2.1"), part + "_*.xml").OrderBy(File.GetLastWriteTimeUtc).Last();
            byte[] bytes = File.ReadAllBytes(file);
            for (int i = 0; i < bytes.Length; i++) bytes[i] ^= (byte)key;
            using (MemoryStream stream = new MemoryStream(bytes)) return XDocument.Load(stream);
        }

        internal static XElement SavedSpider(string device, string species = "MexicanRedknee")
        {
            return Saved(device, "unlockedData").Descendants("SpiderUnlockData").First(s => (string)s.Element("spider") == species);
        }

        /// <summary>The player's saved number of that name (currency: USERCURRENCYPOINTS coins, USERHARDCURRENCY gems).</summary>
        private static int SavedInt(string device, string name)
        {
            XElement item = Saved(device, "TW-Info").Element("PlayerInformationData").Element("Ints").Elements("item")
                .First(i => i.Element("key").Value == name);
            return int.Parse(item.Element("value").Value);
        }

        [Fact]
        public void TheHabitatSceneHoldsTheChosenSpiderWhoseCrateOpensAndWhomTheMoviesPromptNames()
        {
            string device = StartRunner.NewDevice();
            string output = Run(device, Launch + Habitat("MexicanRedknee") + "tap Crate\nwait 8\nflash RenameCurrentSpider\nanswer Ok \"sparky!\"\n");

            // The scene holds the habitat of the spider the movie chose; the curtains open on its crate.
            int loaded = At(output, "Init with bundle started.", At(output, "flash> SetLoadPercent(1)"));
            int reveal = At(output, "[GoalSystem] Goal complete: TUT-RevealFirstSpider", At(output, "> tap Crate", loaded));
            At(output, "flash> TriggerPopup(GoalPopup|Reveal your first creepy arachnid", reveal);
            At(output, "flash> SetOverviewData(Sparky|Mexican Redknee|", At(output, "NativeDialogs: prompt \"Name your Mexican Redknee\"", reveal));
            XElement spider = SavedSpider(device);
            Assert.Equal("Sparky", (string)spider.Element("nickname"));
            Assert.Equal("true", (string)spider.Element("hasBeenNamed"));
            // The habitat's shared code runs on the user store, which holds the Flash player.
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void ASpiderNamedThroughTheMoviesPromptTakesATapOnItsNextVisitAndItsXPCounts()
        {
            // A third spider bought after the tutorial (336 of the 400 gold), its crate opened and named by the prompt.
            string device = StartRunner.NewDevice();
            Run(device, Launch + Skip + "flash TryPurchaseSpider {spiderName=RioGrandeGold,spiderPrice=336,premium=false}\n"
                + Habitat("RioGrandeGold") + "tap Crate\nwait 8\nflash RenameCurrentSpider\nanswer Ok Goldie\n"
                + Habitat("RioGrandeGold") + "tap Spider\nwait 1\npause\n");

            // The habitat reads the name from the user store's record of the spider, where the tap's XP is kept.
            System.Text.Json.JsonElement spider = HabitatTests.Spider(device, "RioGrandeGold");
            Assert.Equal("Goldie", spider.GetProperty("m_SpiderNickname").GetString());
            Assert.Equal(1, spider.GetProperty("m_SpiderExp").GetInt32());
        }

        [Fact]
        public void ThePaidRenameTakesTwentyCoinsAndTheSameNameAgainIsFree()
        {
            string device = StartRunner.NewDevice();
            string output = Run(device, Launch + Skip + Habitat("MexicanRedknee") + "flash RenameCurrentSpiderPaid 20\nanswer Ok Boris\n"
                + "flash RenameCurrentSpiderPaid 20\nanswer Ok boris\n");

            int paid = At(output, "flash> UpdateCurrency(380|2)", At(output, "> answer Ok Boris"));
            At(output, "flash> SetOverviewData(Boris|", paid);
            Assert.Equal(1, output.Split("Spending coins successful?").Length - 1);
            Assert.Equal("Boris", (string)SavedSpider(device).Element("nickname"));
            Assert.Equal(380, SavedInt(device, "USERCURRENCYPOINTS"));
        }

        [Fact]
        public void FoodIsBoughtWithCoinsAndDraggedInAndALockedFoodUnlocksEarlyForGems()
        {
            // A new player, funded by the debug boost (500 coins, 50 gems), at level 1: crickets come at level 3.
            string device = StartRunner.NewDevice();
            string output = Run(device, Launch + "flash DebugBoostGems\n" + Habitat("MexicanRedknee") + "flash MenuBarButtonPressed Food\n"
                + "flash TryPurchaseFood {foodType=Fly,cost=5}\nflash EarlyUnlockFood {foodType=Cricket,earlyCost=5}\n"
                + "flash RenameCurrentSpider\nanswer Ok Sparky\n");

            int drawer = At(output, "flash> ShowFoodDrawer()");
            int bought = At(output, "flash> UpdateCurrency(495|50)", drawer);
            At(output, "flash> ClosePanelForMenuBar()", bought);
            int early = At(output, "[Flurry] logEvent Food Early Unlock {Type=Cricket, LevelGap=2}", bought);
            At(output, "flash> SetFoodData(Fly|5|False|1|5*Cricket|15|False|3|5*Locust|40|True|6|5)", early);
            XElement spider = SavedSpider(device);
            Assert.Equal(new[] { "Cricket" }, spider.Element("earlyUnlockedFood").Elements().Select(e => e.Value));
            Assert.Equal(495, SavedInt(device, "USERCURRENCYPOINTS"));
            Assert.Equal(45, SavedInt(device, "USERHARDCURRENCY"));
        }

        [Fact]
        public void CleaningTheGlassCountsTowardsTheCleaningGoalAndTheBoughtCleanTakesCoins()
        {
            string device = StartRunner.NewDevice();
            string output = Run(device, Launch + Skip + Habitat("MexicanRedknee") + "flash StartScreenClean 0\nflash EndCleaningActivity\n"
                + "flash PurchaseCleaningActivity {cleanCost=25}\n" + Save);

            int wiped = At(output, "Screen clean complete", At(output, "Starting cleaning."));
            int bought = At(output, "flash> UpdateCurrency(375|2)", wiped);
            At(output, "flash> PurchaseSuccess()", At(output, "Wipe complete.", bought));
            Assert.Contains(Saved(device, "GoalData").Descendants("ObjectiveProgress"),
                p => (string)p.Attribute("objective") == "CLEAN_SCREEN" && (string)p.Attribute("value") == "2");
            Assert.Equal(375, SavedInt(device, "USERCURRENCYPOINTS"));
        }

        [Fact]
        public void SprayingAndTheThermostatChangeTheSavedConditions()
        {
            string device = StartRunner.NewDevice();
            string output = Run(device, Launch + Skip + Habitat("MexicanRedknee") + "flash BeginTempHumidInteraction\n"
                + "flash TriggerHumiditySpray\nflash TriggerHumiditySpray\nflash SetNewTemperature 60\nflash EndTempHumidInteraction\n" + Save);

            int intro = At(output, "flash> TriggerPopup(TutorialPopup|Use a mist spray to increase the humidity level in Spider 1's environment.");
            int sprayed = At(output, "flash> SetTempHumidData(56|Too Dry|50|Ideal|25)", intro);
            At(output, "Temperature value set: 60", sprayed);
            XElement spider = SavedSpider(device);
            // Two sprays of 2.5% each over the 50% shown (which had begun to fall).
            Assert.InRange(double.Parse((string)spider.Element("newHumidity").Element("value")), 0.549, 0.555);
            Assert.Equal(0.6, double.Parse((string)spider.Element("temperature")), 3);
            Assert.Contains(Saved(device, "TW-Info").Descendants("item"), i => i.Element("key").Value == "TEMPHUMIDINTRODUCTION" && i.Element("value").Value == "true");
        }

        [Fact]
        public void GemsCheerUpAndHealTheSpider()
        {
            string device = StartRunner.NewDevice();
            string output = Run(device, Launch + Skip + Habitat("MexicanRedknee") + "flash BuyHappiness 1\nflash BuyFullHealth 1\n" + Save);

            At(output, "flash> SetHealthData(100|Very Healthy|0)", At(output, "flash> SetHappinessData(100|NO|Very Happy|0|0)"));
            XElement spider = SavedSpider(device);
            Assert.Equal("1", (string)spider.Element("newHappiness").Element("value"));
            Assert.Equal("1", (string)spider.Element("newHealth").Element("value"));
            Assert.Equal(0, SavedInt(device, "USERHARDCURRENCY"));
        }

        [Fact]
        public void BoughtGrowthReadiesTheSpiderToMoltAndTheMoltShowsItsCrate()
        {
            // A new player's spiderling, funded by the debug boost (50 gems).
            string device = StartRunner.NewDevice();
            string output = Run(device, Launch + "flash DebugBoostGems\n" + Habitat("MexicanRedknee") + "flash RenameCurrentSpider\nanswer Ok Sparky\n"
                + "flash PurchaseGrowthStage 1 10\nflash TriggerMolt\nflash BuyActiveTimer {}\nflash RenameCurrentSpiderPaid 20\nanswer Ok Sparky\n");

            int grown = At(output, "flash> SetGrowthData(25|100|1|Spiderling|YES|", At(output, "flash> UpdateCurrency(500|40)"));
            // The molt takes the spider back into its crate.
            At(output, "flash> ClosePanelForMenuBar()", At(output, "Init with bundle started.", At(output, "> flash TriggerMolt", grown)));
            Assert.Equal("25", (string)SavedSpider(device).Element("growth"));
            Assert.Equal(40, SavedInt(device, "USERHARDCURRENCY"));
        }

        [Fact]
        public void InfoPagesAreBoughtOnceEachWithCoinsTheFullSetPaysXPAndTheStatsShow()
        {
            string device = StartRunner.NewDevice();
            // A second tap on the same page in the same moment buys nothing.
            string output = Run(device, Launch + Skip + Habitat("MexicanRedknee") + "flash ShowInfo\n"
                + "flash PurchaseSpiderInformation {discValue=habitat}\n" + string.Concat(new[] { "habitat", "latin", "temperament", "size", "origin" }
                    .Select(page => "flash PurchaseSpiderInformation {discValue=" + page + "}\nwait 1\n"))
                + "flash RewardForFullInfoUnlock\nflash ShowStats\nflash StatsPageOpened Happiness {}\n" + Save);

            At(output, "flash> ShowNewInfoPage(MexicanRedknee|Mexican Redknee)");
            Assert.Equal(5, output.Split("flash> PurchaseSuccess()").Length - 1);
            int reward = At(output, "flash> UpdateExperienceLevel(6|40|1500)", At(output, "flash> UpdateCurrency(375|2)"));
            int stats = At(output, "flash> SetOverviewData(Spider 1|Mexican Redknee|", reward);
            At(output, "flash> SetAdvertData(Watch advert to gain 10% happiness, 3)", At(output, "flash> ShowStatsPage()", stats));
            XElement spider = SavedSpider(device);
            Assert.Equal(new[] { "habitat", "latin", "temperament", "size", "origin" }, spider.Element("unlockedInfo").Elements().Select(e => e.Value));
            Assert.Equal("true", (string)spider.Element("hasCollectedReward"));
            Assert.Equal(375, SavedInt(device, "USERCURRENCYPOINTS"));
        }

        [Fact]
        public void AnotherSpiderSetAndTheHabitatLoadedAgainSwitchesSpiders()
        {
            string device = StartRunner.NewDevice();
            string output = Run(device, Launch + Skip + Habitat("MexicanRedknee") + Habitat("BlueFang") + "flash ShowStats\n"
                + "flash RenameCurrentSpiderPaid 20\nanswer Ok Bluey\n");

            int switched = At(output, "flash> LoadNewMenu(SpiderUnlock)", At(output, "> flash SetSpider BlueFang"));
            At(output, "flash> SetOverviewData(Spider 2|Blue Fang|", At(output, "Init with bundle started.", switched));
            Assert.Equal("Bluey", (string)SavedSpider(device, "BlueFang").Element("nickname"));
            Assert.Equal("Spider 1", (string)SavedSpider(device).Element("nickname"));
        }

        [Fact]
        public void TheCameraButtonSavesAPhotoOfTheHabitat()
        {
            string device = StartRunner.NewDevice();
            string output = Run(device, Launch + Skip + Habitat("MexicanRedknee") + "flash MenuBarButtonPressed Camera\nwait 2\n");

            int camera = At(output, "> flash MenuBarButtonPressed Camera");
            int saved = At(output, "ScreenshotManager: saved " + Path.Combine(device, "RSPScreenshot.png"), camera);
            At(output, "[Metrics] ScreenshotTaken-HABITAT", At(output, "label UI/ImageSavedPopup/Text: Image saved to your photos!", saved));
            Assert.True(File.Exists(Path.Combine(device, "RSPScreenshot.png")));
        }

        [Fact]
        public void WithoutCoinsGemsOrTheTutorialTheCareCallbacksRefuse()
        {
            // A new player: no coins, no gems, the tutorial under way.
            string output = Run(StartRunner.NewDevice(), Launch + Habitat("MexicanRedknee") + "flash BeginTempHumidInteraction\n"
                + "flash TryPurchaseFood {foodType=Fly,cost=5}\nflash BuyFullHealth 1\n");

            At(output, "flash> TriggerGeneralPopup(Unqualified, You must be a qualified spider handler to use this feature.)");
            // Too few coins offers to convert gems; too few gems takes the player to the store.
            int food = At(output, "flash> DisplayCurrencyConversion(", At(output, "Spending coins successful? False"));
            At(output, "flash> LoadNewMenu(MainMenu)", At(output, "> flash BuyFullHealth 1", food));
            Assert.DoesNotContain("flash> ClosePanelForMenuBar()", output);
            Assert.DoesNotContain("flash> SetHealthData(100", output);
        }
    }
}
