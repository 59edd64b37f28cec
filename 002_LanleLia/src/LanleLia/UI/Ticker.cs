namespace LanleLia.UI
{
    using System.Collections;
    using System.Linq;
    using LanleLia.Common;
    using JetBrains.Annotations;
    using TMPro;
    using ZentaRia.Localization;
    using ZentaRia.Utility;
    using UnityEngine;

    /// <summary>
    ///     Ticker represents a scrolling news widget.
    /// </summary>
    internal class Ticker : MonoBehaviour
    {
        /// <summary>
        ///     Move speed
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private float _moveSpeed = 40.0f;

        /// <summary>
        ///     Text to scroll
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private TextMeshProUGUI _text;

        /// <summary>
        ///     Rect transform to determine scroll borders.
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private RectTransform _tickerTransform;

        /// <summary>
        ///     Distance between low transform bound and initial position.
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private float _resetWaitDistance = 100;

        /// <summary>
        ///     Rect transform of the scroll text.
        /// </summary>
        private RectTransform _transform;

        /// <summary>
        /// Localization keys with the "ticker_" prefix, gathered once at Start; the set is not
        /// rebuilt when the language changes.
        /// </summary>
        private string[] _keys;

        /// <summary>
        ///     High bound of the scroll.
        /// </summary>
        private float _maxAnchoredX;

        /// <summary>
        /// Guards against overlapping resets, since both Update and OnLocalize can ask for one.
        /// </summary>
        private bool _resetting;

        private void Start()
        {
            _keys = Localization.Dictionary.Keys.Where(k => k.StartsWith("ticker_")).ToArray();
            _transform = _text.rectTransform;
            // A language change restarts the ticker so it shows a message in the new language; the
            // handler is removed in OnDestroy.
            Localization.OnLocalize += Reset;
            Reset();
        }

        private void OnDestroy()
        {
            Localization.OnLocalize -= Reset;
        }

        /// <summary>
        ///     Handles position updating and reset.
        /// </summary>
        private void Update()
        {
            Vector2 pos = _transform.anchoredPosition;
            pos.x -= _moveSpeed * Time.deltaTime;
            _transform.anchoredPosition = pos;

            // The text moves left, so the negated x is the distance travelled; once it passes the
            // text width plus the ticker width plus the wait gap, the text is fully off screen.
            if (-_transform.anchoredPosition.x > _maxAnchoredX)
            {
                Reset();
            }
        }

        /// <summary>
        ///     Resets position and text
        /// </summary>
        private void Reset()
        {
            // Runs on the Global instance instead of this object, so the reset coroutine keeps
            // going even if this component is inactive.
            Global.Instance.StartCoroutine(ResetCoroutine());
        }

        private IEnumerator ResetCoroutine()
        {
            if (_resetting)
            {
                yield break;
            }

            _resetting = true;

            // Fails if no "ticker_" keys exist, because it picks from an empty array.
            _text.text = Localization.Get(_keys.Random());
            _transform.anchoredPosition = Vector2.zero;

            // waiting for next frame to calculate _maxAnchoredX
            yield return null;
            // The rect width of new text is only valid after a layout pass, which is why this
            // waits a frame. For example, 600 text + 800 ticker + 100 gap gives a 1500 bound.
            _maxAnchoredX = _transform.rect.width + _tickerTransform.rect.width + _resetWaitDistance;
            // Puts the text back at the start because Update kept moving it during the frame spent
            // waiting.
            _transform.anchoredPosition = Vector2.zero;

            _resetting = false;
        }
    }
}
