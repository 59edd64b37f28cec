/*
 * Lets the player identify either by logging in to Facebook or VK, or by typing a name and cycling
 * through icon sprites, and then moves on to the pre-level screen. A successful social login calls
 * Done itself, and Done skips name entry whenever either network reports a logged-in session.
 * Without a session, Done checks the typed name and sends it with the chosen icon's sprite name to
 * the server, then records in encrypted prefs that a name was set. The VK option is offered only
 * when the localization language is Russian.
 */
using System.Collections.Generic;
using System.Linq;
using LanleLia.Common;
using JetBrains.Annotations;
using RSG;
using ZentaRia.Localization;
using ZentaRia.SocialNetwork;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
	internal class ProfileScreen : ScreenBase
	{
		public override string Name { get { return "Personalization"; } }

		[SerializeField, UsedImplicitly] private int _minNameLength = 3;
		[SerializeField, UsedImplicitly] private int _maxNameLength = 30;
		[SerializeField, UsedImplicitly] private InputField _nameInput;
		[SerializeField, UsedImplicitly] private Image _icon;
		[SerializeField, UsedImplicitly] private GameObject _facebookOnlyContainer;
		[SerializeField, UsedImplicitly] private GameObject _facebookAndVkContainer;
		[SerializeField, UsedImplicitly] private List<Sprite> _iconSprites;

		private const string NameSetKey = "m-12936bib9l80213n3-bc81n687c0";

		/// <summary>
		/// Persisted flag, false until Done submits a name; every read and write goes straight to
		/// encrypted prefs.
		/// </summary>
		public static bool NameSet
		{
			get { return EncryptedPlayerPrefs.GetObject(NameSetKey, false); }
			set { EncryptedPlayerPrefs.SetObject(NameSetKey, value); }
		}

		private void OnEnable()
		{
			var showVk = Localization.Language.ToLower() == "russian";
			_facebookOnlyContainer.SetActive(!showVk);
			_facebookAndVkContainer.SetActive(showVk);
		}

		public IList<Sprite> IconSprites
		{
			get { return _iconSprites.AsReadOnly(); }
		}

		[UsedImplicitly]
		public void FacebookClick()
		{
			if (IsBeingHidden)
				return;

			SocialNetworkManager.FacebookNetwork.Login(false)
				.Done(res =>
				{
					if (res)
					{
						ScreenManager.ShowPopup(PopupType.Ok, "social_login_succeeded", Localization.Get("facebook"));
						Done();
					}
					else
						ScreenManager.ShowPopup(PopupType.Ok, "social_login_failed", Localization.Get("facebook"));
				});
		}

		[UsedImplicitly]
		public void VkontakteClick()
		{
			if (IsBeingHidden)
				return;

			SocialNetworkManager.VkNetwork.Login(false)
				.Done(res =>
				{
					if (res)
					{
						ScreenManager.ShowPopup(PopupType.Ok, "social_login_succeeded", Localization.Get("vkontakte"));
						Done();
					}
					else
						ScreenManager.ShowPopup(PopupType.Ok, "social_login_failed", Localization.Get("vkontakte"));
				});
		}

		[UsedImplicitly]
		public void ShiftIconClick(int shift)
		{
			if (IsBeingHidden)
				return;

			// IndexOf gives -1 when the shown sprite is not in the list, so a shift of 1 lands on
			// the first sprite. Overshoot resets to an end rather than wrapping modulo: with 5
			// sprites, index 4 plus 1 gives 0 and index 0 minus 1 gives 4.
			var index = _iconSprites.IndexOf(_icon.sprite);
			index += shift;
			if (index >= _iconSprites.Count)
				index = 0;
			if (index < 0)
				index = _iconSprites.Count - 1;

			_icon.sprite = _iconSprites[index];
		}

		[UsedImplicitly]
		public void Done()
		{
 			if (IsBeingHidden)
				return;

			ISocialNetwork network = null;
			if (SocialNetworkManager.VkNetwork.IsLoggedIn)
				network = SocialNetworkManager.VkNetwork;
			// Checked after VK, so Facebook wins when both are logged in.
			if (SocialNetworkManager.FacebookNetwork.IsLoggedIn)
				network = SocialNetworkManager.FacebookNetwork;

			if (network == null)
			{
				var name = _nameInput.text.Trim();
				// Bounds are inclusive and apply after trimming, so "  ab " counts as 2 characters
				// and fails the initializer's minimum of 3.
				if (name.Length < _minNameLength || name.Length > _maxNameLength)
				{
					ScreenManager.ShowPopup(PopupType.Ok, "incorrect_name");
					return;
				}

				ServerController.Instance.SetNameAndIcon(name, _icon.sprite.name);
				NameSet = true;
			}

			ScreenManager.ShowScreen(ScreenType.PreLevel);
		}
	}
}
