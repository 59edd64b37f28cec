/*
 * Base for timer displays: Time and MaxTime call the subclass's Refresh only when their value
 * changes, and Time values below 0.05, negatives included, are stored as 0.
 */
using UnityEngine;

namespace LanleLia.UI
{
  public abstract class TimerBase : MonoBehaviour
  {
    private float _time;
    private float _maxTime;

    public float Time
    {
      get { return _time; }
      set
      {
        if (value < .05f)
          value = 0;
        if (_time != value)
        {
          _time = value;
          Refresh();
        }
      }
    }

    protected abstract void Refresh();

    public float MaxTime
    {
      get { return _maxTime; }
      set
      {
        if (_maxTime != value)
        {
          _maxTime = value;
          Refresh();
        }
      }
    }
  }
}
