/*
 * Shows a captured result image and lets the player log in, log out and share it on Facebook or
 * VK. Each social button receives four delegates bound to its network, so login state is read live
 * and sharing uses whatever image has arrived by click time. Closing returns to the previous
 * screen.
 */
using System;
using LanleLia.Common;
using JetBrains.Annotations;
using RSG;
using ZentaRia.Localization;
using ZentaRia.SocialNetwork;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
	internal class ShareScreen : ScreenBase
	{
		public override string Name { get { return "Share"; } }

		[SerializeField, UsedImplicitly] private GameObject _imagerPrefab;
		[SerializeField, UsedImplicitly] private RawImage _imageOutput;
		[SerializeField, UsedImplicitly] private SocialButton _facebookButton;
		[SerializeField, UsedImplicitly] private SocialButton _vkButton;

		private Texture2D _capturedImage;

		private void OnEnable()
		{
			// The capture completes through a callback. Until it arrives, _capturedImage is null and
			// sharing fails.
			_capturedImage = null;
			LoseReasonImager.CaptureImage(_imagerPrefab, ImageCaptured);

			var fb = SocialNetworkManager.FacebookNetwork;
			var vk = SocialNetworkManager.VkNetwork;
			_facebookButton.Init(NetworkIsConnected(fb), NetworkConnect(fb), NetworkDisconnect(fb), NetworkShare(fb));
			_vkButton.Init(NetworkIsConnected(vk), NetworkConnect(vk), NetworkDisconnect(vk), NetworkShare(vk));
		}

		public override void Back()
		{
			CloseClick();
		}

		[UsedImplicitly]
		public void CloseClick()
		{
			if (IsBeingHidden)
				return;

			SoundController.PlayMenuSound(MenuSoundType.Close);
			ScreenManager.ShowPreviousScreen();
		}

		private void ImageCaptured(Texture2D texture2D)
		{
			_capturedImage = texture2D;
			_imageOutput.texture = texture2D;
			var rectSize = _imageOutput.rectTransform.sizeDelta;
			// Keeps the image aspect at the current width: a 1200x800 texture in a 600-wide rect
			// gives height 400.
			rectSize.y = rectSize.x / ((float)texture2D.width / texture2D.height);
			_imageOutput.rectTransform.sizeDelta = rectSize;
		}

		private Func<bool> NetworkIsConnected(ISocialNetwork network)
		{
			return () => network.IsLoggedIn;
		}

		private Func<IPromise<bool>> NetworkShare(ISocialNetwork network)
		{
			// Resolves false without contacting the network while no capture has arrived.
			return () => _capturedImage == null ? Promise<bool>.Resolved(false) : network.ShareImage(_capturedImage, Localization.GetSafe("share_text"), "https://play.google.com/store/apps/details?id=com.example.game");
		}

		private Func<IPromise> NetworkConnect(ISocialNetwork network)
		{
			// The login and logout results are dropped, leaving the button only their completion.
			return () => network.Login(true).Then(res => Promise.Resolved());
		}

		private Func<IPromise> NetworkDisconnect(ISocialNetwork network)
		{
			return () => network.Logout().Then(c => Promise.Resolved());
		}
	}
}
