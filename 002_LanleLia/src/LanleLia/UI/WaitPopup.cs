/*
 * Shows a localized message with animated dots until a given promise resolves or the player
 * cancels. Wait races that promise against a cancel promise and closes with the first result; Hide
 * and Back resolve the cancel with false, so Wait must run before either. Init starts the dots.
 */
using System.Collections;
using System.Linq;
using JetBrains.Annotations;
using RSG;
using TMPro;
using ZentaRia.Localization;
using UnityEngine;

namespace LanleLia.UI
{
	internal class WaitPopup : PopupBase
	{
		[SerializeField, UsedImplicitly] private int _maxDots;
		[SerializeField, UsedImplicitly] private float _dotsChangeInterval;
		[SerializeField, UsedImplicitly] private TextMeshProUGUI _text;

		public override string Name { get { return "Wait"; } }

		public override void Init(string textKey, Promise<bool> callback)
		{
			base.Init(textKey, callback);

			_textKey = textKey;
			_currentDots = 0;

			StartCoroutine(AnimationCoroutine());
		}

		public void Wait(IPromise<bool> promise)
		{
			_cancelPromise = new Promise<bool>();
			Promise<bool>.Race(_cancelPromise, promise).Done(res => Close(res));
		}

		[UsedImplicitly]
		public void Hide()
		{
			if (IsBeingHidden)
				return;

			_cancelPromise.Resolve(false);
		}

		public override void Back()
		{
			Hide();
		}

		private IEnumerator AnimationCoroutine()
		{
			var wait = new WaitForSeconds(_dotsChangeInterval);
			while (true)
			{
				_currentDots++;
				// Dots cycle from 1 up to _maxDots and back to 1: with 3, one, two, three, one.
				if (_currentDots > _maxDots)
					_currentDots = 1;

				var dotsStr = Enumerable.Repeat('.', _currentDots).Aggregate(string.Empty, (acc, dot) => acc + dot);
				_text.text = Localization.GetSafe(_textKey) + "\n" + dotsStr;

				yield return wait;
			}
		}

		private string _textKey;
		private int _currentDots;
		private Promise<bool> _cancelPromise;
	}
}
