// This stubbed type required for compiled C# types referring to real android bindings.
namespace Com.Google.Android.Gms.Games.Stats {
    /// <summary>
    /// An interface representing an Android
    /// Google Play Stats.
    /// </summary>
    public interface Stats {
        /**
        * Loads the player stats for the currently authenticated player.
        *
        * @param forceReload If true, this call will clear any locally
        *     cached data and attempt to fetch the latest data from the
        *     server. This would attempt to use an existing network connection,
        *     and may face battery and data challenges.
        * @return The PendingResult for the request to the server.
        */
        Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(Com.Google.Android.Gms.Common.Api.GoogleApiClient apiClient, bool forceReload);
    }

    /// <summary>
    /// An interface representing an Android
    /// Google Play Stats Load Player Stats.
    /// </summary>
    public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result {
        // Retrieves the stats for the current player.
        PlayerStats getPlayerStats();
    }

}
