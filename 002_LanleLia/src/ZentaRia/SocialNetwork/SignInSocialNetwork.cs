/*
 * Adapts a sign-in service, given at construction, to ISocialNetwork by forwarding each member to
 * it. Login and ShareImage return a promise that the service's completion callback resolves, while
 * Logout returns one that is already resolved. Player is not stored but is rebuilt from the
 * service's state on each read.
 */
using System.Linq;
using RSG;
using SignIn;
using UnityEngine;

namespace ZentaRia.SocialNetwork
{
	/// <summary>
	/// An ISocialNetwork over a sign-in service; the service's callbacks resolve the promises.
	/// </summary>
	internal class SignInSocialNetwork : ISocialNetwork
	{
		private readonly SignInService _service;

		public SignInSocialNetwork(SignInService service)
		{
			_service = service;
		}

		/// <summary>
		/// Built anew on each read from the service's current state.
		/// </summary>
		public SocialNetworkPlayer Player
		{
			get
			{
				if (!_service.IsLoggedIn)
				{
					return null;
				}
				// A friend is built with an empty friend list, so the player graph is only one
				// level deep and each friend carries just an id.
				var friends = _service.FriendIds.Select(id => new SocialNetworkPlayer(id, new SocialNetworkPlayer[0])).ToList();
				return new SocialNetworkPlayer(_service.PlayerId, friends);
			}
		}

		public bool IsLoggedIn
		{
			get { return _service.IsLoggedIn; }
		}

		public bool IsLoggingIn
		{
			get { return _service.IsLoggingIn; }
		}

		public IPromise<bool> Login(bool withPublishPermission)
		{
			var promise = new Promise<bool>();
			// The promise stays pending until the service invokes this callback.
			_service.Login(withPublishPermission, success => promise.Resolve(success));
			return promise;
		}

		public IPromise<bool> Logout()
		{
			_service.Logout();
			// The result is always true, without waiting for any callback.
			var promise = new Promise<bool>();
			promise.Resolve(true);
			return promise;
		}

		public IPromise<bool> ShareImage(Texture2D image, string text, string url)
		{
			var promise = new Promise<bool>();
			_service.ShareImage(image, text, url, success => promise.Resolve(success));
			return promise;
		}

		public void PublishScores(long score)
		{
			_service.PublishScore(score);
		}

		public void ShowLeaderBoardUI()
		{
			_service.ShowLeaderboardUI();
		}
	}
}
