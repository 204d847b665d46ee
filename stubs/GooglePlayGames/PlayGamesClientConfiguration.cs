// Stand-in for the Google Play Games plugin's PlayGamesClientConfiguration and its Builder.
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        private readonly bool m_SavedGamesEnabled;

        private PlayGamesClientConfiguration(bool savedGamesEnabled)
        {
            m_SavedGamesEnabled = savedGamesEnabled;
        }

        internal bool SavedGamesEnabled
        {
            get { return m_SavedGamesEnabled; }
        }

        public class Builder
        {
            private bool m_SavedGamesEnabled;

            public Builder EnableSavedGames()
            {
                m_SavedGamesEnabled = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(m_SavedGamesEnabled);
            }
        }
    }
}
