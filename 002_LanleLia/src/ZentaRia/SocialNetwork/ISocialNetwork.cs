using JetBrains.Annotations;
using RSG;
using UnityEngine;

namespace ZentaRia.SocialNetwork
{
	/// <summary>
	/// A social network or platform game service the player can log in to (Facebook, VK, the
	/// platform's games service).
	/// </summary>
	public interface ISocialNetwork
	{
		/// <summary>
		/// The logged-in player, or null while logged out.
		/// </summary>
		[CanBeNull]
		SocialNetworkPlayer Player { get; }

		bool IsLoggedIn { get; }

		/// <summary>
		/// True from Login until its promise resolves.
		/// </summary>
		bool IsLoggingIn { get; }

		/// <summary>
		/// Resolves with whether the login succeeded. withPublishPermission also asks for the right to
		/// post for the player, which sharing needs.
		/// </summary>
		IPromise<bool> Login(bool withPublishPermission);

		/// <summary>
		/// Resolves with true once logged out.
		/// </summary>
		IPromise<bool> Logout();

		/// <summary>
		/// Posts the image with a text and a link; resolves with whether it was posted.
		/// </summary>
		IPromise<bool> ShareImage(Texture2D image, string text, string url);

		void PublishScores(long score);

		void ShowLeaderBoardUI();
	}
}
