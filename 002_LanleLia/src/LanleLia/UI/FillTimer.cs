/*
 * Shows a timer as an image fill of Time divided by MaxTime, redrawn on each change.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
  public class FillTimer : TimerBase
  {
    [SerializeField, UsedImplicitly] private Image _timeImage;

    protected override void Refresh()
    {
      _timeImage.fillAmount = Time / MaxTime;
    }
  }
}
