/*
 * Cycles a dot suffix after a localized text, starting afresh on each enable. Every _dotInterval
 * seconds it adds one dot, and after _maxDots dots it goes back to none.
 */
namespace LanleLia.UI
{
    using System.Collections;
    using System.Linq;
    using JetBrains.Annotations;
    using TMPro;
    using ZentaRia.Localization;
    using UnityEngine;

    /// <summary>
    /// Animates dots on a game over screen
    /// </summary>
    [RequireComponent(typeof(TextMeshProUGUI))]
    internal class DotAnimator : MonoBehaviour
    {
        /// <summary>
        /// Maximum animated dots amount
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private int _maxDots;

        /// <summary>
        /// Interval between dot changes
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private float _dotInterval;

        /// <summary>
        /// Text key of the animated text
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private string _textKey;

        private void OnEnable()
        {
            StartCoroutine(_Animation());
        }

        private IEnumerator _Animation()
        {
            var text = GetComponent<TextMeshProUGUI>();
            var wait = new WaitForSeconds(_dotInterval);

            // An empty or missing key leaves the base text empty, so only the dots are shown.
            var locStr = string.IsNullOrEmpty(_textKey) ? string.Empty : Localization.Get(_textKey);
            text.text = locStr;

            var dots = 0;
            while (true)
            {
                // The dots are appended one by one to the base text; with _maxDots 3 the suffix
                // runs "", ".", "..", "..." and then starts over, giving four states.
                text.text = Enumerable.Repeat(".", dots).Aggregate(locStr, (acc, d) => acc + d);
                ++dots;
                if (dots > _maxDots)
                {
                    dots = 0;
                }

                yield return wait;
            }
        }
    }
}
