namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// What data source to use when loading leaderboard, achievement, or
    /// event data.
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Read the data from the cache and return that data immediately. Otherwise
        /// load the data over the network. In general you should use this option when you expect
        /// that the user may not be logged in or, if they are, don't care about
        /// seeing the most up-to-date data.
        /// </summary>
        ReadCacheOrNetwork = 0,
        /// <summary>
        /// Loads the data from the network. In general you should use this option when you need to
        /// always see the most up-to-date data and require that the player be signed in to see these
        /// results.
        /// </summary>
        ReadNetworkOnly = 1
    }

    /// <summary>
    /// Called when an invitation is received.
    /// </summary>
    public delegate void InvitationReceivedDelegate(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);

    /// <summary>
    /// The leaderboard collections, as described here: https://developers.google.com/games/services/reference/leaderboards#resource_representations
    /// </summary>
    /// <remarks>
    /// A collection object. The value can be either PUBLIC or SOCIAL.
    /// PUBLIC
    /// Default. Return scores from all players, not just the player's social circles.
    /// SOCIAL
    /// Return scores from the player's social circles.
    /// </remarks>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// Default. Return scores from all players, not just the player's social circles.
        /// </summary>
        Public = 1,
        /// <summary>
        /// Return scores from the player's social circles.
        /// </summary>
        Social = 2
    }

    /// <summary>
    /// The leaderboard time dimension, as described here: https://developers.google.com/games/services/reference/leaderboards#resource_representations.
    /// </summary>
    /// <remarks>
    /// A time dimension. The value can be DAILY, WEEKLY or ALL_TIME.
    /// DAILY
    /// Return scores for today.
    /// WEEKLY
    /// Return scores for the current week.
    /// ALL_TIME
    /// Default. Return scores ever since the leaderboard was created.
    /// </remarks>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Return scores for today.
        /// </summary>
        Daily = 1,
        /// <summary>
        /// Return scores for the current week.
        /// </summary>
        Weekly = 2,
        /// <summary>
        /// Default. Return scores ever since the leaderboard was created.
        /// </summary>
        AllTime = 3
    }

    /// <summary>
    /// What the default should be for score listings on a leaderboard.
    /// </summary>
    /// <remarks>See this documentation here: https://developers.google.com/games/services/common/concepts/leaderboards#start_parameter_formerly_known_as_span</remarks>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Indicates that the leaderboard should start from the 1st place holder, or "TOP". This
        /// will list the top scores for the leaderboard with the specified LeaderboardCollection as
        /// well as LeaderboardTimeSpan.
        /// </summary>
        /// <remarks>This corresponds to the 'TOP' constant in the native SDK</remarks>
        TopScores = 1,
        /// <summary>
        /// Indicates that the leaderboard will start from the player's score.
        /// </summary>
        /// <remarks>This corresponds to the 'CENTERED' constant in the native SDK.</remarks>
        PlayerCentered = 2,
    }
}
