// Stand-in for the Google Play Games plugin's Java wrappers (Com.Google.Android.Gms.*) that the pieces in
// src/Com name: GoogleApiClient, PendingResult<R>, Status, PlayerStats, Stats_LoadPlayerStatsResultObject.
// They are named as types only; no member is called.
namespace Com.Google.Android.Gms.Common.Api
{
    public class GoogleApiClient
    {
    }

    public class PendingResult<R>
    {
    }

    public class Status
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface PlayerStats
    {
    }

    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
