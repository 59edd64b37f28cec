/*
 * Serializable per-level record of score and two reward flags, with two more flags derived from
 * the level name.
 */
using System;

namespace UniversalLib
{
    [Serializable]
    public class LevelProgressData
    {
        public string LevelName;
        public int Score;
        public bool FirstTimeRewardGiven;
        public bool MasteryRewardGiven;

        /// <summary>
        /// Case-insensitive substring checks: "World1_Level_10" counts as a boss level, and a name
        /// containing "tutorial" or "gate" is not playable campaign. A null LevelName throws.
        /// </summary>
        public bool IsBossLevel { get => LevelName.ToLower().Contains("_level_10"); }
        public bool IsPlayableCampaignLevel { get => !LevelName.ToLower().Contains("tutorial") && !LevelName.ToLower().Contains("gate"); }

        public LevelProgressData()
        {
        }

        public LevelProgressData(string levelName, int score, bool firstTimeRewardGiven, bool masteryRewardGiven)
        {
            LevelName = levelName;
            Score = score;
            FirstTimeRewardGiven = firstTimeRewardGiven;
            MasteryRewardGiven = masteryRewardGiven;
        }
    }
}
