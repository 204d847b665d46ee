/*
 * Wraps the Facebook SDK for the game: it handles login and permission checks, screenshot,
 * level-up and install posts, the player's level as a score, rewards for friend invites, and
 * friends' scores for brag and overtake goals. Most requests are asynchronous. Their results
 * arrive in SDK callbacks, which then update User settings, coins, popups and GoalSystem
 * objectives. State shared across calls lives in static fields: the photo permission retry
 * counter, the flag that defers a level-up post until login, the last fetched score list and the
 * pending score callback. Lists of invited and bragged-to IDs are stored as '|'-joined strings in
 * User settings, and are mirrored into Player data when a ScaleformMovie instance exists.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public static class VelreLorFacebook
{
    /// <summary>
    /// One entry from the app scores request; level holds the value read from the score field, so
    /// score and level always return the same number.
    /// </summary>
    public class UserScore
    {
        public string id;
        public string name;
        public int level;
        // The score posted to Facebook is the player level.
        public int score { get { return level; } }

        public UserScore(string userID, string userName, int userLevel)
        {
            id = userID;
            name = userName;
            level = userLevel;
        }
    }


    //Please use http protocol not https, there is a bug in unitys 'Application.OpenURL' function with querystring parameters
    public const string WEBSITE_URL = "http://www.app-website.example/";
    public const string LOGO_URL = "https://static.app-website.example/app_icon512.png";
    public const int REWARD_PER_INVITE = 25;
    /// <summary>
    /// Requested at login and checked by the parameterless CheckPermissions overload; every entry
    /// must be granted for that check to pass.
    /// </summary>
    public static List<string> READ_PERMISSIONS = new List<string>() { "public_profile", "user_friends" };
    /// <summary>
    /// Requested through a re-login when a screenshot post finds the publish permission missing.
    /// </summary>
    public static List<string> PUBLISH_PERMISSIONS = new List<string>() { "publish_actions" };

    public const string RED_LEVEL_IMG = "";
    public const string BRONZE_LEVEL_IMG = "";
    public const string SILVER_LEVEL_IMG = "";
    public const string GOLD_LEVEL_IMG = "";


    /// <summary>
    /// Placeholder in each spiderStrings template; _GetSpiderPostString replaces it with the
    /// species name.
    /// </summary>
    public const string SPIDER_TOKEN = "$SPIDER";

    /// <summary>
    /// Set when a level-up post is requested while logged out; _LoginPermCheckCallback reads it
    /// after login and posts the level-up instead of the install message.
    /// </summary>
    static bool _levelUpPostOnLogin = false;
    /// <summary>
    /// Counts permission checks for the current screenshot request; being static, it is shared by
    /// all requests, and each PostScreenshot call restarts it at 0.
    /// </summary>
    static int m_PhotoPermisionRetryCount = 0;

    public static void PostAboutSpider(string species)
    {
    }

    /// <summary>
    /// Posts a screenshot.
    /// Please note a callback only comes back with success if 
    /// sharing was done via the FB sdk, anything else will return success regardless
    /// </summary>
    /// <param name="screenshotPath">Screenshot path.</param>
    public static void PostScreenshot(string screenshotPath, bool increaseSharePhotoGoal, Action<bool> lResultCallback)
    {
        // Reset before the first attempt so each new request starts its own count of permission
        // checks.
        m_PhotoPermisionRetryCount = 0;
        DebugLog("PostScreenshot called for file: " + screenshotPath);
        _InternalPhotoRetry(screenshotPath, increaseSharePhotoGoal, lResultCallback);
    }

    private static void _InternalPhotoRetry(string lScreenshotPath, bool lIncreaseSharePhotoGoal, Action<bool> lResultCallback)
    {
        // Incremented before the test, so the first attempt runs with a count of 1.
        m_PhotoPermisionRetryCount++;
        if (m_PhotoPermisionRetryCount <= 3)
        {
            DebugLog("Checking facebook permissions for screenshot posting, retry count is: " + m_PhotoPermisionRetryCount);
            CheckPermissions(new List<string>() { "publish_actions" },
                (bool lHasPerms) =>
                {
                    DebugLog("Result of perms check is: " + lHasPerms);
                    if (lHasPerms)
                    {
                        // Permission present: go straight to the upload, which reports its outcome
                        // through lResultCallback.
                        _PostScreenshot(lScreenshotPath, lIncreaseSharePhotoGoal, lResultCallback);
                    }
                    else
                    {
                        DebugLog("Attempting re-loging with publish perms request.");
                        
                        // The retry counter stops this path from looping if the player declines.
                        FB.LogInWithPublishPermissions(PUBLISH_PERMISSIONS, (ILoginResult lResult) =>
                            {
                                if (string.IsNullOrEmpty(lResult.Error))
                                {
                                    // Setting the counter to 2 means the next _InternalPhotoRetry
                                    // call raises it to 3, so only one more permission check runs
                                    // after a successful re-login; if publish_actions is still
                                    // missing, that check logs in again and the call after it
                                    // fails the request.
                                    m_PhotoPermisionRetryCount = 2;
                                    _InternalPhotoRetry(lScreenshotPath, lIncreaseSharePhotoGoal, lResultCallback);
                                }
                                else
                                {
                                    DebugLogError("Failed to get re-log for permissions.");
                                    // A login result carrying an error ends the request with
                                    // false, without another permission check.
                                    if (lResultCallback != null) { lResultCallback(false); }
                                }
                            }
                        );
                    }
                }
            );
        }
        else
        {
            DebugLogError("Permission retry failed too many times, ignoring phot post request.");
            if (lResultCallback != null) { lResultCallback(false); }
        }
    }

    static void _PostScreenshot(string screenshotPath, bool increaseSharePhotoGoal, Action<bool> lResultCallback)
    {
        DebugLog("VelreLorFacebook.PostScreenshot called.");
        // When FFFacebook reports no login, the method returns without ever calling
        // lResultCallback.
        if (FFFacebook.IsLoggedIn())
        {
            DebugLog("Calling FFFacebook.PostImage");

            //Bail if file doesn't exist
            if (!System.IO.File.Exists(screenshotPath) || SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo == null)
            {
                // Both the file and the current spider info are required because the caption names
                // the spider's localSpecies; the callback gets false before the error dialog
                // opens.
                if (lResultCallback != null) { lResultCallback(false); }
                NativeDialogs.Instance.ShowMessageBox("Error", "An error occured, unable to share screenshot at this time.", new string[] { "Ok" }, false, (string btn) => { });
                return;
            }


            // The whole file is read into memory and posted with the caption and WEBSITE_URL. The
            // result arrives later in the lambda, while the tracking and goal code below runs
            // right away, before the post has succeeded.
            FFFacebook.PostImage(System.IO.File.ReadAllBytes(screenshotPath),
                string.Format("Check out this awesome {0} that I collected with Real VelreLor!", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.localSpecies),
                WEBSITE_URL, (IGraphResult lResult) =>
                {
                    if (lResult.Error != null)
                    {
                        DebugLog("Image post error, response:\n" + lResult.Error);
                        SingletonMonoBehaviour<UI>.Instance.ImageSavedPopup.StartPopup(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.UploadFailed));
                        if (lResultCallback != null) { lResultCallback(false); }
                        return;
                    }

                    SingletonMonoBehaviour<UI>.Instance.ImageSavedPopup.StartPopup(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.UploadComplete));
                    // Only a successful upload grants 50 coins; an error result shows the failure
                    // popup and grants none.
                    SingletonMonoBehaviour<PlayerDataController>.Instance.AddCoins(50);

                    if (lResultCallback != null) { lResultCallback(true); }
                }
            );

            // Track image post count
            if (!SingletonMonoBehaviour<User>.Instance.GetBool("PostedImageToFb"))
            {
                if (RSPCore.useAnalytics)
                {
                    SpidersMetrics.LogEvent("First Screenshot Shared");
                }
                // Once this flag is set, every later share takes the else branch and logs
                // 'Additional Screenshot Share'.
                SingletonMonoBehaviour<User>.Instance.SetSettingCloud("PostedImageToFb", true);
                // In a Flash launch the Flash player keeps these records too: the mapping at the next launch
                // (VersionUpdater.UpdateToPlayerPrefsSystem) reads them from there.
                if (ScaleformMovie.instance != null) { Player.instance.data.SetData("HasPostedImageToFacebook", true); }
            }
            else if (RSPCore.useAnalytics)
            {
                SpidersMetrics.LogEvent("Additional Screenshot Share");
            }
            // The SHARE_PHOTO goal moves only when the caller asked for it and a GoalSystem
            // instance exists.
            if (GoalSystem.instance != null && increaseSharePhotoGoal)
            {
                GoalSystem.instance.ModifyObjectiveValue("SHARE_PHOTO", 1);
            }
        }
    }

    /// <summary>
    /// When logged out, the post is deferred: the flag makes _LoginPermCheckCallback call
    /// _PostAboutLevelUp once it runs with a true result.
    /// </summary>
    public static void PostAboutLevelUp()
    {
        if (FFFacebook.IsLoggedIn())
        {
            _PostAboutLevelUp();
        }
        else
        {
            DebugLog("Facebook: User not logged in, but requested a share post. trigger login.");
            _levelUpPostOnLogin = true;
            FFFacebook.Login(READ_PERMISSIONS);
        }
    }

    /// <summary>
    /// Skips the Graph permission query and passes true straight to _LoginPermCheckCallback, so
    /// login handling proceeds without checking READ_PERMISSIONS.
    /// </summary>
    public static void OnLoginSuccess()
    {
        //Check permissions to see if fb login was successful
        DebugLog("Login Success, validating user permissions.");
        _LoginPermCheckCallback(true);
    }

    /// <summary>
    /// Invoked last in _LoginPermCheckCallback, after settings, rewards, posts and the score
    /// update.
    /// </summary>
    public static Action OnLoginSuccessCallback;
    
    /// <summary>
    /// Queries /me/permissions and passes true only if the first element of the returned data list
    /// has every requested permission as a key whose value prints as "1". For example, asking for
    /// public_profile and user_friends against an entry holding only public_profile gives false.
    /// With a null callback no request is made. A response without a data key gives true.
    /// </summary>
    public static void CheckPermissions(List<string> permissions, Action<bool> callback)
    {
		// Logs the user ID only when CurrentAccessToken is set.
		DebugLog("Request permissions check: userID = " + (AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : "none"));

        //Check permissions to see if fb login was successful
        if (callback != null)
        {
            FB.API("/me/permissions", Facebook.Unity.HttpMethod.GET, delegate (IGraphResult response) {
                DebugLog("PermissionResponse Error: " + response.Error);
                DebugLog("PermissionResponse Data: " + response.RawResult);

                // An empty RawResult, for example from a failed request, counts as not granted.
                if (!string.IsNullOrEmpty(response.RawResult))
                {
                    var miniData = Facebook.MiniJSON.Json.Deserialize(response.RawResult) as Dictionary<string, object>;
                    if (miniData.ContainsKey("data"))
                    {
                        var dataList = (List<object>)miniData["data"];
                        // Only the first entry of the list is inspected; miniData is reused to
                        // hold it.
                        miniData = (Dictionary<string, object>)dataList[0];

                        foreach (var p in permissions)
                        {
                            DebugLog("Checking for permission: " + p);
                            if (!miniData.ContainsKey(p) || !miniData[p].ToString().Equals("1"))
                            {
                                callback(false);
                                return;
                            }
                        }
                    }
                    callback(true);
                }
                else
                {
                    DebugLog("Unable to check permissions, no permission data was returned.");
                    callback(false);
                }
            });
        }

    }

    /// <summary>
    /// Shortcut that checks READ_PERMISSIONS.
    /// </summary>
    public static void CheckPermissions(Action<bool> callback)
    {
        CheckPermissions(VelreLorFacebook.READ_PERMISSIONS, callback);
    }

    /// <summary>
    /// Its only caller is OnLoginSuccess, which passes true; a false value does nothing. It marks
    /// the user connected, rewards the first connection, posts either the deferred level-up or a
    /// one-off install message, and sends the level as a score. It then refreshes the menu invite
    /// button and calls OnLoginSuccessCallback.
    /// </summary>
    static void _LoginPermCheckCallback(bool hasPerms)
    {
        DebugLog("FACEBOOK: Permission check callback result = " + hasPerms);
        if (hasPerms)
        {
            SingletonMonoBehaviour<User>.Instance.SetSetting("CurrentlyFbConnected", true);

            //Has logged for the first time
            if (!SingletonMonoBehaviour<User>.Instance.GetBool("HasLoggedFb"))
            {
                SingletonMonoBehaviour<User>.Instance.SetSettingCloud("HasLoggedFb", true);
                if (ScaleformMovie.instance != null) { Player.instance.data.SetData("Has_Logged_Facebook", true); }

                //Reward player for enabling facebook
                if (FB.IsLoggedIn)
                {
                    SingletonMonoBehaviour<PlayerDataController>.Instance.AddCoins(250);
                    // AddCoins receives 250, while the popup shows 250 * 2 = 500 when the
                    // CoinDoubler setting is true.
                    int lCoins = 250 * (SingletonMonoBehaviour<User>.Instance.GetBool("CoinDoubler") ? 2 : 1);
                    SingletonMonoBehaviour<UI>.Instance.BoughtPopup.StartPopup(true, lCoins, "Gold02");
                }
                else
                {
                    // HasLoggedFb is already set above, so if the SDK reports no login here, this
                    // first-time branch will not run again and its coins are never given.
                    FFFacebook.Login(READ_PERMISSIONS);
                }

                if (RSPCore.useAnalytics)
                {
                    SpidersMetrics.LogEvent("Connected To Facebook");
                }
            }

            if (_levelUpPostOnLogin)
            {
                // The deferred level-up takes the place of the install post: PostedInstallToFb is
                // set so the install message is not sent later.
                _PostAboutLevelUp();

                //Don't post install if we just leveled up.
                SingletonMonoBehaviour<User>.Instance.SetSettingCloud("PostedInstallToFb", true);
                if (ScaleformMovie.instance != null) { Player.instance.data.SetData("HasPostedInstallToFacebook", true); }
            }
            //Share Install
            else if (!SingletonMonoBehaviour<User>.Instance.GetBool("PostedInstallToFb"))
            {
                // The flag is set before posting, so an install post that fails is not retried.
                SingletonMonoBehaviour<User>.Instance.SetSettingCloud("PostedInstallToFb", true); //don't ask again
                if (ScaleformMovie.instance != null) { Player.instance.data.SetData("HasPostedInstallToFacebook", true); }
                if (FFFacebook.IsLoggedIn())
                {
                    FFFacebook.Post("I just installed Real VelreLor for " + (Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android") + ". These tarantulas are awesome!", WEBSITE_URL, LOGO_URL, null);
                }
            }
            // Runs on every successful login, so the scores endpoint receives the current level.
            PostFacebookScore(SingletonMonoBehaviour<User>.Instance.GetInt("Level"));

            if (SingletonMonoBehaviour<MenuUI>.Instance != null && SingletonMonoBehaviour<MenuUI>.Instance.gameObject.activeSelf)
            {
                // The invite button is refreshed only while the menu object is active.
                SingletonMonoBehaviour<MenuUI>.Instance.SetInviteButton();
            }

            //Post info
            if (OnLoginSuccessCallback != null)
            {
                OnLoginSuccessCallback();
            }
        }
    }

    /// <summary>
    /// Post templates; each contains SPIDER_TOKEN once.
    /// </summary>
    public static string[] spiderStrings = new string[] {
			"I just unlocked the $SPIDER spider",
			"I just got a $SPIDER in Real VelreLor. Get your own spider today!",
			"Check out this awesome $SPIDER I got in Real VelreLor, Get your own spider now."
    };

    static string _GetSpiderPostString(string spider)
    {
        // Random.Range with int arguments excludes the upper bound, so the index is 0, 1 or 2 and
        // any template can be picked.
        var lSpiderString = spiderStrings[UnityEngine.Random.Range(0, spiderStrings.Length)];
        lSpiderString = lSpiderString.Replace(SPIDER_TOKEN, spider);
        return lSpiderString;
    }

    static void _PostAboutLevelUp()
    {
        //Get level 
        var lLevel = SingletonMonoBehaviour<User>.Instance.GetInt("Level") % 5; 
        var imgUrl = "";
        if (lLevel == 0)
        {
            imgUrl = RED_LEVEL_IMG;
        }
        else if (lLevel == 1)
        {
            imgUrl = BRONZE_LEVEL_IMG;
        }
        else if (lLevel == 2)
        {
            imgUrl = SILVER_LEVEL_IMG;
        }

        // The message combines the localised text for key "Rank_Level" plus the level number and
        // the number itself, e.g. level 12 looks up "Rank_Level12".
        FFFacebook.Post
        (
			"I just achieved " + SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("Rank_Level" + SingletonMonoBehaviour<User>.Instance.GetInt("Level")) + " Level " + SingletonMonoBehaviour<User>.Instance.GetInt("Level") + " on Real VelreLor.",
            WEBSITE_URL, LOGO_URL,
            delegate (IShareResult response)
            {
                DebugLog("PostAboutLevelUp complete, checking error");

                //Only offer invite if posting went well
                if (string.IsNullOrEmpty(response.Error))
                {
                    DebugLog("No error, offering user brag oppertunity");
                    GetFriendScores(BragFriendsResponse);
                    GoalSystem.instance.ModifyObjectiveValue("POST_LEVEL_UP", 1);
                }
                else
                {
                    DebugLogWarning("Error occured: " + response.Error);
                }
            }
        );
    }

    /// <summary>
    /// Handles an app request result by reading the comma-separated 'to' ID list and adding IDs not
    /// yet in the '|'-joined FBInviteIDs setting. Each new ID earns REWARD_PER_INVITE coins, so
    /// inviting the same friend again pays nothing. Example: stored "a|b" and invited "b,c,d" give
    /// two new IDs, 50 coins, and a stored value of "a|b|c|d".
    /// </summary>
    public static void InviteCallback(IAppRequestResult response)
    {
        DebugLog("Invite Error: " + response.Error);
        DebugLog("Invite Data: " + response.RawResult);

        //Invite if user was not invited
        if (!string.IsNullOrEmpty(response.RawResult))
        {
            DebugLog("Deserializing MiniJSON data...");
            var lMiniJson = Facebook.MiniJSON.Json.Deserialize(response.RawResult) as Dictionary<string, object>;
            DebugLog("JSON data deserialized, detected " + lMiniJson.Count + " items.");
            if (lMiniJson.ContainsKey("to"))
            {
                DebugLog("extract the to data from the dictionary " + (lMiniJson["to"] as string));
                DebugLog("to dict type = " + lMiniJson["to"].GetType());
                // The 'to' value is read as one string and split on commas.
                var invitedIDs = (lMiniJson["to"] as string).Split(',');
                Debug.Log("data variable contains: " + invitedIDs.ToCommaSeparateList());

                DebugLog("recover the data on which id's we have already invited (so we don't reward multilpe times)");

                var inviteString = SingletonMonoBehaviour<User>.Instance.GetString("FBInviteIDs");
                DebugLog("splitting string into list");
                // The length check below keeps an empty stored setting from gaining a leading '|'.
                var invitedInt = new List<string>(inviteString.Split('|'));

                int lNewInvitees = 0;
                DebugLog("checking each object in data for new invites");
                foreach (var value in invitedIDs)
                {
                    DebugLog("checking id against invited ids");
                    if (!invitedInt.Contains(value))
                    {
                        lNewInvitees++;
                        DebugLog("checking length of invitedString");
                        if (inviteString.Length > 0)
                        {
                            inviteString += "|";
                        }

                        DebugLog("adding id to invitedString");
                        inviteString += value;
                    }
                }

                DebugLog("rewarding player if they have done new invites");
                //If new invites, reward the player
                if (lNewInvitees > 0)
                {
                    int lCoinsToAward = REWARD_PER_INVITE * lNewInvitees;

                    //Reward
                    SingletonMonoBehaviour<PlayerDataController>.Instance.AddCoins(lCoinsToAward);

                    //Display
                    int lCoins = lCoinsToAward * (SingletonMonoBehaviour<User>.Instance.GetBool("CoinDoubler") ? 2 : 1);
                    SingletonMonoBehaviour<UI>.Instance.BoughtPopup.StartPopup(true, lCoinsToAward, "Gold01");
                    GoalSystem.instance.ModifyObjectiveValue("INVITE_FRIENDS", lNewInvitees);
                    // The updated ID list is saved only when there was at least one new invitee.
                    SingletonMonoBehaviour<User>.Instance.SetSettingCloud("FBInviteIDs", inviteString);
                    if (ScaleformMovie.instance != null) { Player.instance.data.SetData("FBInviteIDs", inviteString); }
                }

                DebugLog("inviting complete");
            }
        }
        else
        {
            // Reached only when RawResult is empty; a response that lacks a 'to' key ends with no
            // dialog and no reward.
            DebugLog("No 'to' content was returned, unable to process list of invite recipients");
            NativeDialogs.Instance.ShowMessageBox("Facebook Error", "Sorry but there was an error with this request, please try again later.", new string[] { "continue" }, false, (string btn) => { });
        }
    }

    /// <summary>
    /// Filled by GetFriendScores and read by BragFriendsResponse and _OvertakeCallback; null until
    /// the first successful fetch.
    /// </summary>
    public static List<UserScore> lastKnownScores;

    /// <summary>
    /// Sends the level as the 'score' field to /me/scores without a callback, so failures are not
    /// reported; does nothing when not logged in.
    /// </summary>
    public static void PostFacebookScore(int level)
    {
        if (FFFacebook.IsLoggedIn())
        {
            DebugLog("Sending level to Facebook Graph API");

            string url = "/me/scores";
            Facebook.Unity.HttpMethod method = Facebook.Unity.HttpMethod.POST;
            var data = new Dictionary<string, string>();
            data.Add("score", level.ToString());

            FB.API(url, method, null, data);
        }
    }

    /// <summary>
    /// Holds only the latest requested callback; a second GetFriendScores before the first reply
    /// replaces it, so both replies call the newer one.
    /// </summary>
    static Action _onGetFriendScores;

    /// <summary>
    /// Fetches /{AppId}/scores, rebuilds lastKnownScores from scratch and then calls the stored
    /// callback. Each entry needs a user object with id and name and a score that Convert.ToInt32
    /// accepts. If RawResult is empty or has no data key, the list stays as it was and the callback
    /// is not called.
    /// </summary>
    public static void GetFriendScores(Action onGetScores = null)
    {
        _onGetFriendScores = onGetScores;
        DebugLog("Facebook requesting scores for the app..");
        FB.API("/" + FB.AppId + "/scores", Facebook.Unity.HttpMethod.GET, delegate(IGraphResult response)
        {
            DebugLog("GetFriendScores Error: " + response.Error);
            DebugLog("GetFriendScores Data: " + response.RawResult);
            if (!string.IsNullOrEmpty(response.RawResult))
            {
                var data = Facebook.MiniJSON.Json.Deserialize(response.RawResult) as Dictionary<string, object>;
                if (data.ContainsKey("data"))
                {
                    if (lastKnownScores == null)
                    {
                        lastKnownScores = new List<UserScore>();
                    }
                    else
                    {
                        lastKnownScores.Clear();
                    }

                    var userObjArray = data["data"] as List<object>;
                    foreach (var userObj in userObjArray)
                    {
                        var userDict = userObj as Dictionary<string, object>;
                        var userData = userDict["user"] as Dictionary<string, object>;
                        lastKnownScores.Add(new UserScore(userData["id"] as string, userData["name"] as string, Convert.ToInt32(userDict["score"])));
                    }

                    if (_onGetFriendScores != null)
                    {
                        _onGetFriendScores();
                    }
                }
            }
        });
    }

    /// <summary>
    /// Picks friends to brag to: those whose level is above 0 but below the player's level and who
    /// are not already in the '|'-joined FbBragIdList. A listed friend is dropped once their level
    /// exceeds LastLevelBrag, which makes them eligible again. Example: with LastLevelBrag 10 and
    /// the player now at 14, listed friend A at level 12 is removed, then added back as viable
    /// since 12 &lt; 14.
    /// </summary>
    public static void BragFriendsResponse()
    {
        if (lastKnownScores == null || lastKnownScores.Count == 0)
        {
            return;
        }

        var lBraggedTo = SingletonMonoBehaviour<User>.Instance.GetString("FbBragIdList");
        // An empty setting yields an empty list rather than one blank entry.
        var lIDList =  lBraggedTo.Length > 0  ?   new List<string>(lBraggedTo.Split('|')) : new List<string>();   
        var lLevelFromLastBrag = SingletonMonoBehaviour<User>.Instance.GetInt("LastLevelBrag");

        //If levled up since last brag, remove users with higher levels from brag list
        UserScore lUserScore = null;
        for (int i = 0; i < lastKnownScores.Count; i++)
        {
            lUserScore = lastKnownScores[i];
            if (lUserScore.level > lLevelFromLastBrag && lIDList.Contains(lUserScore.id))
            {
                lIDList.Remove(lUserScore.id);
            }
        }

        //Look for new people to brag for
        var lBragViableFriends = new List<string>();
        for (int i = 0; i < lastKnownScores.Count; i++)
        {
            lUserScore = lastKnownScores[i];
            //Skip if this is probably a friend who has not played
            if (lUserScore.level == 0) { continue; }
            if (lUserScore.level < SingletonMonoBehaviour<User>.Instance.GetInt("Level") && !lIDList.Contains(lUserScore.id))
            {
                lBragViableFriends.Add(lUserScore.id);
            }
        }

        //Add all valid fb ids and save
        if (lBragViableFriends.Count > 0)
        {
            // Saving, including the LastLevelBrag update, happens only when at least one friend
            // was added; otherwise the removals above are not stored.
            lIDList.AddRange(lBragViableFriends);

            //Concatenate to string
            lBraggedTo = String.Empty;
            for (int i = 0; i < lIDList.Count; i++)
            {
                if (lBraggedTo.Length > 0)
                {
                    lBraggedTo += "|";
                }

                lBraggedTo += lIDList[i];
            }

            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("FbBragIdList", lBraggedTo);
            if (ScaleformMovie.instance != null) { Player.instance.data.SetData("FacebookBragIdList", lBraggedTo); }

            //Update the level, since we have done a brag
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("LastLevelBrag", SingletonMonoBehaviour<User>.Instance.GetInt("Level"));
            if (ScaleformMovie.instance != null) { Player.instance.data.SetData("LastLevelBrag", SingletonMonoBehaviour<User>.Instance.GetInt("Level")); }
        }
    }

    public static void DetectFriendLevelOvertake()
    {
        if (FFFacebook.IsLoggedIn())
        {
            // Refreshes scores first; the overtake count is taken from the fresh list in the
            // callback.
            GetFriendScores(_OvertakeCallback);
        }
    }

    /// <summary>
    /// Counts friends other than the current user whose level is above 0 and below the player's
    /// level, then sets OVERTAKE_FRIENDS to that count rather than adding to it. Example: friends
    /// at 0, 5 and 20 with the player at 10 give 1. Requires AccessToken.CurrentAccessToken to be
    /// set.
    /// </summary>
    private static void _OvertakeCallback()
    {
        //Bail if we don't have any data to go off
        if (lastKnownScores == null || lastKnownScores.Count == 0)
        {
            return;
        }

        int lOvertakenFriends = 0;
        for (int i = 0; i < lastKnownScores.Count; i++)
        {
            //Bail if this is our user ID
            if (lastKnownScores[i].id.Equals(AccessToken.CurrentAccessToken.UserId)) { continue; }

            //Bail if this is a new friend, who has not played the game
            if (lastKnownScores[i].level > 0 && lastKnownScores[i].level < SingletonMonoBehaviour<User>.Instance.GetInt("Level"))
            {
                lOvertakenFriends++;
            }
        }

        //Post for new victim score
        GoalSystem.instance.SetObjectiveValue("OVERTAKE_FRIENDS", lOvertakenFriends);
    }

    #region LOGGING
    /// <summary>
    /// Each helper prefixes the message with "[Facebook]" and no space, then sends it to the
    /// matching Unity log level.
    /// </summary>
    public static void DebugLog(string lMessage) { Debug.Log(string.Format("[Facebook]{0}", lMessage)); }
    public static void DebugLogWarning(string lMessage) { Debug.LogWarning(string.Format("[Facebook]{0}", lMessage)); }
    public static void DebugLogError(string lMessage) { Debug.LogError(string.Format("[Facebook]{0}", lMessage)); }

    #endregion
}
