namespace LanleLia.UI
{
    using LanleLia.Core;
    using JetBrains.Annotations;
    using TMPro;
    using ZentaRia.Localization;
    using UnityEngine;

    /// <summary>
    ///     Represents player's level informantion at the Stats screen.
    /// </summary>
    internal class StatsScreenLevelInfo : MonoBehaviour
    {
        /// <summary>
        ///     Date of the result
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private TextMeshProUGUI _dateText;

        /// <summary>
        ///     Rule info text
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private TextMeshProUGUI _ruleText;

        /// <summary>
        ///     Time of level end
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private TextMeshProUGUI _timeText;

        /// <summary>
        ///     Total score
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private TextMeshProUGUI _totalScoreText;

        /// <summary>
        ///     Sets state.
        /// </summary>
        /// <returns>
        ///     Returns whether there are statistics and the widget could fill them to the display.
        /// </returns>
        public bool SetState()
        {
            // Only the single best round is shown; a null result means no round has been recorded,
            // and the caller should hide or skip the widget.
            var roundInfo = GameStatistics.GetBestRound();

            if (roundInfo == null)
            {
                return false;
            }

            _totalScoreText.text = roundInfo.Score.ToString();
            // The end time is stored in UTC and converted to the device's local time, so a round
            // finished near midnight UTC shows the player's local day.
            _dateText.text = roundInfo.EndTimeUtc.ToLocalTime().ToString("dd.MM.yyyy");
            // Duration is end minus start in seconds with two decimals, e.g. 12:00:00 to
            // 12:00:45.5 gives "45.50", followed by the smaller localized seconds suffix.
            _timeText.text = (roundInfo.EndTimeUtc - roundInfo.StartTimeUtc).TotalSeconds.ToString("0.00")
                + "<size=24> " + Localization.Get("seconds_short") + "</size>";
            _ruleText.text = Localization.Get(roundInfo.RuleKey);

            return true;
        }
    }
}
