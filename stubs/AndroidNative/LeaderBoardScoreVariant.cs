// Stand-in for the Android Native plugin's LeaderBoardScoreVariant: one score and rank of a leaderboard for one
// collection and time span (read by GPLeaderBoard).
public class LeaderBoardScoreVariant
{
    public GPCollectionType collection;
    public GPBoardTimeSpan timeSpan;
    public int score;
    public int rank;
}
