using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static Game.Tests.StartRunner;

namespace Game.Tests
{
    /// <summary>The store and currency jobs from the start, in the NGUI game and the Scaleform menu.</summary>
    public class StoreTests
    {
        private const string Menu = "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n";
        private const string Store = Menu + "tap StoreButton\nwait 3\n";
        // The cloud sync the menu runs once a minute, then quit.
        private const string Sync = "wait 61\nquit\n";
        // The Flash menu as it registers itself, then the tutorial's own skip (400 gold, 2 gems, level 6).
        private const string FlashMenu = "wait 3\nflash SetMainMenuObject menu\nflash RequestMainMenuInit\n";
        private const string FlashSkip = FlashMenu + "flash SkipTutorial\nanswer OK\nwait 5\nflash RequestMainMenuInit\n";

        /// <summary>
        /// A device whose save (the game's own PlayerPrefs keys) is a player past the tutorial at that level, with
        /// those coins and gems, and any other keys given ("s:" text, "i:" whole numbers).
        /// </summary>
        private static string PlayerPastTutorial(int level, int coins, int gems, params string[] more)
        {
            string device = StartRunner.NewDevice();
            List<string> keys = new List<string>
            {
                "\"LocalDataStructureVersion\":\"i:1\"", "\"TutorialComplete\":\"s:True\"", "\"GotToSecondSpider\":\"s:True\"",
                "\"ConditionTutorialComplete\":\"s:True\"", "\"ARTutorialComplete\":\"s:True\"", "\"FirstARVisit\":\"s:False\"",
                "\"Level\":\"i:" + level + "\"", "\"Coins\":\"i:" + coins + "\"", "\"Gems\":\"i:" + gems + "\"",
            };
            keys.AddRange(more);
            File.WriteAllText(Path.Combine(device, "PlayerPrefs.json"), "{" + string.Join(",", keys) + "}");
            return device;
        }

        /// <summary>Runs the start with the billing stand-in told, by this test, that these products are paid for.</summary>
        private static string RunPaid(string device, string input, string[] paid, params string[] options)
        {
            Dictionary<string, string> environment = new Dictionary<string, string>
            {
                ["DOTNET_STARTUP_HOOKS"] = typeof(StoreTests).Assembly.Location,
                [StartupHook.PaidProducts] = string.Join(",", paid),
            };
            return StartRunner.Run(device, input, environment, options);
        }

        /// <summary>A bool or number field of a spider's saved data (its JSON under the species key).</summary>
        private static string Spider(string device, string species, string field)
        {
            using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(StartRunner.Pref(device, species)))
                return doc.RootElement.GetProperty(field).ToString();
        }

        [Fact]
        public void APaidGemPurchaseIsDoubledTheFirstTime()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = PlayerPastTutorial(5, 100, 3);
                string output = RunPaid(device, Store + "tap Gems02\nwait 2\ntap Gems02\nwait 2\n" + Sync, new[] { "rss_gems_01" }, "--server", server.Address);

