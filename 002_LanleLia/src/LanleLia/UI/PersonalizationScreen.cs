/*
 * Lets the player choose a display name and icon, or sign in with Facebook instead, before going
 * on to the pre-level screen. Every click handler returns early while the screen is being hidden.
 * When Facebook is logged in, Done skips name handling. Otherwise it trims the typed name and
 * checks its length. A valid name is sent with the icon's sprite name to the server, and the
 * persisted flag is set.
 */
using System.Collections.Generic;
using LanleLia.Core;
using JetBrains.Annotations;
using ZentaRia.SocialNetwork;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
	class PersonalizationScreen : ScreenBase
	{
		private const string NameSetKey = "m-12936bib9l80213n3-bc81n687c0";

		[UsedImplicitly(ImplicitUseKindFlags.Assign)][SerializeField] InputField _nameInput;
		[UsedImplicitly(ImplicitUseKindFlags.Assign)][SerializeField] Image _icon;
		[UsedImplicitly(ImplicitUseKindFlags.Assign)][SerializeField] List<Sprite> _iconSprites;

		[UsedImplicitly(ImplicitUseKindFlags.Assign)][SerializeField] int _minNameLength = 3;
		[SerializeField][UsedImplicitly(ImplicitUseKindFlags.Assign)] int _maxNameLength = 30;

		public override string Name { get { return "Personalization"; } }

		public static bool NameSet {
			get { return EncryptedPlayerPrefs.GetObject(NameSetKey, false); }
			set { EncryptedPlayerPrefs.SetObject(NameSetKey, value); }
		}

		public IList<Sprite> IconSprites { get { return _iconSprites.AsReadOnly(); } }

		[UsedImplicitly]
		public void FacebookClick()
		{
			if (IsBeingHidden) return;

			SocialNetworkManager.FacebookNetwork.Login(false).Done(res => {
				if (res) Done();
				else ScreenManager.ShowPopup(PopupType.Ok, "facebook_login_failed");
			});
		}

		[UsedImplicitly]
		public void ShiftIconClick(int shift)
		{
			if (IsBeingHidden) return;

			// If the current sprite is not in the list, IndexOf gives -1, so a shift of 1 lands on
			// index 0.
			int index = _iconSprites.IndexOf(_icon.sprite);
			index += shift;
			// Wraps around: with 5 sprites, index 5 becomes 0 and -1 becomes 4.
			if (index >= _iconSprites.Count) index = 0;
			if (index < 0) index = _iconSprites.Count - 1;
			_icon.sprite = _iconSprites[index];
		}

		[UsedImplicitly]
		public void Done()
		{
			if (IsBeingHidden) return;

			if (!SocialNetworkManager.FacebookNetwork.IsLoggedIn)
			{
				string name = _nameInput.text.Trim();

				// Both bounds are inclusive, so with the defaults a trimmed name of 3 or 30
				// characters passes.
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
