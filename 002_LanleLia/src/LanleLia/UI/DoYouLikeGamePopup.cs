namespace LanleLia.UI
{
    using ZentaRia.Utility;
    using JetBrains.Annotations;

    /// <summary>
    ///     Questions the player if they like game. Shows periodically and gives priority to "Feedback" and "Rate this app" windows.
    /// </summary>
    internal class DoYouLikeGamePopup : PopupBase
    {
        /// <summary>
        ///     Indicates whether window is being hidden.
        /// </summary>
        private bool _beingHidden;

        /// <summary>
        ///     Name of the encrypted player prefs key to store likes status.
        /// </summary>
        private const string LikesGameKey = "h3448n01nvb71nmf04v6701";

        /// <summary>
        ///     Gets the name of the window (for debug).
        /// </summary>
        public override string Name => "Do You Like Game";

        /// <summary>
        /// Stored in encrypted prefs; on first read the default waits 3 games before the first
        /// show.
        /// </summary>
        private static LikeStatus Status
        {
            get
            {
                return EncryptedPlayerPrefs.GetObject(LikesGameKey, new LikeStatus { GamesToShowRemaining = LikeStatus.FirstTimeShowDelay });
            }

            set
            {
                EncryptedPlayerPrefs.SetObject(LikesGameKey, value);
            }
        }

        private static bool AllowShow
        {
            get
            {
                var status = Status;
                // Shows at most five times in total, and only while the player has not answered,
                // or answered "no" and the app version has changed since the last show.
                return status.TotalShows < LikeStatus.MaxShows && (!status.Answer.HasValue || (!status.Answer.Value && status.ShownInVersion != AppVersionProfile.Profile.BundleVersion));
            }
        }

        /// <summary>
        ///     Gets a value indicating whether player likes game.
        /// </summary>
        public static bool LikesGame
        {
            get
            {
                var status = Status;
                // A missing answer counts as not liking the game.
                return status.Answer == true;
            }
        }

        /// <summary>
        ///     Initializes window.
        /// </summary>
        private void OnEnable()
        {
            _beingHidden = false;
        }

        /// <summary>
        ///     Closes window, returns without performing feedback sending.
        /// </summary>
        [UsedImplicitly]
        public void CloseClick()
        {
            if (!_beingHidden)
            {
                _beingHidden = true;
                ScreenManager.HideCurrentPopup();
            }
        }

        /// <summary>
        ///     Handles "yes" option.
        /// </summary>
        [UsedImplicitly]
        public void YesClick()
        {
            if (!_beingHidden)
            {
                _beingHidden = true;

                var status = Status;
                status.Answer = true;
                Status = status;

                ScreenManager.HideCurrentPopup();
                ScreenManager.ShowScreen(ScreenType.Rate);
            }
        }

        /// <summary>
        ///     Handles "no" option.
        /// </summary>
        [UsedImplicitly]
        public void NoClick()
        {
            if (!_beingHidden)
            {
                _beingHidden = true;

                var status = Status;
                status.Answer = false;
                // After a "no" the countdown is reset to 3 games, but AllowShow keeps the popup
                // hidden until the bundle version changes.
                status.GamesToShowRemaining = LikeStatus.AfterUpdateShowInterval;
                Status = status;

                ScreenManager.HideCurrentPopup();
                ScreenManager.ShowScreen(ScreenType.FeedbackBegin);
            }
        }

        /// <summary>
        /// Counts down the games until the next show, and only while showing is still allowed; the
        /// count may go below zero.
        /// </summary>
        public static void GameStarted()
        {
            if (!AllowShow)
            {
                return;
            }

            var status = Status;
            status.GamesToShowRemaining--;
            Status = status;
        }

        public static bool TryShow()
        {
            if (!AllowShow)
            {
                return false;
            }

            var status = Status;
            // Shows once the counter reaches zero or less; the next wait is 5 games after the
            // first show and 10 after later ones.
            bool show = status.GamesToShowRemaining <= 0;
            if (show)
            {
                if (status.TotalShows == 0)
                {
                    // first time show
                    status.GamesToShowRemaining = LikeStatus.SecondTimeShowInterval;
                }
                else
                {
                    // other times
                    status.GamesToShowRemaining = LikeStatus.OtherTimesShowInterval;
                }

                status.TotalShows++;
                status.ShownInVersion = AppVersionProfile.Profile.BundleVersion;
                ScreenManager.ShowPopup(PopupType.DoYouLikeGame);
            }

            // Saved even when nothing is shown, which leaves the stored value unchanged.
            Status = status;

            return show;
        }

        [System.Serializable]
        private struct LikeStatus
        {
            /// <summary>
            ///     First time show after 3 games
            /// </summary>
            public const int FirstTimeShowDelay = 3;

            /// <summary>
            ///     Second time show after 5 games
            /// </summary>
            public const int SecondTimeShowInterval = 5;

            /// <summary>
            ///     Show after 3 games following an update
            /// </summary>
            public const int AfterUpdateShowInterval = 3;

            /// <summary>
            ///     Other times show after 10 games
            /// </summary>
            public const int OtherTimesShowInterval = 10;

            /// <summary>
            ///     How many show in total?
            /// </summary>
            public const int MaxShows = 5;

            /// <summary>
            ///     Games remaining before next show
            /// </summary>
            public int GamesToShowRemaining;

            /// <summary>
            ///     Total shows
            /// </summary>
            public int TotalShows;

            /// <summary>
            ///     Likes game answer; null if not asked
            /// </summary>
            public bool? Answer;

            /// <summary>
            /// Bundle version at the last show; compared with the current version to allow asking
            /// again after a "no".
            /// </summary>
            public string ShownInVersion;
        }
    }
}
