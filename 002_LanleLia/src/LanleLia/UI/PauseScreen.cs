/*
 * Pause menu shown during a round. On enable it fills the premium banner and offer text, copies
 * the round's remaining and total time into its timer widgets, shows the current rule, and shows
 * debug controls when the server type is not production. Continue, Exit and ShowOptions each set
 * _beingHidden first, so only the first of them acts until the screen is enabled again. Exit ends
 * the game and waits for a possible fullscreen ad before opening the main menu.
 */
using LanleLia.Common;
using LanleLia.Core;
using ZentaRia.Ads;
using ZentaRia.Localization;
using ZentaRia.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanleLia.UI
{
	public class PauseScreen : ScreenBase
	{
		[SerializeField]
		private GameObject _debugContainer;
		[SerializeField]
		private TextMeshProUGUI _rule;
		[SerializeField]
		private TextMeshProUGUI _offText;
		[SerializeField]
		private GameObject _premiumBannerObj;
		[SerializeField]
		private TimerBase[] _timers;

		/// <summary>
		/// Cleared in OnEnable and set by the first navigation click, so later clicks are ignored
		/// until the screen is shown again.
		/// </summary>
		private bool _beingHidden;

		public override string Name => "Pause";

		private void OnEnable()
		{
			// The banner is hidden in the paid version and after a completed purchase.
			_premiumBannerObj.SetActive(!AppVersionProfile.PaidVersion);
			
			_offText.text = string.Format(Localization.Get("premium_timed_offer"), PremiumPopup.PriceOffTimeRemaining);

			foreach (TimerBase timer in _timers)
			{
				timer.Time = Game.Current.TimeRemaining;
				timer.MaxTime = Game.Current.TotalRoundTime;
			}
			
			_rule.text = GameScreen.RuleText;
			
			SoundController.State = SoundController.SoundState.GameMenu;
			
			_debugContainer.SetActive(AppVersionProfile.Profile.ServerType != ServerController.ServerType.Production);
			
			_beingHidden = false;
		}

		public override void Back()
		{
			Continue();
		}

		public void PremiumPurchaseComplete()
		{
			ScreenManager.ShowPopup(PopupType.Ok, "premium_purchased");

			_premiumBannerObj.SetActive(false);
		}

		public void PremiumPurchaseFailed()
		{
			ScreenManager.ShowPopup(PopupType.Ok, "purchase_failed");
		}

		public void Exit()
		{
			if (_beingHidden)
				return;

			_beingHidden = true;
			
			SoundController.PlayMenuSound(MenuSoundType.Close);
			// The game is destroyed before the ad starts, and the main menu opens in the Done
			// callback whether or not an ad was shown.
			Game.Current.Destroy();
			AdController.IterateFullscreenAd()
				.Done(shown => ScreenManager.ShowScreen(ScreenType.MainMenu));
		}

		public void Continue()
		{
			if (_beingHidden)
				return;

			_beingHidden = true;
			
			SoundController.PlayMenuSound(MenuSoundType.NextScreen);
			ScreenManager.ShowPreviousScreen();
		}
		
		public void ShowOptions()
		{
			if (_beingHidden)
				return;

			_beingHidden = true;
			
			SoundController.PlayMenuSound(MenuSoundType.NextScreen);
			ScreenManager.ShowScreen(ScreenType.Options);
		}
	}
}
