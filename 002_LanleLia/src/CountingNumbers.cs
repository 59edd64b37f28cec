/*
 * Animates a displayed number from its current value to a target and writes the formatted value to
 * one or more text labels each frame. CountTo starts from whatever value is showing, so a new
 * target during a count carries on from there instead of jumping. The duration comes from a curve
 * keyed by the size of the change, and progress eases out with a configurable power. SetInstant
 * stops any running count and shows a value at once.
 */
using System.Collections;
using JetBrains.Annotations;
using TMPro;
using ZentaRia.Localization;
using UnityEngine;

internal class CountingNumbers : MonoBehaviour
{
    [SerializeField, UsedImplicitly] private string _format;
    [SerializeField, UsedImplicitly] private AnimationCurve _countingTimeByDifference;
    [SerializeField, UsedImplicitly] private TextMeshProUGUI[] _numberText;
    [SerializeField, UsedImplicitly] private float _curvePower = 3f;
    [SerializeField, UsedImplicitly] private string _textAdd = string.Empty;

    private float _endValue;
    private float _startValue;
    private float _current;

    public void SetInstant(float number)
    {
        StopAllCoroutines();
        _startValue = _endValue = _current = number;
        SetNumbers();
    }

    public void CountTo(float target)
    {
        // Freezing at _current stops the running coroutine and makes the shown value the new start
        // before the target is set.
        SetInstant(_current);
        _endValue = target;
        StartCoroutine(CountCoroutine());
    }

    private IEnumerator CountCoroutine()
    {
        float startTime = Time.time;
        // The duration is looked up by absolute difference; for example, counting from 10 to 40
        // evaluates the curve at 30.
        float countingTime = _countingTimeByDifference.Evaluate(Mathf.Abs(_startValue - _endValue));
        while (true)
        {
            float timeFraction = (Time.time - startTime) / countingTime;
            if (timeFraction >= 1f)
                timeFraction = 1;

            #region quadratic

            // Ease-out: with power 3 and half the time gone, 1 - |(-0.5)^3| = 0.875, so the value
            // is already seven-eighths of the way there.
            float valueFraction = 1 - Mathf.Abs(Mathf.Pow(timeFraction - 1, _curvePower));

            _current = Mathf.Lerp(_startValue, _endValue, valueFraction);

            #endregion

            SetNumbers();

            // Clamping above lets this exact comparison hold, so the last frame lands exactly on
            // the target before the coroutine ends.
            if (timeFraction == 1)
                yield break;

            yield return null;
        }
    }

    private void SetNumbers()
    {
        string text = _current.ToString(_format) +
                      (string.IsNullOrEmpty(_textAdd) ? string.Empty : Localization.GetFormat(_textAdd));
        if (_numberText == null || _numberText.Length == 0)
        {
            // With no labels assigned, it falls back to a label on this object and keeps it for
            // later calls.
            _numberText = new[] {GetComponent<TextMeshProUGUI>()};
        }

        foreach (TextMeshProUGUI numberText in _numberText)
        {
            numberText.text = text;
        }
    }
}
