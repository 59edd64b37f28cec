namespace LanleLia.UI
{
    using JetBrains.Annotations;
    using TMPro;
    using UnityEngine;

    /// <summary>
    ///     Timer visualisation using text.
    /// </summary>
    public class TextTimer : TimerBase
    {
        /// <summary>
        ///     Text in which time will be shown
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private TextMeshProUGUI _timeText;

        /// <summary>
        ///     Refreshes the shown time.
        /// </summary>
        protected override void Refresh()
        {
            // At 10 seconds and above whole seconds are shown (12.34 gives "12"); below that one
            // decimal is kept (9.46 gives "9.5") so the final seconds look smoother.
            _timeText.text = Time.ToString(Time >= 10f ? "0" : "0.0");
        }
    }
}
