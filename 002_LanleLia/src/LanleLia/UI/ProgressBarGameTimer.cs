/*
 * Shows the timer by setting an image's width between a minimum and the width it had at Awake, in
 * proportion to Time over MaxTime.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
    public class ProgressBarGameTimer : TimerBase
    {
        [SerializeField, UsedImplicitly] private Image _timeImage;
        [SerializeField, UsedImplicitly] private float _timeImageMinWidth;

        private RectTransform _timeImageTransform;
        private float _timeImageMaxWidth;

        private void Awake()
        {
            _timeImageTransform = _timeImage.rectTransform;
            _timeImageMaxWidth = _timeImageTransform.sizeDelta.x;
        }

        protected override void Refresh()
        {
            var size = _timeImageTransform.sizeDelta;
            // Lerp clamps the fraction to 0..1: with min 20, max 220 and Time 30 of 60, the width
            // is 120.
            size.x = Mathf.Lerp(_timeImageMinWidth, _timeImageMaxWidth, Time / MaxTime);
            _timeImageTransform.sizeDelta = size;
        }
    }
}
