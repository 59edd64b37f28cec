/*
 * Runs the in-game screen. Each frame, while it is the current screen and no popup is open, it
 * advances Game.Current by the frame time, feeds the timers and the error display, and polls the
 * sing and shake detectors into TryAct. Buttons and detectors share TryAct, which reports rule
 * changes and flashes or vibrates on the result through the static _instance set in OnEnable. When
 * the game leaves the Playing state, _finished stops further updates and PostEndCoroutine picks
 * what comes next: a save-me offer, results behind a crush animation, the win popup or the
 * post-level screen.
 */
using System;
using System.Collections;
using LanleLia.Common;
using LanleLia.Core;
using JetBrains.Annotations;
using RSG;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.UI;
using Vibrator = ZentaRia.Utility.Vibrator;

namespace LanleLia.UI
{
    internal class GameScreen : ScreenBase
    {
        /// <summary>
        /// Seconds of remaining time at which the warning sound plays once, on the frame where the
        /// remaining time first drops to or below this value.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private float _warningSoundTime = 10;

        /// <summary>
        /// Wait before leaving the screen after a loss with no ad offer, and after either kind of
        /// win.
        /// </summary>
        [SerializeField]
        [UsedImplicitly]
        private float _gameEndDelay;

        /// <summary>
        /// Wait between the loss sound and the save-me question.
        /// </summary>
        [SerializeField]
        [UsedImplicitly]
        private float _preSaveMeDelay;

        /// <summary>
        /// Wait between creating the crush animation object and playing it.
        /// </summary>
        [SerializeField]
        [UsedImplicitly]
        private float _postSaveMeDelay;

        [SerializeField]
        [UsedImplicitly]
        public CellGrid CellGrid;

        [SerializeField]
        [UsedImplicitly]
        private ErrorDisplay _errorDisplay;

        [SerializeField]
        [UsedImplicitly]
        private Button _singButton;

        [SerializeField]
        [UsedImplicitly]
        private Button _shakeButton;

        [SerializeField]
        [UsedImplicitly]
        private Animator _flashAnimator;

        [SerializeField]
        [UsedImplicitly]
        private GameObject _crushAnimationPrefab;

        [SerializeField]
        [UsedImplicitly]
        private RuleDisplay _ruleDisplay;

        /// <summary>
        /// Each timer gets the remaining and total round time every frame while the game is
        /// playing.
        /// </summary>
        [SerializeField, UsedImplicitly]
        private TimerBase[] _timers;

        /// <summary>
        /// Set once the game leaves Playing; it stops Update and blocks the sing, shake and pause
        /// handlers.
        /// </summary>
        private bool _finished;

        /// <summary>
        /// Time.time of the last shake that reached TryAct.
        /// </summary>
        private float _shakeSetTime;

        private GameObject _crushAnimation;

        private const float MinShakeSetTime = 0.25f;

        /// <summary>
        /// Set in OnEnable and cleared in OnDisable. The static TryAct and Flash reach the rule
        /// display and animator through it, so they need an enabled screen.
        /// </summary>
        private static GameScreen _instance;

        public override string Name
        {
            get { return "Game"; }
        }

        protected override bool PlaySound
        {
            get { return false; }
        }

        public static string RuleText
        {
            get
            {
                // A negative RuleIndex counts as the first rule. The last rule shows the table's
                // own rule text, and earlier ones show the localized follow_rule text with a
                // 1-based number. With three rules, index 0 gives that text followed by 1, and
                // index 2 gives the table rule.
                int index = Game.Current.RuleIndex < 0
                                ? 0
                                : (int) Game.Current.RuleIndex;
                bool isLastRule = index == Game.Current.Rules.Count - 1;

                return isLastRule
                           ? $"{Game.Current.Table.Rule}"
                           : ZentaRia.Localization.Localization.Get("follow_rule") + " " + (index + 1);
            }
        }

        private void OnEnable()
        {
            // A new visit to the screen starts with controls active and the game-playing sound
            // state.
            _finished = false;
            SoundController.State = SoundController.SoundState.GamePlaying;

            // Check if there are special rules, then disable singing / shaking otherwise
            bool specialRules = Game.Current.Rules.Exists(r => r.Action != PlayerAction.Click);
            _singButton.gameObject.SetActive(specialRules);
            _shakeButton.gameObject.SetActive(specialRules);

            _instance = this;
        }