                // The first gem bundle pays twice its 25 gems (the popup names the bundle's 25); the second purchase,
                // not paid, grants nothing.
                int goal = At(output, "[GoalSystem] Goal complete: FirstGemPurchase");
                int bought = At(output, "label UI Root/UI/BoughtPopup/BoughtTweener/Text: 25 gems added!", goal);
                At(output, "[Billing] InitiatePurchase(rss_gems_01): not paid, purchase fails", bought);
                Assert.Equal("53", StartRunner.Pref(device, "Gems"));
                Assert.Equal(53, server.Document("User").GetProperty("Gems").GetInt32());
            }
        }

        [Fact]
        public void TheStoreOpensAtLevelFiveWithTheServersItemsAndRemembersTheVisit()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = PlayerPastTutorial(5, 100, 3);
                string output = StartRunner.Run(device, Store + Sync, "--server", server.Address);

                // The store front's tiles, from the server's store data: real-money items have no price from the
                // store (the button reads Buy), gold is priced in gems.
                int store = At(output, "label UI Root/MenuUI/StoreMenu/Grid/GoldDoubler/Quantity: Gold x2");
                At(output, "label UI Root/MenuUI/StoreMenu/Grid/Gems06/Quantity: x550", store);
                At(output, "label UI Root/MenuUI/StoreMenu/Grid/Gold02/Price: 10 Gems", store);
                At(output, "label UI Root/MenuUI/StoreMenu/Grid/Gold03/Quantity: x3000", store);
                Assert.Equal("True", StartRunner.Pref(device, "BeenToStore"));
                Assert.True(server.Document("User").GetProperty("BeenToStore").GetBoolean());
            }
        }

        [Fact]
        public void TheFlashMenuOpensTheSpiderAndGoldStores()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string output = StartRunner.Run(StartRunner.NewDevice(), FlashMenu + "flash OnOpenSpiderStore\nflash AllowStoreSwap true\n"
                    + "flash GotoCurrencyStore\nflash OnOpenGoldStore\nwait 1\nquit\n", "--scene", "mainMenu", "--server", server.Address);

                // The store's items as the movie gets them, then the two stores and their menu buttons.
                int items = At(output, "flash> PopulateRealMoneyData(TRUWebsite|Facebook|Rate|GoldDoubler|");
                int spiders = At(output, "flash> AddMenuButton(googlePlay)", items);
                int gold = At(output, "flash> OpenParchmentStore(Gold)", spiders);
                At(output, "flash> AddMenuButton(Back)", gold);
                Assert.DoesNotContain("Exception", output);
            }
        }

        [Fact]
        public void ADeclinedPurchaseGrantsNothingAndAPaidGoldDoublerDoublesLaterGold()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = PlayerPastTutorial(5, 100, 3);
                string output = RunPaid(device, Store + "tap Gems03\nwait 2\ntap GoldDoubler\nwait 2\ntap Gold01\nwait 2\n" + Sync,
                    new[] { "rss_gold_double" }, "--server", server.Address);

                // The store's answer to the first purchase comes a frame later; the next purchase can start.
                int declined = At(output, "[Billing] InitiatePurchase(rss_gems_02): not paid, purchase fails");
                int paid = At(output, "[Billing] InitiatePurchase(rss_gold_double): paid by the test, purchase succeeds", declined);
                At(output, "label UI Root/UI/BoughtPopup/BoughtTweener/Text: 50 gold added!", paid);
                // 50 gold for a gem, doubled.
                Assert.Equal("200", StartRunner.Pref(device, "Coins"));
                Assert.Equal("2", StartRunner.Pref(device, "Gems"));
                Assert.Equal("True", StartRunner.Pref(device, "CoinDoubler"));
                Assert.True(server.Document("User").GetProperty("CoinDoubler").GetBoolean());
                Assert.Equal("3", server.Document("User").GetProperty("OwnedItems").GetString());
            }
        }

        [Fact]
        public void TheFlashStoreSellsForMoneyOnlyWhenPaidAndReleasesItsLockOnTheAnswer()
        {
            using (ServerRunner server = new ServerRunner())
            {
                // (One paid purchase a run: the movie drops a second receipt within a quarter second of real time.)
                string device = StartRunner.NewDevice();
                string output = RunPaid(device, FlashSkip + "flash MakeStorePurchase GemBundle3 false\nwait 1\n"
                    + "flash MakeStorePurchase GoldDoubler false\nwait 1\nflash MakeStorePurchase Gold_1 false\nflash RestorePurchases\nwait 1\nquit\n",
                    new[] { "rss_gold_double" }, "--scene", "mainMenu", "--server", server.Address);

                // The declined purchase's answer releases the lock, so the gold doubler's purchase starts.
                int declined = At(output, "StoreHelper.IAPFailed() called");
                int doubler = At(output, "flash> ConfirmDoublerPurchase(", declined);
                // Gold bought with a gem; a restore finds the gold doubler the account owns.
                At(output, "flash> UpdateCurrency(450|1)", doubler);
                At(output, "[Billing] RestoreTransactions: restoring rss_gold_double", doubler);
                Assert.Equal("50", StartRunner.Pref(device, "PlayerStats_Gold"));
                Assert.DoesNotContain("grant debug purchase", output);

                // The first gems bought are doubled: 25 gems give 50.
                string gems = RunPaid(StartRunner.NewDevice(), FlashSkip + "flash MakeStorePurchase GemBundle2 false\nwait 1\nquit\n",
                    new[] { "rss_gems_01" }, "--scene", "mainMenu", "--server", server.Address);
                At(gems, "flash> UpdateCurrency(400|52)");
            }
        }

        [Fact]
        public void RestoringPurchasesOnANewDeviceGrantsTheProPackAgain()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = PlayerPastTutorial(5, 100, 3);
                string output = RunPaid(device, Store + "tap SETTINGS\nwait 1\ncall SettingsPage ButtonEvent_RestorePurchases\nwait 2\n" + Sync,
                    new[] { "rss_pro_pack" }, "--server", server.Address);

                // The account's pro pack comes back: its gems (not doubled, as a restore) and the spider wrangler.
                int restored = At(output, "[StoreManagerBase] Granting restored purchase of 'ProPack'.");
                At(output, "label UI Root/UI/TextAlertPopup/Text: Your purchases have been restored.", restored);
                Assert.Equal("553", StartRunner.Pref(device, "Gems"));
                Assert.Equal("True", StartRunner.Pref(device, "SpiderWrangler"));
                Assert.Equal("10", server.Document("User").GetProperty("OwnedItems").GetString());
            }
        }

        [Fact]
        public void AFlashRestoreOnANewDeviceGivesTheOwnedGoldDoublerBack()
        {
            string device = StartRunner.NewDevice();
            string output = RunPaid(device, FlashSkip + "flash RestorePurchases\nwait 1\nquit\n", new[] { "rss_gold_double" },
                "--scene", "mainMenu", "--server", "127.0.0.1:1");

            int restore = At(output, "[Billing] RestoreTransactions: restoring rss_gold_double");
            int restored = At(output, "FFInAppPurchase: receipt validated for rss_gold_double (restored)", restore);
            At(output, "flash> ConfirmDoublerPurchase(0, THANKS FOR BUYING)", restored);
            Assert.Contains(FlashHabitatTests.Saved(device, "TW-Info").Descendants("item"),
                i => i.Element("key").Value == "PURCHASEDGOLDDOUBLER" && i.Element("value").Value == "true");
        }

        [Fact]
        public void SpidersAreBoughtWithGoldAndUnlockedEarlyWithGems()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = PlayerPastTutorial(5, 300, 10);
                string output = StartRunner.Run(device, Menu + "tap CobaltBluePolaroid\nwait 1\ntap MexicanRedkneePolaroid\nwait 5\nquit\n",
                    "--server", server.Address);

                // Cobalt Blue (level 7) unlocked for 6 gems, then the Mexican Redknee bought for 282 gold.
                int unlocked = At(output, "[Flurry] logEvent Spider Early Unlock {Species=CobaltBlue, LevelGap=2}");
                At(output, "[Flurry] logEvent Spider Purchased {Species=MexicanRedknee}", unlocked);
                Assert.Equal("False", Spider(device, "CobaltBlue", "m_IsLocked"));
                Assert.Equal("False", Spider(device, "CobaltBlue", "m_IsBought"));
                Assert.Equal("True", Spider(device, "MexicanRedknee", "m_IsBought"));
                Assert.Equal("18", StartRunner.Pref(device, "Coins"));
                Assert.Equal("4", StartRunner.Pref(device, "Gems"));
            }
        }

        [Fact]
        public void TheFlashRosterBuysSpidersAndUnlocksThemEarly()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string output = StartRunner.Run(StartRunner.NewDevice(), FlashSkip
                    + "flash TryPurchaseSpider {spiderName=BlueFang,spiderPrice=306,premium=false}\nwait 1\n"
                    + "flash PurchaseEarlyUnlock {spiderName=CobaltBlue,earlyPrice=3}\n"
                    + "flash TryPurchaseSpider {spiderName=Pirate,spiderPrice=60,premium=true}\nquit\n", "--scene", "mainMenu", "--server", server.Address);

                // Blue Fang for 306 of the 400 gold (its goal pays 150 gold and a gem), Cobalt Blue unlocked for 3 of
                // the 3 gems; the Pirate's 60 gems are not there, so the gold store opens.
                int bought = At(output, "flash> UpdateCurrency(94|2)");
                int goal = At(output, "[GoalSystem] Goal complete: BuySpiders-3", bought);
                int asPurchased = At(output, "flash> SetAsPurchased()", goal);
                int unlocked = At(output, "flash> EarlyUnlockSuccess()", asPurchased);
                int refused = At(output, "Purchase request for spider: Pirate priced at: 60", unlocked);
                At(output, "flash> OpenParchmentStore(Gold)", refused);
                Assert.Equal(1, output.Split("flash> SetAsPurchased()").Length - 1);
            }
        }

        [Fact]
        public void GemsConvertIntoTheGoldASpiderNeeds()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = PlayerPastTutorial(5, 100, 5);
                string output = StartRunner.Run(device, Menu + "tap MexicanRedkneePolaroid\nwait 1\ncall ConvertGems YesButton\nwait 1\n"
                    + "tap MexicanRedkneePolaroid\nwait 5\nquit\n", "--server", server.Address);

                // 182 gold short: 4 gems make 200 gold, then the spider is bought.
                int offer = At(output, "label UI Root/UI/ConvertPopup/ConvertGems/GemAmountText: 4");
                int gold = At(output, "label UI Root/UI/CurrencyButton/CoinText: 300", offer);
                At(output, "[Flurry] logEvent Spider Purchased {Species=MexicanRedknee}", gold);
                Assert.Equal("18", StartRunner.Pref(device, "Coins"));
                Assert.Equal("1", StartRunner.Pref(device, "Gems"));
            }
        }

        [Fact]
        public void TheFlashConversionCoversTheMissingGoldOrSendsThePlayerToTheStore()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string output = StartRunner.Run(StartRunner.NewDevice(), FlashSkip
                    + "flash TryPurchaseSpider {spiderName=RioGrandeGold,spiderPrice=436,premium=false}\nflash AttemptActiveConversion\n"
                    + "flash TryPurchaseSpider {spiderName=RioGrandeGold,spiderPrice=436,premium=false}\nwait 1\n"
                    + "flash TryPurchaseSpider {spiderName=MexicanFireleg,spiderPrice=471,premium=false}\nflash AttemptActiveConversion\nquit\n",
                    "--scene", "mainMenu", "--server", server.Address);

                // 36 gold short: a gem for 50 gold, then the spider is bought with 450; later 7 gems would be needed
                // and the player has 2, so the gold store opens instead.
                int offer = At(output, "flash> DisplayCurrencyConversion(Convert 1 Gem into 50 Gold?)");
                int shower = At(output, "flash> TriggerCurrencyShower(gold, 16)", offer);
                int bought = At(output, "flash> UpdateCurrency(14|1)", shower);
                int second = At(output, "flash> DisplayCurrencyConversion(Convert 7 Gems into 350 Gold?)", bought);
                At(output, "flash> OpenParchmentStore(Gold)", second);
            }
        }

        [Fact]
        public void TheChildLockStopsMoneyPurchasesAndPointsToTheOptions()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = PlayerPastTutorial(5, 100, 3, "\"ChildLockActive\":\"s:True\"");
                string output = RunPaid(device, Store + "tap Gems02\nwait 1\ncall ChildLockPopup ButtonEvent_OptionsButton\nwait 1\n"
                    + "tap Gems02\nwait 1\ncall ChildLockPopup ButtonEvent_ContinueButton\nwait 1\nquit\n", new[] { "rss_gems_01" }, "--server", server.Address);

                // Even a paid purchase is not made; the options button opens the settings, continue closes the card.
                int locked = At(output, "label UI Root/MenuUI/ChildLockPopup/Description: Purchases are blocked while the child lock is on.");
                At(output, "label UI Root/MenuUI/SettingsPopup/Settings/ChildLock/Description: Child lock is on.", locked);
                Assert.DoesNotContain("[Billing] InitiatePurchase", output);
                Assert.DoesNotContain("call: no active ChildLockPopup", output);
                Assert.Equal("3", StartRunner.Pref(device, "Gems"));
            }
        }

        [Fact]
        public void AnActiveSaleDiscountsTheRosterAndTheStoreAndSellsTheDiscountItem()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = PlayerPastTutorial(5, 100, 70);
                string output = StartRunner.Run(device, Store + "tap Gems01\nwait 2\ntap StoreButton\nwait 1\ntap BACK\nwait 3\n"
                    + "tap RobotPolaroid\nwait 2\nquit\n", "--server", server.Address);

                // The server's sales: the Robot at 25% off on the roster, the smallest gem bundle on sale in the store
                // (its discount twin is what is bought) and the store button's sale badge.
                int roster = At(output, "label UI Root/MenuUI/RosterMenu/Grid/RobotPolaroid/SalePrefab(Clone)/DiscountCost: 60");
                int tile = At(output, "label UI Root/MenuUI/StoreMenu/Grid/Gems01/SaleTimerLabel: ", roster);
                At(output, "label UI Root/UI/StoreButton/SaleTimerText: ", tile);
                int discount = At(output, "[Billing] InitiatePurchase(rss_discount_gems_00): not paid, purchase fails", tile);
                // Back on the roster, the Robot costs its sale price of 60 gems.
                int robot = At(output, "[Flurry] logEvent Spider Purchased {Species=Robot}", discount);
                At(output, "label UI Root/UI/CurrencyButton/GemText: 10", robot);
                // Pressing the store button in the store scrolls to the sale item.
                Assert.DoesNotContain("Exception", output);
                Assert.Equal("True", Spider(device, "Robot", "m_IsBought"));
            }
        }

        [Fact]
        public void TheFlashStoreShowsTheSalesAndSellsTheDiscountItem()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string output = StartRunner.Run(StartRunner.NewDevice(), FlashMenu + "wait 1\nflash CheckForCurrencySaleRequirement\n"
                    + "flash RequestStoreSaleData {bar0.itemID=GemBundle1,bar0.panelType=Gems,bar1.itemID=GemBundle2,bar1.panelType=Gems} bar 2\n"
                    + "flash CheckForSaleItemForAdvert advert saleMC Robot true\nflash TriggerAdvertScreen normal Robot \"25% off\" 60 false true Robot\n"
                    + "flash MakeStorePurchase GemBundle1 false\nwait 1\nquit\n", "--scene", "mainMenu", "--server", server.Address);

                // The gem bundle on sale shows its discount twin's price, the Robot its discounted gems; buying the
                // bundle buys the discount twin (not paid here).
                int badge = At(output, "flash> SetCurrencySaleVisibility(true)");
                int bar = At(output, "flash> SwapToSale(0.99)", badge);
                Assert.Equal(1, output.Split("flash> SwapToSale(").Length - 1);
                int advert = At(output, "flash> StartSpiderSale(60)", bar);
                int screen = At(output, "flash> TriggerAdvertScreen(normal|Robot|25% off|60|NO|YES|Robot)", advert);
                At(output, "[Billing] InitiatePurchase(rss_discount_gems_00): not paid, purchase fails", screen);
            }
        }

        [Fact]
        public void PurchasesThePlayerCannotMakeAreRefused()
        {
            using (ServerRunner server = new ServerRunner())
            {
                // Below level 5 the store stays shut.
                string young = StartRunner.Run(PlayerPastTutorial(4, 0, 0), Menu + "tap StoreButton\nwait 1\nquit\n", "--server", server.Address);
                At(young, "label UI Root/UI/TextAlertPopup/Text: The store opens at level 5.");
                Assert.DoesNotContain("StoreMenu/Grid", young);

                // Without gems: a special spider, gold bought with gems and a conversion are all refused, and the
                // spider's price takes the player to the store.
                string device = PlayerPastTutorial(5, 0, 0);
                string output = StartRunner.Run(device, Menu + "tap PiratePolaroid\nwait 3\ntap Gold01\nwait 2\ntap BACK\nwait 3\n"
                    + "tap BlueFangPolaroid\nwait 1\ncall ConvertGems YesButton\nwait 1\nquit\n", "--server", server.Address);
                At(output, "[PlayerData] Not enough gems: 0 of 60.");
                At(output, "[PlayerData] Not enough gems: 0 of 1.");
                At(output, "[PlayerData] Not enough gold: 0 of 306, offering 7 gems.");
                At(output, "[PlayerData] Not enough gems: 0 of 7.");
                Assert.DoesNotContain("BoughtPopup", output);
                Assert.Equal("False", Spider(device, "Pirate", "m_IsBought"));
                Assert.Equal("0", StartRunner.Pref(device, "Coins"));
                Assert.Equal("0", StartRunner.Pref(device, "Gems"));
            }
        }
    }
}

/// <summary>
/// Run in the start's process (DOTNET_STARTUP_HOOKS) before its Main: this test code marks the products listed in
/// GAME_TESTS_PAID as paid in the billing stand-in. Nothing in the game or the start does so.
/// </summary>
internal class StartupHook
{
    public const string PaidProducts = "GAME_TESTS_PAID";

    public static void Initialize()
    {
        string paid = Environment.GetEnvironmentVariable(PaidProducts);
        if (string.IsNullOrEmpty(paid)) return;
        foreach (string product in paid.Split(','))
            UnityEngine.Purchasing.UnityPurchasing.SetPaidForTest(product);
    }
}
