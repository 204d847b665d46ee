using System;
using GooglePlayGames.Native.PInvoke;
using GooglePlayGames.Native.Cwrapper;
using GooglePlayGames.OurUtils;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    /// <summary>
    /// Defines a set of callbacks which are invoked by the implementation. The
    /// callbacks must both handle any thread safety concerns as well as threading
    /// them back to the client thread.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);

    /// <summary>
    /// Implementations supply the platform pieces: configuration, one token client per player, and
    /// loading of player stats.
    /// </summary>
    internal interface IClientImpl
    {
		GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration();
		/// <summary>
		/// Builds a TokenClient for playerId. Only one of its requests may be outstanding at a
		/// time.
		/// </summary>
		TokenClient CreateTokenClient(string playerId, bool reset);
        // Stats

        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes,
            GooglePlayGames.BasicApi.PlayerStats> callback);

	}
}