        private void OnDisable()
        {
            _instance = null;
        }

        private void Update()
        {
            // The round does not advance while the game has finished, another screen is current or
            // a popup is open, so popups hold the timer.
            if (_finished || ScreenManager.CurrentScreen.Screen != this
                || ScreenManager.CurrentPopup != null)
            {
                return;
            }

            // Update game
            ZentaRia.Utility.ProtectedFloat beforeTimeRemaining = Game.Current.TimeRemaining;
            // A frozen debug clock passes zero, so the round time stands still.
            Game.Current.Update(DebugUI.FreezeTime ? 0 : Time.deltaTime);
            // The sound plays only on the frame that crosses the threshold. With a threshold of
            // 10, a drop from 10.2 to 9.9 plays it; the next frame starts at 9.9, which is not
            // above 10, so it does not play again.
            if (beforeTimeRemaining > _warningSoundTime
                && Game.Current.TimeRemaining <= _warningSoundTime)
            {
                SoundController.PlayMenuSound(MenuSoundType.TimerWarning);
            }

            if (Game.Current.State == GameState.Playing)
            {
                CheckSing();
                CheckShake();

                foreach (TimerBase timer in _timers)
                {
                    timer.Time = Game.Current.TimeRemaining;
                    timer.MaxTime = Game.Current.TotalRoundTime;
                }
            }

            // Update indicators
            _errorDisplay.MaxErrors = Game.Current.MaxErrors;
            _errorDisplay.Errors = Game.Current.RoundErrorsMade;

            // The early return above keeps this from running again once _finished is set, so the
            // end coroutine starts once for each game end.
            if (Game.Current.State != GameState.Playing)
            {
                // Game has just ended
                _finished = true;
                StartCoroutine(PostEndCoroutine());
            }
        }

        /// <summary>
        /// Only the two loss states and the two win states lead anywhere from here.
        /// </summary>
        private IEnumerator PostEndCoroutine()
        {
            if (Game.Current.State == GameState.LostByTime
                || Game.Current.State == GameState.LostByAction)
            {
                SoundController.PlayMenuSound(MenuSoundType.GameLost);

                // With an ad available, the player is asked after _preSaveMeDelay; without one,
                // the results follow _gameEndDelay behind the crush animation.
                if (Game.Current.CanWatchAd)
                {
                    yield return new WaitForSeconds(_preSaveMeDelay);

                    // Ask player whether he wants to be saved
                    ScreenManager.ShowPopup(PopupType.AskSaveMe)
                                 .Done(save =>
                                  {
                                      if (save)
                                      {
                                          ScreenManager.ShowScreen(ScreenType.SaveMe);

                                          // Reset _finished flag, so no controls are disabled
                                          // when we get back to this screen (after the ad)
                                          StartCoroutine(ResetFinishedFlagCoroutine(1));
                                      }
                                      else
                                      {
                                          ShowScreenWithCrush(ScreenType.Results);
                                      }
                                  });
                }
                else
                {
                    yield return new WaitForSeconds(_gameEndDelay);
                    ShowScreenWithCrush(ScreenType.Results);
                }
            }
            else if (Game.Current.State == GameState.WonWholeGame)
            {
                yield return
                    new WaitForSeconds(_gameEndDelay);
                ScreenManager.ShowScreen(ScreenType.Results);
                // The win popup opens on top of the results screen that was just requested.
                ScreenManager.ShowPopup(PopupType.Ok, "popup_win");
            }
            else if (Game.Current.State == GameState.WonRound)
            {
                yield return
                    new WaitForSeconds(_gameEndDelay);
                SoundController.PlayMenuSound(MenuSoundType.GameWon);
                ScreenManager.ShowScreen(ScreenType.PostLevel);
            }
        }

        /// <summary>
        /// Clears _finished after delay seconds, once the switch to the save-me screen has been
        /// requested.
        /// </summary>
        private IEnumerator ResetFinishedFlagCoroutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            _finished = false;
        }

