/*
 * Fills a stats panel from the best or the last recorded game, as returned by GameStatistics.
 * Scores and counts are summed over the game's rounds. The stage shown is the number of rounds
 * played, and correct moves and mistakes are shown with their share of all actions. The date field
 * is optional.
 */
using System.Linq;
using LanleLia.Core;
using JetBrains.Annotations;
using ZentaRia.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
    internal class StatsScreenGameInfo : MonoBehaviour
    {
        [SerializeField][UsedImplicitly] private TextMeshProUGUI _totalScoreText;
        [SerializeField][UsedImplicitly] private TextMeshProUGUI _stageText;
        [SerializeField][UsedImplicitly] private TextMeshProUGUI _loseReasonText;
        [SerializeField][UsedImplicitly] private TextMeshProUGUI _correctMovesText;
        [SerializeField][UsedImplicitly] private TextMeshProUGUI _mistakesText;
        [SerializeField][UsedImplicitly] private TextMeshProUGUI _quickRoundsText;
        [SerializeField][UsedImplicitly] private TextMeshProUGUI _preciseRoundsText;
        [SerializeField][UsedImplicitly] private TextMeshProUGUI _dateText;

        /// <summary>
        /// Checks only the last game; SetState(true) can still find no best game and leave the
        /// texts untouched.
        /// </summary>
        public bool DataExists => GameStatistics.GetLastGame() != null;

        public void SetState(bool bestGame)
        {
            GameStatistics.GameInfo game = bestGame ? GameStatistics.GetBestGame() : GameStatistics.GetLastGame();
            if (game == null)
            {
                return;
            }

            _totalScoreText.text = game.RoundInfos.Sum(r => r.Score).ToString();
            // The stage shown is the number of rounds recorded.
            _stageText.text = Localization.Get("results_stage") + " " + game.RoundInfos.Length;
            _loseReasonText.text = Localization.Get(game.LooseReasonKey);
            int correctActions = game.RoundInfos.Sum(r => r.CorrectActions);
            int errors = game.RoundInfos.Sum(r => r.Errors);
            int overallActions = errors + correctActions;
            // Percentages are rounded to whole numbers. For example, 15 correct moves and 5
            // mistakes give 75% and 25%; with no actions at all, both show 0%.
            _correctMovesText.text = $"{Localization.Get("correct_moves")}:\n{correctActions} ({(overallActions == 0 ? 0 : (float)correctActions / overallActions * 100):0}%)";
            _mistakesText.text = $"{Localization.Get("mistakes")}:\n{errors} ({(overallActions == 0 ? 0 : (float)errors / overallActions * 100):0}%)";
            _quickRoundsText.text = game.RoundInfos.Count(r => r.Quick).ToString();
            _preciseRoundsText.text = game.RoundInfos.Count(r => r.Precise).ToString();

            if (_dateText != null)
            {
                // Last() needs at least one round; the date is the end time of the final round,
                // converted from UTC to local time.
                _dateText.text = game.RoundInfos.Last().EndTimeUtc.ToLocalTime().ToString("dd.MM.yyyy");
            }
        }
    }
}
