// Stands in for the sign-in SDKs of Facebook, VK and the platform's games service (Google Play Games):
// login succeeds as a local player with no friends; sharing succeeds; scores and the leaderboard UI are logged.
using System;
using GoogleMobileAds.Common;
using UnityEngine;

namespace SignIn
{
    /// <summary>
    /// One social network's sign-in. Answers come in the next frame, on the main thread.
    /// </summary>
    public class SignInService
    {
        public SignInService(string networkName)
        {
            NetworkName = networkName;
            FriendIds = new string[0];
        }

        public string NetworkName { get; private set; }

        public bool IsLoggedIn { get; private set; }

        /// <summary>
        /// True from Login until its answer.
        /// </summary>
        public bool IsLoggingIn { get; private set; }

        /// <summary>
        /// The player's id on the network; null while logged out.
        /// </summary>
        public string PlayerId { get; private set; }

        /// <summary>
        /// Network ids of the player's friends; a local player has none.
        /// </summary>
        public string[] FriendIds { get; private set; }

        /// <summary>
        /// Logs in as the local player; done(true) runs in the next frame.
        /// </summary>
        public void Login(bool withPublishPermission, Action<bool> done)
        {
            IsLoggingIn = true;
            Debug.Log("[" + NetworkName + "] login" + (withPublishPermission ? " with publish permission" : string.Empty));
            MobileAdsEventExecutor.ExecuteInUpdate(() =>
            {
                IsLoggingIn = false;
                IsLoggedIn = true;
                PlayerId = NetworkName + "-local";
                if (done != null)
                {
                    done(true);
                }
            });
        }

        public void Logout()
        {
            Debug.Log("[" + NetworkName + "] logout");
            IsLoggedIn = false;
            PlayerId = null;
        }

        /// <summary>
        /// Posts the image with text and url; done(true) runs in the next frame.
        /// </summary>
        public void ShareImage(Texture2D image, string text, string url, Action<bool> done)
        {
            Debug.Log("[" + NetworkName + "] share image: " + text + " " + url);
            MobileAdsEventExecutor.ExecuteInUpdate(() =>
            {
                if (done != null)
                {
                    done(true);
                }
            });
        }

        public void PublishScore(long score)
        {
            Debug.Log("[" + NetworkName + "] publish score: " + score);
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("[" + NetworkName + "] show leaderboard UI");
        }
    }
}
