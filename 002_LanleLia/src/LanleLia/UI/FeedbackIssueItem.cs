namespace LanleLia.UI
{
    using JetBrains.Annotations;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// View for a single feedback option
    /// </summary>
    internal class FeedbackIssueItem : MonoBehaviour
    {
        /// <summary>
        /// Issue text
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private TextMeshProUGUI _issueText;

        /// <summary>
        /// Toggle for issue checked/unchecked
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private Toggle _toggle;

        /// <summary>
        /// Issue text
        /// </summary>
        public string Text
        {
            get { return _issueText.text; }
            set { _issueText.text = value; }
        }

        /// <summary>
        /// Issue checked or unchecked
        /// </summary>
        public bool Checked
        {
            get { return _toggle.isOn; }
            set { _toggle.isOn = value; }
        }
    }
}
