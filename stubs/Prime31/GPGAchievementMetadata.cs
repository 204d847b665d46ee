// Stand-in for Prime31's Play Game Services GPGAchievementMetadata (one achievement's state and steps) and
// GPGPlayerInfo (the signed-in player).
public class GPGAchievementMetadata
{
    /// <summary>The state value of an unlocked achievement (the game treats state 0 as complete).</summary>
    internal const int StateUnlocked = 0;
    internal const int StateRevealed = 1;

    public string achievementId;
    public string name;
    public int state;
    public int numberOfSteps;
    public int completedSteps;
    public float progress;

    internal GPGAchievementMetadata(string achievementId)
    {
        this.achievementId = achievementId;
        name = achievementId;
        state = StateRevealed;
    }

    public bool IsComplete()
    {
        return state == StateUnlocked;
    }

    internal GPGAchievementMetadata Copy()
    {
        return (GPGAchievementMetadata)MemberwiseClone();
    }
}

public class GPGPlayerInfo
{
    public string name;

    internal GPGPlayerInfo(string name)
    {
        this.name = name;
    }
}
