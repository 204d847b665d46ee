// Stand-in for the Android Native plugin's enums: GPAchievementType, GPAchievementState, GooglePlayResponceCode (with
// the Play Games service's numbers), GPCollectionType and GPBoardTimeSpan (no value is named by the callers).
public enum GPAchievementType
{
    TYPE_STANDARD = 0,
    TYPE_INCREMENTAL = 1
}

public enum GPAchievementState
{
    STATE_UNLOCKED = 0,
    STATE_REVEALED = 1,
    STATE_HIDDEN = 2
}

public enum GooglePlayResponceCode
{
    STATUS_OK = 0
}

public enum GPCollectionType
{
}

public enum GPBoardTimeSpan
{
}
