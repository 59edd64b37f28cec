/*
 * Draws one animated bulb per allowed error, cloned from a hidden template and laid out in a row
 * centred on x = 0 under the template's parent. Setting MaxErrors or Errors to a new value, or
 * enabling the object, calls Refresh. Refresh rebuilds the bulbs only when their count differs
 * from MaxErrors, then sends each bulb one animator trigger. Remaining lives show full; used ones
 * flash, snap to empty on enable, or burn on a live change. Inside a SaveMeScreen every bulb plays
 * the save-me trigger instead.
 */
using System.Collections.Generic;
using System.Linq;
using LanleLia.Core;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
  public class ErrorDisplay : MonoBehaviour
  {
    [SerializeField, UsedImplicitly] private bool _flashEmptyLives;
    [SerializeField, UsedImplicitly] private float _spacing;
    [SerializeField, UsedImplicitly] private GameObject _bulbPrefab;

    private readonly List<Animator> _bulbs = new List<Animator>();

    private int _maxErrors;

    public int MaxErrors
    {
      get { return _maxErrors;}
      set
      {
        if (value != _maxErrors)
        {
          _maxErrors = value;
          Refresh(false);
        }
      }
    }

    private int _errors;

    public int Errors
    {
      get { return _errors; }
      set
      {
        if (value != _errors)
        {
          _errors = value;
          Refresh(false);
        }
      }
    }

    private void OnEnable()
    {
      Refresh(true);
    }

    private void Refresh(bool wasDisabled)
    {
      _bulbPrefab.SetActive(false);

      if (_maxErrors != _bulbs.Count)
      {
        foreach (var bulb in _bulbs)
        {
          Destroy(bulb.gameObject);
        }
        _bulbs.Clear();
        for (var i = 0; i < _maxErrors; i++)
        {
          // Centres the row on x = 0: 3 bulbs with spacing 50 sit at -50, 0 and 50, while 4 sit at
          // -75, -25, 25 and 75.
          var localX = (i - (_maxErrors - 1) / 2f) * _spacing;
          var bulb = Instantiate(_bulbPrefab, new Vector3(localX, _bulbPrefab.transform.localPosition.y), Quaternion.identity);
          bulb.transform.SetParent(_bulbPrefab.transform.parent, false);
          _bulbs.Add(bulb.GetComponent<Animator>());
          bulb.SetActive(true);
        }
      }

      var isSaveMe = transform.GetComponentInParent<SaveMeScreen>() != null;
      const string flashingTrigger = "flashing";
      const string emptyTrigger = "empty";


      const string fullTrigger = "full";
      const string showSaveMeTrigger = "save me show";
      const string burnTrigger = "burn";

      for (var i = 0; i < _maxErrors; i++)
      {
        var bulb = _bulbs[i];
        // Every trigger is cleared first so one left unconsumed by an earlier refresh cannot fire
        // after the new one.
        bulb.ResetTrigger(fullTrigger);
        bulb.ResetTrigger(emptyTrigger);
        bulb.ResetTrigger(flashingTrigger);
        bulb.ResetTrigger(showSaveMeTrigger);
        bulb.ResetTrigger(burnTrigger);

        var trigger =
          isSaveMe ? showSaveMeTrigger :
          i < _maxErrors - _errors ? fullTrigger :
          _flashEmptyLives ? flashingTrigger :
          (wasDisabled ? emptyTrigger : burnTrigger);

        bulb.SetTrigger(trigger);
      }
    }
  }
}
