using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// What the first round left of issues 10-14, from the start: the Flash flow's item advert, the adult spider's
    /// achievement and the toy spider's fly catch.
    /// </summary>
    public class LeftoverTests
    {
        private const string Offline = "127.0.0.1:1";

        private static int At(string output, string line, int from = 0)
        {
            int index = output.IndexOf(line, from, StringComparison.Ordinal);
            Assert.True(index >= 0, "missing: " + line);
            return index;
        }

        // Issue 10 C7 --------------------------------------------------------------------------------------------

        [Fact]
        public void AnActiveSaleShowsTheAdvertAfterTheWelcomeScreenAndItsButtonBuysTheSpiderForGems()
        {
            using (ServerRunner server = new ServerRunner())
            {
                // Past the tutorial (its own skip); the welcome screen closes while the server's sales are active.
                Dictionary<string, string> paid = new Dictionary<string, string>
                {
                    ["DOTNET_STARTUP_HOOKS"] = typeof(LeftoverTests).Assembly.Location,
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
    }
}
