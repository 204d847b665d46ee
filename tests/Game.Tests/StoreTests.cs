using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>The store and currency jobs (C1-C7) from the start, in the NGUI game and the Scaleform menu.</summary>
    public class StoreTests
    {
        private const string Menu = "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n";
        private const string Store = Menu + "call StoreButton OnPress\nwait 3\n";
        // The cloud sync the menu runs once a minute, then quit.
        private const string Sync = "wait 61\nquit\n";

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

        private static int At(string output, string line, int from = 0)
        {
            int index = output.IndexOf(line, from);
            Assert.True(index >= 0, "missing: " + line + "\n" + output);
            return index;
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
