namespace LanleLia.UI
{
    using LanleLia.Common;
    using ZentaRia.Localization;
    using JetBrains.Annotations;
    using ZentaRia.Utility;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    ///     Represents a second feedback sending screen.
    /// </summary>
    internal class FeedbackEndScreen : ScreenBase
    {
        /// <summary>
        ///     Feedback text input field.
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private InputField _feedbackInput;

        /// <summary>
        ///     Indicates whether window is being hidden.
        /// </summary>
        private bool _beingHidden;

        /// <summary>
        ///     Gets the name of the window (for debugging).
        /// </summary>
        public override string Name => "Feedback End";

        /// <summary>
        ///     Initializes window.
        /// </summary>
        private void OnEnable()
        {
            _beingHidden = false;
        }

        /// <summary>
        ///     Closes window, returns without performing feedback sending.
        /// </summary>
        [UsedImplicitly]
        public void CloseClick()
        {
            if (_beingHidden)
            {
                return;
            }

            _beingHidden = true;

            // hiding two view - feedback and another one
            ScreenManager.ShowPreviousScreen();
            // Goes back twice to leave both feedback screens and return to the screen before them.
            ScreenManager.ShowPreviousScreen();
        }

        /// <summary>
        /// Back goes only one step, to the issue selection screen.
        /// </summary>
        [UsedImplicitly]
        public override void Back()
        {
            if (_beingHidden)
            {
                return;
            }

            _beingHidden = true;
            ScreenManager.ShowPreviousScreen(); // feedback
        }

        /// <summary>
        ///     Closes window, returning with performing feedback sending.
        /// </summary>
        [UsedImplicitly]
        public void SendClick()
        {
            if (_beingHidden)
            {
                return;
            }

            _beingHidden = true;

            // Sends the localized issue text, not the key, together with the free text the player
            // typed.
            FeedbackCollector.SubmitFeedback(Localization.Get(FeedbackBeginScreen.IssueKey), _feedbackInput.text);

            ScreenManager.ShowPreviousScreen();
            ScreenManager.ShowPreviousScreen();
            ScreenManager.ShowPopup(PopupType.Ok, "thank_you_for_feedback");
        }
    }
}
