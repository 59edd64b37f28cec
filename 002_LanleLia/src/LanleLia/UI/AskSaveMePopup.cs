/*
 * Offers the player extra time after a round and reports whether a rewarded ad was watched to earn
 * it. OnEnable fills in the bonus seconds and the error count from Game.Current and clears the
 * _closed guard. SaveClick closes with true, and only that path starts ShowRewardedAdWithRetry.
 * The popup's Promise resolves once, with the final ad result or with false.
 */
namespace LanleLia.UI
{
    using LanleLia.Common;
    using LanleLia.Core;
    using JetBrains.Annotations;
    using RSG;
    using TMPro;
    using ZentaRia.Ads;
    using ZentaRia.Localization;
    using UnityEngine;
    using UnityEngine.UI;

    internal class AskSaveMePopup : PopupBase
    {
        /// <summary>
        /// Gets the name of the window (for debugging).
        /// </summary>
        public override string Name => "Ask Save Me";

        /// <summary>
        /// The added time text
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private TextMeshProUGUI _timeAddText;

        /// <summary>
        /// Indicates whether the popup was already closed
        /// </summary>
        private bool _closed;

        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private ErrorDisplay _errorDisplay;

        private void OnEnable()
        {
            _closed = false;

            // The bonus equals the time already used: with TotalRoundTime 60 and TimeRemaining 45
            // it is 15, shown as "+ 15"; zero uses the first format section and shows "+ 0".
            float timeAdd = Game.Current.TotalRoundTime - Game.Current.TimeRemaining;
            _timeAddText.text = $"{timeAdd:+ 0;- 0}<size=70%> {Localization.Get("seconds_short")}</size>";

            // The display gets one more than the game's limit, so MaxErrors 3 sets it to 4.
            _errorDisplay.MaxErrors = Game.Current.MaxErrors + 1;
            _errorDisplay.Errors = Game.Current.RoundErrorsMade;
        }

        [UsedImplicitly]
        public void SaveClick()
        {
            Close(true);
        }

        protected override void Close(bool callbackResult)
        {
            // Repeated clicks or calls would otherwise hide a second popup and resolve Promise
            // again; OnEnable clears the flag.
            if (_closed)
            {
                return;
            }

            _closed = true;

            SoundController.PlayMenuSound(MenuSoundType.NextScreen);
            ScreenManager.HideCurrentPopup();

            if (callbackResult)
            {
                ShowRewardedAdWithRetry().Done(res => Promise.Resolve(res));
            }
            else
            {
                Promise.Resolve(false);
            }
        }

        public static IPromise<bool> ShowRewardedAdWithRetry()
        {
            var promise = new Promise<bool>();

            // Assigned null first so that the lambda can refer to itself when the player asks to
            // retry.
            System.Action tryShowAd = null;

            tryShowAd = () => AdController.ShowAd(AdBannerType.FullScreenRewarded).Done(
                res =>
                {
                    if (res)
                    {
                        AnalyticsHelper.LogAd("Rewarded Admob", AdShowResult.Finished);
                        promise.Resolve(true);
                    }
                    else
                    {
                        // A failed ad opens the AdError popup, whose bool answer decides between
                        // retrying and giving up with false.
                        ScreenManager.ShowPopup(PopupType.AdError).Done(
                            retry =>
                            {
                                if (retry)
                                {
                                    // Waits three frames before asking for the ad again; the outer
                                    // promise stays pending until an ad succeeds or the player
                                    // declines.
                                    PromiseCoroutine.WaitFrames(3).Done(() => tryShowAd());
                                }
                                else
                                {
                                    promise.Resolve(false);
                                }
                            });
                    }
                });

            tryShowAd();

            return promise;
        }
    }
}
