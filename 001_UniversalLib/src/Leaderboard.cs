/*
 * Serializable leaderboard payloads: per board type, the player's own entry and a list of nearby
 * entries, each with name, score, two position fields, picture URL and id.
 */
using System;
using System.Collections.Generic;

namespace UniversalLib
{
    [Serializable]
    public class LeaderboardDataMessage
    {
        public Dictionary<LeaderboardType, LeaderboardPlayerData> My = new Dictionary<LeaderboardType, LeaderboardPlayerData>();
        public Dictionary<LeaderboardType, List<LeaderboardPlayerData>> LeaderbordNearer = new Dictionary<LeaderboardType, List<LeaderboardPlayerData>>();
    }

    [Serializable]
    public class LeaderboardPlayerData
    {
        public string Name;
        public long Score;
        public int Position;
        public int RealPosition;
        public string PictureURL;
        public long Id;
    }
}
