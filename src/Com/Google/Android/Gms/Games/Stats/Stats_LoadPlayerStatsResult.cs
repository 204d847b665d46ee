/*
 * Java-style interfaces for requesting player stats through an API client and reading PlayerStats
 * back.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
	public interface Stats
	{
		// Java Methods
		Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
	}
	
	/// <summary>
	/// Outcome of a stats load; as a Result it also carries a Status.
	/// </summary>
	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
	{
		// Java Methods
		PlayerStats getPlayerStats();
	}
}
