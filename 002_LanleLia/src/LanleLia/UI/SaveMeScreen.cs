/*
 * Starts the save-me step on the current game and lays out its rules. Enabling refills every timer
 * to the next stage's time, clears the error display, and rebuilds the rule list from a hidden
 * prefab, marking each rule as previous, current or next. Closing goes to the pre-level screen
 * when the previous screen was the post-level one, otherwise back to the previous screen.
 */
using System.Collections.Generic;
using LanleLia.Common;
using LanleLia.Core;
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.UI
{
	internal class SaveMeScreen : ScreenBase
	{
		public override string Name { get { return "Save Me"; } }
		
		[SerializeField, UsedImplicitly] private float _ruleSpacing;
		[SerializeField, UsedImplicitly] private TimerBase[] _timers;
		[SerializeField, UsedImplicitly] private ErrorDisplay _tries;
		[SerializeField, UsedImplicitly] private GameObject _rulePrefab;
		[SerializeField, UsedImplicitly] private RectTransform _ruleContainer;
		
		private readonly List<RectTransform> _rules = new List<RectTransform>();

		private void OnEnable()
		{
			Game.Current.SaveMe();

			foreach (var timerBase in _timers)
			{
				timerBase.Time = timerBase.MaxTime = Game.Current.TimeForNextStage;
			}

			_tries.MaxErrors = Game.Current.MaxErrors;
			_tries.Errors = 0;

			// The prefab stays inactive as a template; earlier clones are destroyed first so
			// repeated visits do not stack rules.
			_rulePrefab.SetActive(false);
			foreach (var rule in _rules)
			{
				Destroy(rule.gameObject);
			}
			_rules.Clear();
			// Built in reverse, so the last rule sits at the top and carries the highest number.
			for (var i = Game.Current.Rules.Count - 1; i >= 0; i--)
			{
				var rule = Game.Current.Rules[i];
				var ruleObj = Instantiate(_rulePrefab);
				ruleObj.SetActive(true);
				var ruleTransform = ruleObj.GetComponent<RectTransform>();
				ruleTransform.SetParent(_ruleContainer, false);
				ruleTransform.anchoredPosition = _rulePrefab.GetComponent<RectTransform>().anchoredPosition;

				var ruleDisplay = ruleObj.GetComponent<SaveMeScreenRule>();
				// Rules before the current index are Prev and rules after it are Next.
				var type = Game.Current.RuleIndex == i ? SaveMeScreenRule.Type.Current : Game.Current.RuleIndex < i ? SaveMeScreenRule.Type.Next : SaveMeScreenRule.Type.Prev;
				ruleDisplay.SetData(i + 1, rule.DescriptionText, type);

				_rules.Add(ruleTransform);
			}

			// Stacks rules downward with spacing above each: spacing 10 and heights 40 and 40 give
			// centres at -30 and -80 and a container height of 110.
			var currentY = -_ruleSpacing;
			foreach (var rule in _rules)
			{
				var anchoredPosition = rule.anchoredPosition;
				anchoredPosition.y = currentY - rule.sizeDelta.y / 2;
				rule.anchoredPosition = anchoredPosition;
				currentY -= (rule.sizeDelta.y + _ruleSpacing);
			}

			var size = _ruleContainer.sizeDelta;
			size.y = -currentY;
			_ruleContainer.sizeDelta = size;
		}

		public override void Back()
		{
			CloseClick();
		}

		[UsedImplicitly]
		public void CloseClick()
		{
			if(IsBeingHidden)
				return;

			SoundController.PlayMenuSound(MenuSoundType.NextScreen);
			if (ScreenManager.PrevScreen.Type == ScreenType.PostLevel)
				ScreenManager.ShowScreen(ScreenType.PreLevel);
			else
				ScreenManager.ShowPreviousScreen();
		}
	}
}
