using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstSceneLoadsAndItsFramesRunTheGameLoader()
        {
            string output = StartRunner.Run(StartRunner.NewDevice(), "frames 10\nwait 5\nquit\n", "--server", "127.0.0.1:1");

            Assert.Contains("> frames 10", output);
            // The launch the game's code runs: the starting currency from Player/Data, then the first-load welcome.
            Assert.Contains("label UI Root/UI/CurrencyButton/CoinText: 350", output);
            Assert.Contains("label UI Root/MenuUI/WelcomeMessage/Title: Welcome!", output);
        }

        [Fact]
        public void AFlashLineReachesTheScaleformSceneMovie()
        {
            string output = StartRunner.Run(StartRunner.NewDevice(), "frames 30\nflash RequestQuestData quests\nframes 2\nquit\n",
                "--scene", "mainMenu", "--server", "127.0.0.1:1");

            // ScaleformCam made its movie; the movie's quest request answers with the goals the game has active.
            Assert.Contains("flash> LoadNewMenuInstantly(MainMenu)", output);
            Assert.Contains("flash> ProcessGoalData(Reveal your first creepy arachnid", output);
        }

        [Fact]
        public void ACallIsAButtonsClickAndPassesNoArguments()
        {
            // Billing's callback and a currency grant take arguments, so no typed line reaches them.
            string device = StartRunner.NewDevice();
            string output = StartRunner.Run(device, "wait 5\ncall SpidersStoreManager OnUnrequestedPurchase rss_gems_05\n"
                + "call PlayerDataController AddGems 5\nwait 1\nquit\n", "--server", "127.0.0.1:1");

            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(output, "call: needs <Type> <Method> and takes no arguments").Count);
            Assert.DoesNotContain("Granting restored purchase", output);
            Assert.Equal("1", StartRunner.Pref(device, "Gems"));
        }
    }
}
