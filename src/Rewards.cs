/*
 * Holds fixed reward tables and amounts as public static arrays and constants, with no logic of
 * its own.
 */
using UnityEngine;

public class Rewards : MonoBehaviour {

    /// <summary>
    /// These arrays are static but not readonly, so their elements can be changed at run time.
    /// </summary>
    public static int[] m_ResponseGold = { 5, 10, 15, 20, 25 };
    public static int[] m_ResponseXP = { 10, 20, 30, 40, 50 };

    public static int[] m_TimeRewardGold = { 5, 5, 5, 5, 5 };
    public static int[] m_TimeRewardXP = { 10, 10, 10, 10, 10 };

    //AR Rewards
    public const int m_ARMinutesStep = 2;

    public const int m_INFO_UNLOCK_REWARD = 40;

    public const int m_SCREEN_CLEAN_STEP = 20;
    public const int m_SCREEN_CLEAN_REWARD = 20;

    public const int m_FACEBOOK_CONNECT = 250;
    public const int m_FACEBOOK_PICTURE = 50;
    public const int m_NEWSLETTER = 250;
}
