/*
 * Handles the main menu. The start button waits for any Facebook login still in progress. It then
 * sends the player to the profile screen if no name is known from a social login or the profile.
 * Otherwise it goes to the pre-level screen, first asking whether to continue when saved progress
 * exists. The other buttons open their screens with a navigation sound and are ignored while the
 * screen hides; back asks before quitting the application.
 */
using System.Collections;
using LanleLia.Common;
using LanleLia.Core;
using JetBrains.Annotations;
using ZentaRia.SocialNetwork;
using UnityEngine;

namespace LanleLia.UI
{
    internal class MainScreen : ScreenBase
    {
        [SerializeField]
        [UsedImplicitly]
        private GameObject _startWaitingText;

        public override string Name
        {
            get { return "Main Screen"; }
        }

        public override void Back()
        {
            ScreenManager.ShowPopup(PopupType.YesNo, "really_quit")
                         .Done(quit =>
                          {
                // Quits only when the player answers yes; otherwise the menu stays.
                if (quit) Application.Quit();
            });
        }

        private void OnEnable()
        {
            StartCoroutine(OnEnableCoroutine());
        }

        private IEnumerator OnEnableCoroutine()
        {
            // Wait 1 frame to allow ScreenManager to do its job before changing screens
            yield return null;

            // Switches the sound to the menu state, which the game screen's OnEnable replaces with
            // its playing state.
            SoundController.State = SoundController.SoundState.Menu;
        }

        [UsedImplicitly]
        public void StartClick()
        {
            if (!IsBeingHidden)
            {
                StartCoroutine(_StartClick());
            }
        }

        private IEnumerator _StartClick()
        {
            // Wait until facebook network has finished logging in (there may be a login attempt after its reset)
            _startWaitingText.SetActive(SocialNetworkManager.FacebookNetwork.IsLoggingIn);
            while (SocialNetworkManager.FacebookNetwork.IsLoggingIn)
            {
                yield return null;
            }

            _startWaitingText.SetActive(false);
            SoundController.PlayMenuSound(MenuSoundType.NextScreen);

            // A name counts as set through either social login or the profile screen.
            bool nameSet = SocialNetworkManager.FacebookNetwork.IsLoggedIn
                        || SocialNetworkManager.VkNetwork.IsLoggedIn
                        || ProfileScreen.NameSet;

            if (!nameSet)
            {
                ScreenManager.ShowScreen(ScreenType.Profile);
            }
            else
            {
                if (!SavedGame.ProgressSaved)
                {
                    ScreenManager.ShowScreen(ScreenType.PreLevel);
                }
                else
                {
                    ScreenManager.ShowPopup(PopupType.YesNo, "continue_previous_game")
                                 .Done(cont =>
                                  {
                                      // Declining clears the saved state before the pre-level
                                      // screen opens; accepting keeps it.
                                      if (!cont)
                                          SavedGame.ClearSavedState();

                                      ScreenManager.ShowScreen(ScreenType.PreLevel);
                                  });
                }
            }
        }

        [UsedImplicitly]
        public void StatusClick()
        {
            if (!IsBeingHidden)
            {
                SoundController.PlayMenuSound(MenuSoundType.NextScreen);
                ScreenManager.ShowScreen(ScreenType.Status);
            }
        }

        [UsedImplicitly]
        public void OptionsClick()
        {
            if (!IsBeingHidden)
            {
                SoundController.PlayMenuSound(MenuSoundType.NextScreen);
                ScreenManager.ShowScreen(ScreenType.Options);
            }
        }

        [UsedImplicitly]
        public void MoreGamesClick()
        {
            if (!IsBeingHidden)
            {
                SoundController.PlayMenuSound(MenuSoundType.NextScreen);
                ScreenManager.ShowScreen(ScreenType.MoreGames);
            }
        }

        [UsedImplicitly]
        public void InfoClick()
        {
            if (!IsBeingHidden)
            {
                SoundController.PlayMenuSound(MenuSoundType.NextScreen);
                // The info button leads straight to the how-to-play screen.
                ScreenManager.ShowScreen(ScreenType.HowToPlay);
            }
        }

        [UsedImplicitly]
        public void FeedbackClick()
        {
            if (!IsBeingHidden)
            {
                // Opens the feedback question as a popup rather than a screen.
                ScreenManager.ShowPopup(PopupType.DoYouLikeGame);
                SoundController.PlayMenuSound(MenuSoundType.NextScreen);
            }
        }
    }
}
