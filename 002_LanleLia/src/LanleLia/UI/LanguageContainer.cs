/*
 * One entry of a language list: Init stores a language code and a selection callback, then draws
 * the language's localized name and a checkmark when it is the current language. Refresh can be
 * called again after a change, and Click reports the stored code.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Localization = ZentaRia.Localization.Localization;

namespace LanleLia.UI
{
  public class LanguageContainer : MonoBehaviour
  {
    [SerializeField, UsedImplicitly] private Image _checkmarkImage;
    [SerializeField, UsedImplicitly] private TextMeshProUGUI _namesText;

    private string _language;
    private Action<string> _callback;

    public void Init(string language, Action<string> callback)
    {
      _language = language;
      _callback = callback;
      Refresh();
    }

    public void Refresh()
    {
      _namesText.text = Localization.Get("language_name", _language);
      _checkmarkImage.enabled = Localization.Language == _language;
    }

    [UsedImplicitly]
    public void Click()
    {
      _callback(_language);
    }
  }
}
