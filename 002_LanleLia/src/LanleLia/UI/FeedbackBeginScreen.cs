namespace LanleLia.UI
{
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using LanleLia.Common;
    using ZentaRia.Localization;
    using UnityEngine;

    /// <summary>
    ///     Represents a first feedback sending screen.
    /// </summary>
    internal class FeedbackBeginScreen : ScreenBase
    {
        /// <summary>
        ///     Feedback item prefab
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private GameObject _issueItemPrefab;

        /// <summary>
        /// The order here matches the order of the created items, and NextClick maps the selected
        /// index back into this array.
        /// </summary>
        private string[] _issueKeys = new[]
        {
            "issue_crashes",
            "issue_freezes",
            "issue_performance",
            "issue_gameplay",
            "issue_ui",
            "issue_visual_bugs",
            "issue_sound",
            "issue_text",
            "issue_other"
        };

        /// <summary>
        ///     Indicates whether window is being hidden.
        /// </summary>
        private bool _beingHidden;

        /// <summary>
        /// Created once on the first enable and reused later, so the items are not duplicated when
        /// the screen is shown again.
        /// </summary>
        private List<FeedbackIssueItem> _issueItems;

        /// <summary>
        ///     Returns a key of the issue selected by the user.
        /// </summary>
        public static string IssueKey { get; private set; }

        /// <summary>
        ///     Gets the name of the window (for debugging).
        /// </summary>
        public override string Name => "Feedback Begin";

        private string SelectIssueText => Localization.GetSafe("select_issue");

        /// <summary>
        ///     Initializes window.
        /// </summary>
        private void OnEnable()
        {
            _beingHidden = false;

            if (_issueItems == null)
            {
                _issueItems = new List<FeedbackIssueItem>();

                foreach (var issueKey in _issueKeys)
                {
                    // Clones are placed under the template's parent, and the template itself is
                    // hidden afterwards so only the clones are visible.
                    var child = Instantiate(_issueItemPrefab, _issueItemPrefab.transform.parent, false);
                    var item = child.GetComponent<FeedbackIssueItem>();

                    item.Text = Localization.Get(issueKey);
                    _issueItems.Add(item);
                }

                _issueItemPrefab.SetActive(false);
            }

            // Reset toggles
            foreach (var item in _issueItems)
            {
                // Clears the selections made on an earlier visit.
                item.Checked = false;
            }
        }

        /// <summary>
        ///     Closes the window and goes to the previous screen.
        /// </summary>
        [UsedImplicitly]
        public override void Back()
        {
            if (_beingHidden)
            {
                return;
            }

            _beingHidden = true;
            ScreenManager.ShowPreviousScreen();
        }

        /// <summary>
        ///     Goes forward to the issue details part.
        /// </summary>
        [UsedImplicitly]
        public void NextClick()
        {
            // Only the first checked item is used if several are checked.
            int index = _issueItems.FindIndex(i => i.Checked);
            if (index == -1)
            {
                // With no item selected a notice appears and the screen stays usable, because
                // _beingHidden is not set.
                ScreenManager.ShowPopup(PopupType.Ok, "issue_not_selected");
                return;
            }

            if (_beingHidden)
            {
                return;
            }

            _beingHidden = true;

            // Static so that FeedbackEndScreen can read the choice after the screen changes.
            IssueKey = _issueKeys[index];
            ScreenManager.ShowScreen(ScreenType.FeedbackEnd);
        }
    }
}
