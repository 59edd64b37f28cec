/*
 * Shows two leaderboards, an all-time list and a friends list, inside one scroll view. OnEnable
 * reloads both viewers and opens the all-time list centered on the player; the Top, Me and Friends
 * buttons switch the selected type through ShowLeaderboard. Each frame, Update re-runs
 * SetActiveLeaderboard and sets the loading and error labels from the active viewer's state. The
 * friends list needs a Facebook or VK login: until then both viewers are hidden and login buttons
 * are shown, and SocialLogin reloads the friends viewer once a login succeeds.
 */
using LanleLia.Common;
using JetBrains.Annotations;
using RSG;
using ZentaRia.SocialNetwork;
using ZentaRia.Utility;
using UniversalLib;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
    internal class LeaderboardScreen : ScreenBase
    {
        [SerializeField]
        [UsedImplicitly]
        private GameObject _loadingLabel;

        [SerializeField]
        [UsedImplicitly]
        private GameObject _errorLabel;

        [SerializeField]
        [UsedImplicitly]
        private GameObject _facebookOnlyContainer;

        [SerializeField]
        [UsedImplicitly]
        private GameObject _facebookAndVkContainer;

        [SerializeField]
        [UsedImplicitly]
        private LeaderboardDataViewer _friendsLeaderboardDataViewer;

        [SerializeField]
        [UsedImplicitly]
        private LeaderboardDataViewer _allTimeLeaderboardDataViewer;

        [SerializeField]
        [UsedImplicitly]
        private ScrollRect _scrollRect;

        [SerializeField]
        [UsedImplicitly]
        private Image _platformLeaderboardImage;

        [SerializeField, UsedImplicitly]
        private Sprite _googlePlaySprite;

        [SerializeField, UsedImplicitly]
        private Sprite _gamecenterSprite;

        /// <summary>
        /// Decides both which viewer is visible and whether a social login is needed.
        /// </summary>
        private LeaderboardType _selectedLeaderboard;

        /// <summary>
        /// Any type other than FriendAllTime maps to the all-time viewer.
        /// </summary>
        private LeaderboardDataViewer ActiveLeaderboardViewer
        {
            get
            {
                return _selectedLeaderboard == LeaderboardType.FriendAllTime
                           ? _friendsLeaderboardDataViewer
                           : _allTimeLeaderboardDataViewer;
            }
        }

        /// <summary>
        /// When the localization language is russian, in any letter case, the container offering
        /// both Facebook and VK is used; otherwise the Facebook-only one is used.
        /// </summary>
        private GameObject SocialContainer
        {
            get
            {
                return ZentaRia.Localization.Localization.Language.ToLower() == "russian"
                           ? _facebookAndVkContainer
                           : _facebookOnlyContainer;
            }
        }

        public override string Name
        {
            get { return "Leaderboard"; }
        }

        public override void Back()
        {
            CloseClick();
        }

        private void OnEnable()
        {
            // Both social containers start hidden; ShowLeaderboard below decides whether one comes
            // back.
            _facebookOnlyContainer.SetActive(false);
            _facebookAndVkContainer.SetActive(false);
            // The platform button shows the Game Center sprite on iOS and the Google Play sprite
            // on every other platform.
            _platformLeaderboardImage.sprite =
                AppVersionProfile.Platform == UniversalLib.Messages.RpcMessage.Platform.IOS ? _gamecenterSprite : _googlePlaySprite;

            _friendsLeaderboardDataViewer.Reload(true);
            _allTimeLeaderboardDataViewer.Reload(true);

            _loadingLabel.SetActive(true);
            _errorLabel.SetActive(false);

            // The following is needed to remove complete mess which happens when both
            // scroll rect's scrollbar AND bounds elastisity are enabled
            if (!Application.isEditor && _scrollRect.verticalScrollbar != null)
            {
                Scrollbar scrollbar = _scrollRect.verticalScrollbar;
                _scrollRect.verticalScrollbar = null;
                scrollbar.gameObject.SetActive(false);
            }

            ShowLeaderboard(LeaderboardType.AllTime, LeaderboardCentering.Me);
        }

        [UsedImplicitly]
        public void CloseClick()
        {
            if (!IsBeingHidden)
            {
                SoundController.PlayMenuSound(MenuSoundType.Close);
                ScreenManager.ShowPreviousScreen();
            }
        }

        private void Update()
        {
            SetActiveLeaderboard();

            // The loading label shows while the active viewer loads, except on the friends tab
            // with no social login, where the login buttons take its place. Because this runs
            // every frame, label states set elsewhere last only until the next frame.
            _loadingLabel.SetActive(
                (_selectedLeaderboard != LeaderboardType.FriendAllTime
              || SocialNetworkManager.FacebookNetwork.IsLoggedIn
              || SocialNetworkManager.VkNetwork.IsLoggedIn)
             && ActiveLeaderboardViewer.State == LeaderboardDataViewer.WorkingState.Loading);
            _errorLabel.SetActive(ActiveLeaderboardViewer.State == LeaderboardDataViewer.WorkingState.Failed);
        }

        private void SetActiveLeaderboard()
        {
            // On the friends tab without a login, both viewers hide and the scroll content is left
            // unchanged.
            if (_selectedLeaderboard == LeaderboardType.FriendAllTime
             && !SocialNetworkManager.FacebookNetwork.IsLoggedIn
             && !SocialNetworkManager.VkNetwork.IsLoggedIn)
            {
                _friendsLeaderboardDataViewer.gameObject.SetActive(false);
                _allTimeLeaderboardDataViewer.gameObject.SetActive(false);
            }
            else
            {
                _friendsLeaderboardDataViewer.gameObject.SetActive(_friendsLeaderboardDataViewer
                                                                 == ActiveLeaderboardViewer);
                _allTimeLeaderboardDataViewer.gameObject.SetActive(_allTimeLeaderboardDataViewer
                                                                == ActiveLeaderboardViewer);
                // The scroll view always moves whichever viewer is selected.
                _scrollRect.content = (RectTransform) ActiveLeaderboardViewer.transform;
            }
        }

        private void ShowLeaderboard(LeaderboardType type, LeaderboardCentering centering)
        {
            // Login buttons show only for the friends tab while neither network is logged in.
            SocialContainer.SetActive(type == LeaderboardType.FriendAllTime
                                   && !SocialNetworkManager.FacebookNetwork.IsLoggedIn
                                   && !SocialNetworkManager.VkNetwork.IsLoggedIn);

            _selectedLeaderboard = type;
            SetActiveLeaderboard();

            // Centering is skipped when SetActiveLeaderboard has hidden the viewer, as on the
            // friends tab without a login.
            if (ActiveLeaderboardViewer.isActiveAndEnabled)
            {
                ActiveLeaderboardViewer.CenterOnPlace(centering);
            }
        }

        [UsedImplicitly]
        public void TopClick()
        {
            if (!IsBeingHidden)
            {
                ShowLeaderboard(LeaderboardType.AllTime, LeaderboardCentering.Top);
            }
        }

        [UsedImplicitly]
        public void MeClick()
        {
            if (!IsBeingHidden)
            {
                ShowLeaderboard(LeaderboardType.AllTime, LeaderboardCentering.Me);
            }
        }

        [UsedImplicitly]
        public void FriendsClick()
        {
            if (!IsBeingHidden)
            {
                ShowLeaderboard(LeaderboardType.FriendAllTime, LeaderboardCentering.Me);
            }
        }

        [UsedImplicitly]
        public void FacebookClick()
        {
            SocialLogin(SocialNetworkManager.FacebookNetwork);
        }

        [UsedImplicitly]
        public void VkClick()
        {
            SocialLogin(SocialNetworkManager.VkNetwork);
        }

        private void SocialLogin(ISocialNetwork network)
        {
            // The click does nothing if a login is already running or done, or if the screen is
            // hiding.
            if (!network.IsLoggingIn && !network.IsLoggedIn && !IsBeingHidden)
            {
                _loadingLabel.SetActive(true);
                SocialContainer.SetActive(false);
                network.Login(false).Done(
                    (res) =>
                    {
                        // The result value is not checked; the network's own IsLoggedIn decides
                        // between reloading the friends list and showing the buttons again.
                        if (network.IsLoggedIn)
                        {
                            SocialContainer.SetActive(false);
                            _friendsLeaderboardDataViewer.Reload(true);
                        }
                        else
                        {
                            _loadingLabel.SetActive(false);
                            SocialContainer.SetActive(true);
                        }
                    },
                    // A failed login shows the buttons again too.
                    e =>
                    {
                        _loadingLabel.SetActive(false);
                        SocialContainer.SetActive(true);
                    });
            }
        }

        [UsedImplicitly]
        public void PlatformLeaderboardClick()
        {
            // The platform's own leaderboard UI opens only outside the editor.
            if (!IsBeingHidden && !Application.isEditor)
            {
                SocialNetworkManager.PlatformNetwork.ShowLeaderBoardUI();
            }
        }
    }
}
