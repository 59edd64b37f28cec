/*
 * Shows and toggles the sound, music and vibration settings and shows the current language on the
 * options screen, leading back to the previous screen or on to the language screen. Labels are
 * filled from the stored settings each time the screen is enabled, and each toggle flips its
 * setting and then rewrites only its own label.
 */
using LanleLia.Common;
using ZentaRia.Localization;
using ZentaRia.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace LanleLia.UI
{
	internal class OptionsScreen : ScreenBase
	{
		[SerializeField]
		private TextMeshProUGUI _soundSwitchText;
		[SerializeField]
		private TextMeshProUGUI _musicSwitchText;
		[SerializeField]
		private TextMeshProUGUI _vibroSwitchText;
		[SerializeField]
		private TextMeshProUGUI _languageSwitchText;
		[SerializeField]
		private TextMeshProUGUI _colorBlindSwitchText;

		public override string Name => "Options";

		private void OnEnable()
		{
			// Reading the settings again on every enable keeps the labels correct when the screen
			// is shown again, for example after a return from the language screen.
			Refresh();
		}

		private void Refresh()
		{
			_soundSwitchText.text = Localization.Get(SoundController.EnableSound ? "options_on" : "options_off");
			_musicSwitchText.text = Localization.Get(SoundController.EnableMusic ? "options_on" : "options_off");
			_vibroSwitchText.text = Localization.Get(Vibrator.Enabled ? "options_on" : "options_off");
			// Only the first three characters of the language name are shown, so a name shorter
			// than three characters would make Substring throw.
			_languageSwitchText.text = Localization.Language.Substring(0, 3);
		}

		public override void Back()
		{
			CloseClick();
		}

		public void CloseClick()
		{
			// While the hide animation runs, further clicks are ignored, so the close sound plays
			// once and navigation happens once.
			if (IsBeingHidden)
				return;

			SoundController.PlayMenuSound(MenuSoundType.Close);
			ScreenManager.ShowPreviousScreen();
		}

		public void SoundSwitchClick()
		{
			// The setting is written before the label so the label shows the value that was
			// stored.
			bool value = !SoundController.EnableSound;
			SoundController.EnableSound = value;
			_soundSwitchText.text = Localization.Get(value ? "options_on" : "options_off");
		}

		public void MusicSwitchClick()
		{
			bool value = !SoundController.EnableMusic;
			SoundController.EnableMusic = value;
			_musicSwitchText.text = Localization.Get(value ? "options_on" : "options_off");
		}

		public void VibroSwitchClick()
		{
			bool value = !Vibrator.Enabled;
			Vibrator.Enabled = value;
			_vibroSwitchText.text = Localization.Get(value ? "options_on" : "options_off");
		}

		public void LanguageSwitchClick()
		{
			// The same guard as in CloseClick keeps a repeated click from opening the language
			// screen twice.
			if (IsBeingHidden)
				return;

			SoundController.PlayMenuSound(MenuSoundType.NextScreen);
			ScreenManager.ShowScreen(ScreenType.Language);
		}
		
		public void ColorblindSwitchClick()
		{
		}
	}
}
