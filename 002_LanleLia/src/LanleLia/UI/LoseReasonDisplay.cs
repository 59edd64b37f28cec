/*
 * Fills a game-over panel from Game.Current on each enable: a localized lose reason, the score in
 * every score text, the round index and a sprite picked by Random(), skipping optional fields left
 * unassigned. The lose-reason key is the rule's key, unless the round's errors reached the
 * maximum; then it is built from the last clicked icon and the rule's lose action.
 */
using LanleLia.Core;
using JetBrains.Annotations;
using TMPro;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.UI;
using Localization = ZentaRia.Localization.Localization;

namespace LanleLia.UI
{
  public class LoseReasonDisplay : MonoBehaviour
  {
    [SerializeField, UsedImplicitly] private Sprite[] _characterSprites;
    [SerializeField, UsedImplicitly] private Image _characterImage;
    [SerializeField, UsedImplicitly] private TextMeshProUGUI _loseReasonText;
    [SerializeField, UsedImplicitly] private TextMeshProUGUI _roundText;
    [SerializeField, UsedImplicitly] private TextMeshProUGUI[] _scoreText;

    private void OnEnable()
    {
      _loseReasonText.text = Localization.Get(GetAutoLoseReasonKey());
      if (_scoreText != null)
        foreach (var st in _scoreText)
          st.text = Game.Current.Score.ToString();
      if (_roundText != null)
        _roundText.text = Game.Current.RoundIndex.ToString();
      if (_characterImage != null)
        _characterImage.sprite = _characterSprites.Random();
    }

    public static string GetAutoLoseReasonKey()
    {
      return
        Game.Current.RoundErrorsMade == Game.Current.MaxErrors
          ? GetErrorLoseReasonKey(Game.Current.RuleLoseTextKey, Game.Current.LastClickedCard.Icon)
          : Game.Current.RuleLoseTextKey;
    }

    public static string GetErrorLoseReasonKey(string loseKey, CardIcon lastClickedIcon)
    {
      var icon = lastClickedIcon.name;
      var action = Rule.GetLoseActionName(loseKey);
      // An icon named X with action Y yields the key lose_X_Y.
      return "lose_" + icon + "_" + action;
    }
  }
}
