using System;
using System.IO;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.StartRunner;

namespace Game.Tests
{
    /// <summary>
    /// Social and ads from the start, in the NGUI game and the Scaleform scenes: achievements, Facebook,
    /// rewarded adverts, rating, the newsletter and cross-promotion, and the rules they rest on.
    /// </summary>
    public class SocialTests
    {
        /// <summary>
        /// Same launch script as in CloudSaveTests.
        /// </summary>
        private const string Launch = "wait 5\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n";
        /// <summary>
        /// Opens settings, presses the social connect button and accepts the login; callers answer
        /// the post prompt that follows themselves.
        /// </summary>
        private const string Login = "tap SETTINGS\ncall SettingsPage ButtonEvent_FacebookButton\nanswer Continue\n";

        /// <summary>
        /// Starts straight in the mainMenu scene; the default address has nothing listening, so
        /// these runs play offline unless a server is passed. quit is appended here.
        /// </summary>
        private static string Flash(string device, string input, string server = "127.0.0.1:1")
        {
            return StartRunner.Run(device, "wait 3\n" + input + "quit\n", "--scene", "mainMenu", "--server", server);
        }

        /// <summary>A player who has finished the tutorial and reached level 5 (the store opens), back for a new run.</summary>
        private static string ReturningPlayer(ServerRunner server)
        {
            // One launch first, so the prefs file exists before it is edited.
            string device = StartRunner.NewDevice();
            StartRunner.Run(device, Launch + "quit\n", "--server", server.Address);
            string file = Path.Combine(device, "PlayerPrefs.json");
            JsonObject prefs = JsonNode.Parse(File.ReadAllText(file)).AsObject();
            // Each value keeps the type prefix the prefs file stores with it.
            prefs["TutorialComplete"] = "s:True";
            prefs["Level"] = "i:5";
            File.WriteAllText(file, prefs.ToJsonString());
            return device;
        }

        // Achievements -------------------------------------------------------------------------------------------

        [Fact]
        public void AchievementProgressReachesGooglePlayAndTheSocialButtonListsItOnALaterRun()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = StartRunner.NewDevice();
                // Naming the first spider counts it toward the collection achievements (the rename button the tutorial
                // highlights).
                string first = StartRunner.Run(device, Launch + "tap MexicanRedkneePolaroid\nwait 5\ntap Crate\nwait 8\n"
                    + "call GoalComplete ActivateRewards\nwait 1\ncall GoalCompletePopup StopPopup\nwait 5\n"
                    + "call CrateDeliveryController TriggerRename\nanswer OK Bob\nquit\n", "--server", server.Address);
                // One spider of five is 20%, one of ten is 10%.
                At(first, "[PlayGamesPlatform] ReportProgress(ACHIEVEMENT_ID_SPIDERS_5, 20): now 20%");
                At(first, "[PlayGamesPlatform] ReportProgress(ACHIEVEMENT_ID_SPIDERS_10, 10): now 10%");

