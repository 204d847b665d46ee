// Stand-in for the Android Native plugin's PlayServiceUtil: turns the numbers the Play Games service sends into the
// plugin's enums (the numbers are the service's own constants, so the enum value is the number itself).
public static class PlayServiceUtil
{
    public static GPAchievementType GetAchievementTypeById(int id)
    {
        return (GPAchievementType)id;
    }

    public static GPAchievementState GetAchievementStateById(int id)
    {
        return (GPAchievementState)id;
    }

    public static GooglePlayResponceCode GetGPCodeFromInt(int code)
    {
        return (GooglePlayResponceCode)code;
    }
}