        /// <summary>
        /// TryAct runs on every frame in which the detector reports singing; unlike CheckShake, no
        /// minimum interval is applied here.
        /// </summary>
        private void CheckSing()
        {
            bool singNow = SingDetector.IsSinging;

            if (singNow)
            {
                TryAct(PlayerAction.Sing);
            }
        }

        private void CheckShake()
        {
            // Min shake set time is applied to prevent the second shake from happening extremely fast
            // right after the first one (in cases when ShakeDetector fires twice fast)
            if (_shakeSetTime + MinShakeSetTime < Time.time)
            {
                bool shakedNow = ShakeDetector.IsShaking;

                if (shakedNow)
                {
                    TryAct(PlayerAction.Shake);
                    _shakeSetTime = Time.time;
                }
            }
        }

        /// <summary>
        /// This static entry point is shared by the detectors and the buttons; cardX and cardY
        /// default to 0 for actions without a card. The rule is captured before the act only while
        /// playing and compared by reference afterwards, so an act that ends the game gives no
        /// rule-change sound or display change.
        /// </summary>
        public static GameActResult TryAct(PlayerAction action, int cardX = 0, int cardY = 0)
        {
            Rule previousRule = Game.Current.State == GameState.Playing ? Game.Current.Rule : null;
            GameActResult result = Game.Current.TryAct(action, cardX, cardY);

            // Check if rule has changed after the act
            if (Game.Current.State == GameState.Playing && previousRule != Game.Current.Rule)
            {
                SoundController.PlayMenuSound(MenuSoundType.RuleChanged);
                _instance._ruleDisplay.ChangeRule();
            }

            // NoAction gets no feedback; Success flashes green, and every other result flashes red
            // with a fail vibration.
            if (result != GameActResult.NoAction)
            {
                Flash(result == GameActResult.Success);
                Vibrator.Vibrate(result == GameActResult.Success ? VibrationType.Success : VibrationType.Fail);
            }

            return result;
        }

        /// <summary>
        /// Button handler; it is ignored after the game has ended.
        /// </summary>
        [UsedImplicitly]
        public void Sing()
        {
            if (!_finished)
            {
                TryAct(PlayerAction.Sing);
            }
        }

        [UsedImplicitly]
        public void Shake()
        {
            if (!_finished)
            {
                TryAct(PlayerAction.Shake);
            }
        }

        [UsedImplicitly]
        public void PauseClick()
        {
            // Pause is refused once the game has ended or while the screen is already hiding. The
            // back key and the application being paused take the same path.
            if (!_finished && !IsBeingHidden)
            {
                ScreenManager.ShowScreen(ScreenType.Pause);
            }
        }

        public override void Back()
        {
            PauseClick();
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                PauseClick();
            }
        }

        /// <summary>
        /// Sets the green or red trigger on the flash animator of the enabled screen.
        /// </summary>
        public static void Flash(bool success)
        {
            _instance._flashAnimator.SetTrigger(success ? "green" : "red");
        }

        private void ShowScreenWithCrush(ScreenType screenType)
        {
            StartCoroutine(ShowScreenWithCrushCoroutine(screenType));
        }

        /// <summary>
        /// The crush animation is created as a sibling of this screen under the same parent,
        /// keeping its local layout. The target screen is shown only when its Play promise
        /// completes.
        /// </summary>
        private IEnumerator ShowScreenWithCrushCoroutine(ScreenType screenType)
        {
            _crushAnimation = Instantiate(_crushAnimationPrefab);
            _crushAnimation.transform.SetParent(transform.parent, false);

            yield return new WaitForSeconds(_postSaveMeDelay);

            _crushAnimation.GetComponent<CrashAnimation>().Play().Done(() => ScreenManager.ShowScreen(screenType));
        }

        /// <summary>
        /// While a crush animation exists, this screen's hide animation is skipped and reported as
        /// already done, and the next screen is told to skip its animation as well.
        /// </summary>
        public override IPromise PlayHideAnimation(out bool skipNextScreenAnimation)
        {
            if (_crushAnimation != null)
            {
                // Do not run hide animation coroutine, because managing would be very hard
                IsBeingHidden = true;
                skipNextScreenAnimation = true;
                return Promise.Resolved();
            }

            return base.PlayHideAnimation(out skipNextScreenAnimation);
        }
    }
}