                string second = StartRunner.Run(device, Launch + "tap SOCIAL\nquit\n", "--server", server.Address);
                // Sign-in comes only after the tap, not at launch.
                int signIn = At(second, "Authenticating Social Platform.", At(second, "> tap SOCIAL"));
                At(second, "[PlayGamesPlatform] ShowAchievementsUI: ACHIEVEMENT_ID_SPIDERS_5 20%, ACHIEVEMENT_ID_SPIDERS_10 10%", signIn);
                // The progress is stored on the device, which is how the second run can list it.
                Assert.Contains("\"ACHIEVEMENT_ID_SPIDERS_5\":20", File.ReadAllText(Path.Combine(device, "PlayGamesPlatform.json")));
            }
        }

        [Fact]
        public void ScaleformAchievementsGoToPlayGameServicesAndTheGooglePlayButtonListsThem()
        {
            string device = StartRunner.NewDevice();
            // The first press signs in; opening the spider's habitat counts it; back in the menu the second press shows them.
            string output = Flash(device, "flash MenuBarButtonPressed googlePlay\nflash SetSpider MexicanRedknee\n"
                + "flash LoadLevelByName SpiderUnlock\nflash OnTransitionInEnd\nwait 2\n"
                + "flash LoadLevelByName mainMenu\nflash OnTransitionInEnd\nwait 2\nflash MenuBarButtonPressed googlePlay\n");

            int signedIn = At(output, "[PlayGameServices] signed in local player");
            // This service counts steps, not percent: the same one spider is 1 of 5 and 1 of 10.
            int sent = At(output, "[PlayGameServices] incrementAchievement(ACHIEVEMENT_ID_SPIDERS_5, 1): 1 steps", signedIn);
            At(output, "[PlayGameServices] showAchievements: ACHIEVEMENT_ID_SPIDERS_5 1/5 steps, ACHIEVEMENT_ID_SPIDERS_10 1/10 steps", sent);
            Assert.Contains("\"ACHIEVEMENT_ID_SPIDERS_5\":[1,1]", File.ReadAllText(Path.Combine(device, "PlayGameServices.json")));
        }

        // Facebook -----------------------------------------------------------------------------------------------

        [Fact]
        public void FacebookConnectFromSettingsRewardsThePlayerPostsTheInstallAndShowsTheInvite()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = StartRunner.NewDevice();
                // The first login's post prompt is answered Post; the second press of the button,
                // after the wait, logs out.
                string output = StartRunner.Run(device, Launch + Login + "answer Post\nwait 61\n"
                    + "tap SETTINGS\ncall SettingsPage ButtonEvent_FacebookButton\nquit\n", "--server", server.Address);

                int login = At(output, "[FB] LogInWithReadPermissions: logged in local user 'Local Player'");
                int reward = At(output, "label UI Root/UI/BoughtPopup/BoughtTweener/Text: 250 gold added!", login);
                int post = At(output, "[FB] ShareLink posted as local-player_1: http://www.app-website.example/ title '', description 'I just installed", reward);
                At(output, "label UI Root/MenuUI/FbInviteButton: Invite Friends", post);
                int logout = At(output, "[FB] LogOut", post);
                At(output, "label UI Root/MenuUI/SettingsPopup/Settings/FacebookConnect/Text: Connect", logout);
                Assert.Equal("True", StartRunner.Pref(device, "HasLoggedFb"));
                Assert.Equal("True", StartRunner.Pref(device, "PostedInstallToFb"));
                // 600 is the starting 350 plus the 250 login reward.
                Assert.Equal(600, server.Document("User").GetProperty("Coins").GetInt32());
                Assert.True(server.Document("User").GetProperty("HasLoggedFb").GetBoolean());
            }
        }

        [Fact]
        public void ACancelledFacebookLoginGivesNothing()
        {
            string device = StartRunner.NewDevice();
            string output = StartRunner.Run(device, Launch + "tap SETTINGS\ncall SettingsPage ButtonEvent_FacebookButton\nanswer Cancel\nquit\n",
                "--server", "127.0.0.1:1");

            // The game's cancel message must follow the login's own cancel.
            At(output, "FFFacebook: login cancelled.", At(output, "[FB] LogInWithReadPermissions: cancelled"));
            Assert.DoesNotContain("gold added", output);
            Assert.Equal("False", StartRunner.Pref(device, "HasLoggedFb"));
            // 350 is the starting balance, untouched.
            Assert.Equal("350", StartRunner.Pref(device, "Coins"));
        }

        [Fact]
        public void AnInviteRewardsEachNewFriendOnceAndACancelledInviteGivesNothing()
        {
            string device = StartRunner.NewDevice();
            string output = StartRunner.Run(device, Launch + Login + "answer Cancel\nwait 1\n"
                + "tap FbInviteButton\nanswer Send 1001 1002\ntap FbInviteButton\nanswer Send 1002 1003\n"
                + "tap FbInviteButton\nanswer Cancel\nquit\n", "--server", "127.0.0.1:1");

            // Two new friends pay 50, 25 each; the second invite repeats 1002, so only 1003 pays,
            // 25.
            int first = At(output, "label UI Root/UI/BoughtPopup/BoughtTweener/Text: 50 gold added!", At(output, "[FB] AppRequest sent to 1001,1002"));
            At(output, "label UI Root/UI/BoughtPopup/BoughtTweener/Text: 25 gold added!", At(output, "[FB] AppRequest sent to 1002,1003", first));
            At(output, "[Facebook]Invite Data: {\"cancelled\":true}", At(output, "[FB] AppRequest cancelled"));
            // Each friend is recorded once, joined by '|'.
            Assert.Equal("1001|1002|1003", StartRunner.Pref(device, "FBInviteIDs"));
            // 675 = 350 start + 250 login + 50 + 25.
            Assert.Equal("675", StartRunner.Pref(device, "Coins"));
        }

        [Fact]
        public void TheFriendsLevelsPageConnectsThenPostsTheLevelAndReadsTheScores()
        {
            string device = StartRunner.NewDevice();
            // Opens the quest log and sets up the friends' levels page; run once before the login
            // and once after.
            const string Friends = "call QuestButton ButtonEvent_ShowQuestLog\ncall FriendsLvl Init\n";
            string output = StartRunner.Run(device, Launch + Friends + "call FriendsLvl ButtonPressed\nanswer Continue\nanswer Cancel\n"
                + Friends + "answer Continue\nquit\n", "--server", "127.0.0.1:1");

            int connect = At(output, "label UI Root/UI/QuestsPopup/FriendsLvl/Connect/Text: Connect to Facebook to see your friends' levels.");
            int login = At(output, "[FB] LogInWithReadPermissions: logged in local user", connect);
            int waiting = At(output, "label UI Root/UI/QuestsPopup/FriendsLvl/Waiting/Text: Waiting...", login);
            // Posting the level needs a second login with publish permissions, after the read one.
            int publish = At(output, "[FB] LogInWithPublishPermissions: logged in local user 'Local Player' (id local-player), permissions public_profile,user_friends,publish_actions", waiting);
            // A new player's level, 1, is what goes up as the score.
            int score = At(output, "[FB] API POST /me/scores {score=1}", publish);
            At(output, "[FB] API GET /local-app/scores -> {\"data\":[{\"user\":{\"id\":\"local-player\",\"name\":\"Local Player\"},\"score\":1}]}", score);
        }

        [Fact]
        public void ScaleformFacebookLogsInReadsTheScoresSharesTheLevelAndLogsOut()
        {
            string device = StartRunner.NewDevice();
            string output = Flash(device, "flash LoginToFacebook\nanswer Continue\nanswer Post\nflash RequestFriendScores card\n"
                + "flash ShareLevelUpFacebook\nanswer Post\nflash InviteFacebook\nanswer Cancel\nflash LogoutOfFacebook\n");

            int login = At(output, "[FB] LogInWithPublishPermissions: logged in local user 'Local Player' (id local-player), permissions photo_upload,publish_stream");
            int scores = At(output, "flash> SetFriendData(NO_FRIENDS)", At(output, "[FB] API POST /me/scores", login));
            int share = At(output, "[Facebook]PostAboutLevelUp complete, checking error", At(output, "[FB] ShareLink posted as local-player_2", scores));
            At(output, "flash> SetFacebookStatus(NO)", At(output, "[FB] LogOut", At(output, "[FB] AppRequest cancelled", share)));
            // The share's brag reads the friends already bragged to from the user store, which holds the Flash player's.
            Assert.DoesNotContain("Exception", output);
            Assert.Equal("True", StartRunner.Pref(device, "HasLoggedFb"));
            // Empty because the only invite in this run was cancelled.
            Assert.Equal("", StartRunner.Pref(device, "FBInviteIDs"));
        }

        [Fact]
        public void TheScaleformInviteOfTwoFriendsPaysAndRecordsThemACancelPaysNothingAndTheShareGivesTheFlashLevel()
        {
            // The Flash tutorial skipped (level 6, 400 gold), then logged in (250 gold).
            string device = StartRunner.NewDevice();
            string output = Flash(device, "flash SkipTutorial\nanswer OK\nflash OnTransitionInEnd\nwait 1\nflash OnTransitionOutStart\nflash OnTransitionOutEnd\n"
                + "flash LoginToFacebook\nanswer Continue\nanswer Post\nflash InviteFacebook\nanswer Send 3001 3002\nwait 1\n"
                + "flash InviteFacebook\nanswer Cancel\nwait 1\nflash ShareLevelUpFacebook\nanswer Post\n");

            // In the Scaleform scene the popup sits under UI, not UI Root.
            int invited = At(output, "label UI/BoughtPopup/BoughtTweener/Text: 50 gold added!", At(output, "[FB] AppRequest sent to 3001,3002"));
            int cancelled = At(output, "[FB] AppRequest cancelled", invited);
            // Nothing is paid after the cancel.
            Assert.DoesNotContain("Text: 50 gold added!", output.Substring(cancelled));
            // Level 6 is the level the skipped tutorial leaves.
            At(output, "[FB] ShareLink posted as local-player_3: http://www.app-website.example/ title '', description 'I just achieved Spider Keeper Grade 2 Level 6 on Real VelreLor.'", cancelled);
            Assert.Equal("3001|3002", StartRunner.Pref(device, "FBInviteIDs"));
            // 700 = 400 after the skip + 250 login + 50 for the two friends.
            At(output, "flash> UpdateCurrency(700|2)", At(output, "[FB] AppRequest sent to 3001,3002"));
        }

        [Fact]
        public void TheScaleformLevelUpShareRightAfterTheFirstLevelUpPostsThatLevel()
        {
            // The crate brings the first level-up; the share must name level 2, not the level
            // before it.
            string output = FlashSaveTests.Run(StartRunner.NewDevice(), FlashSaveTests.Habitat + "tap Crate\nwait 8\nflash ShareLevelUpFacebook\nanswer Continue\nanswer Post\nquit\n");

            At(output, "description 'I just achieved Arachnid Amateur Grade 2 Level 2 on Real VelreLor.'", At(output, "flash> TriggerPopup(LevelUp|2)"));
        }

        // Adverts ------------------------------------------------------------------------------------------------

        [Fact]
        public void TheMenusAdButtonShowsAVideoAndGivesTheServersGemReward()
        {
            using (ServerRunner server = new ServerRunner())
            {
                // The menus set the button up when they open again: here after the day's prize (yesterday's was taken).
                string device = ReturningPlayer(server);
                string file = Path.Combine(device, "PlayerPrefs.json");
                JsonObject prefs = JsonNode.Parse(File.ReadAllText(file)).AsObject();
                // The date is written in the current culture's format, as DateTime's ToString
                // gives it.
                prefs["LastRewardString"] = "s:" + DateTime.Today.AddDays(-1);
                File.WriteAllText(file, prefs.ToJsonString());
                string output = StartRunner.Run(device, "wait 8\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n"
                    + "tap DailyPrizeCrate2\nwait 5\ncall DailyPopup StopPopup\nwait 3\ncall AdButton ButtonEvent_WatchAdvert\nwait 1\nquit\n", "--server", server.Address);

                // The button shows the server's reward before it is pressed.
                int shown = At(output, "label UI Root/MenuUI/AdButton/RewardText: +5");
                int played = At(output, "FFVungle: video shown for space MainMenuVideo and played to its end.", shown);
                At(output, "label UI Root/UI/BoughtPopup/BoughtTweener/Text: 5 gems added!", played);
                // The network that played it stocks the space again for the next showing.
                At(output, "FFVungle: video ready for space MainMenuVideo", played);
                Assert.Equal("6", StartRunner.Pref(device, "Gems"));
            }
        }

        [Fact]
        public void ScaleformVideosPayGoldHappinessAndHealth()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = StartRunner.NewDevice();
                string output = Flash(device, "flash VideoForGoldButtonPressed\nwait 1\nflash SetSpider MexicanRedknee\n"
                    + "flash LoadLevelByName SpiderUnlock\nflash OnTransitionInEnd\nwait 2\n"
                    + "flash WatchAdvertForHappiness x\nwait 1\nflash WatchAdvertForHealth x\nwait 1\n", server.Address);

                // The server's priority list for the space (Flurry, Vungle, AdColony): Flurry has none, Vungle plays.
                int gold = At(output, "flash> ConfirmGoldPurchase(10, THANKS!)", At(output, "FFVungle: video shown for space MainMenuVideo"));
                int happiness = At(output, "flash> SetHappinessData(90|", At(output, "[Flurry] logEvent AdvertForHappiness", gold));
                At(output, "flash> SetHealthData(90|", At(output, "[Flurry] logEvent AdvertForHealth", happiness));
                Assert.Equal("20", StartRunner.Pref(device, "PlayerStats_Gold"));
            }
        }

        [Fact]
        public void WithNoAdvertNetworkHavingAVideoTheCodesMessageShowsAndNothingIsPaid()
        {
            string data = StartRunner.NewDevice();
            // Only one provider is listed, both by default and for the space, so the network that
            // plays the video in the other tests is left out.
            File.WriteAllText(Path.Combine(data, "AdPriority.json"), "{\"Default\":{\"AllProviders\":[\"Flurry\"],\"VideoReward\":10,"
                + "\"Sectors\":[{\"Name\":\"MainMenuVideo\",\"Providers\":[\"Flurry\"]}]}}");
            // null starts from a new state, as with no argument; data holds the priority file
            // written above.
            using (ServerRunner server = new ServerRunner(null, data))
            {
                string device = StartRunner.NewDevice();
                string output = Flash(device, "flash VideoForGoldButtonPressed\nwait 1\n", server.Address);

                At(output, "flash> TriggerGeneralPopup(No Videos, Sorry, there aren't any videos available right now. Try again later.)",
                    At(output, "Plugin: Vungle Not in the priority list for adSpace."));
                Assert.DoesNotContain("ConfirmGoldPurchase", output);
                // The gold pref is never written, not even as 0.
                Assert.Null(StartRunner.Pref(device, "PlayerStats_Gold"));
            }
        }

        // Rating, newsletter and cross-promotion -----------------------------------------------------------------

        [Fact]
        public void TheRateTileOpensTheMarketOnceAndMarksTheAppRated()
        {
            using (ServerRunner server = new ServerRunner())
            {
                string device = ReturningPlayer(server);
                string output = StartRunner.Run(device, "wait 8\ncall WelcomeMessagePopup ButtonEvent_Continue\nwait 3\n"
                    + "tap StoreButton\nwait 5\ntap Rate\nwait 1\ntap Rate\nwait 1\nquit\n", "--server", server.Address);

                int tile = At(output, "label UI Root/MenuUI/StoreMenu/Grid/Rate/Price: Rate App");
                int url = At(output, "Application.OpenURL: market://details?id=com.example.app", tile);
                // No second store page opens for the second tap.
                Assert.Equal(-1, output.IndexOf("Application.OpenURL", url + 1));
                Assert.Equal("True", StartRunner.Pref(device, "HasRatedApp"));
            }
        }

        [Fact]
        public void ScaleformRatingOpensTheMarketAndPaysTheRateReward()
        {
            string device = StartRunner.NewDevice();
            string output = Flash(device, "flash OnIAPGetData\nflash RateApp\nflash RatePromptResponse true\n");

            int prompt = At(output, "flash> TriggerPopup(rate)");
            // The market page opens between the prompt and the payment.
            int url = At(output, "Application.OpenURL: market://details?id=com.example.velrelor", prompt);
            At(output, "flash> ConfirmRating()", At(output, "flash> ConfirmGoldPurchase(100, THANKS)", url));
            // A new device has no gold pref before any payment (see the no-video test), so 100 is
            // the rate reward alone.
            Assert.Equal("100", StartRunner.Pref(device, "PlayerStats_Gold"));
        }

        [Fact]
        public void TheNewsletterSubscribesOnlyAValidAddress()
        {
            string device = StartRunner.NewDevice();
            const string SignUp = "flash NewsletterSignUp\nanswer Enter {0}\nanswer Enter {1}\n";
            // Three tries: an empty address, one with no dot after the @, and a valid one; each
            // refusal is dismissed with OK.
            string output = Flash(device, string.Format(SignUp, "", "Ann") + "answer OK\n" + string.Format(SignUp, "ann@mail", "Ann")
                + "answer OK\n" + string.Format(SignUp, "ann.lee@example.com", "Ann Lee"));

            // The empty and the malformed address are refused by the game's own check; the valid one is subscribed
            // whole, though longer than a name may be.
            int refused = At(output, "NativeDialogs: \"Email Failure\"", At(output, "> answer Enter Ann"));
            At(output, "NativeDialogs: \"Email Failure\"", At(output, "> answer Enter ann@mail", refused));
            int subscribed = At(output, "FFMailChimp: subscribe ann.lee@example.com (Ann Lee) to list YOUR_MAILCHIMP_LIST_ID");
            At(output, "flash> ConfirmNewsletterSignup()", subscribed);
            // First and last match coincide, so the subscribe happened exactly once.
            Assert.Equal(output.IndexOf("FFMailChimp"), output.LastIndexOf("FFMailChimp"));
        }

        [Fact]
        public void TheCrossPromotionAdvertsOpenTheirStorePages()
        {
            string output = Flash(StartRunner.NewDevice(), "flash LocalAdPressed phobia\nflash LocalAdPressed stress\n");

            // The phobia page must open first, then the stress page.
            At(output, "Application.OpenURL: market://details?id=STRESS_APP_STORE_ID", At(output, "Application.OpenURL: market://details?id=PHOBIA_APP_STORE_ID"));
        }
    }
}
