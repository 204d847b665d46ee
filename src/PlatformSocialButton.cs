/*
 * Signs in through FFAchievementManager when the social button is clicked and opens the
 * achievements UI only if sign-in succeeds.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class PlatformSocialButton : SingletonMonoBehaviour<PlatformSocialButton>
{
    static FFAchievementManager.AchievmentCallback _signInCallback;

    public void OnSocialClick()
    {
        FFAchievementManager.Instance.SignIn((bool lSuccess) =>
            {
                if (lSuccess)
                {
                    Social.ShowAchievementsUI();
                }
            });
    }
}
