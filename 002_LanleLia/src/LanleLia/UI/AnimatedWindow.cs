namespace LanleLia.UI
{
    using System.Collections;
    using LanleLia.Common;
    using RSG;
    using UnityEngine;

    /// <summary>
    ///     This class can be extended by components of popups/screens that need to play sounds or animations.
    /// </summary>
    public abstract class AnimatedWindow : MonoBehaviour, IAnimatedWindow
    {
        /// <summary>
        ///     Trigger used to show window
        /// </summary>
        protected const string ShowTrigger = "show";

        /// <summary>
        ///     Trigger used to hide window
        /// </summary>
        protected const string HideTrigger = "hide";

        /// <summary>
        ///     Delay before starting to play hide sound relative to animation start.
        /// </summary>
        protected const float HideSoundDelay = 0;

        /// <summary>
        ///     Gets a value indicating whether the window uses a page flip animation
        ///     instead of the animator show/hide triggers.
        /// </summary>
        protected virtual bool PageFlipAnimation => false;

        /// <summary>
        ///     Is window being hidden?
        /// </summary>
        public bool IsBeingHidden { get; protected set; }

        /// <summary>
        /// Subclasses can return false to mute the delayed hide sound when an Animator is used.
        /// </summary>
        protected virtual bool PlaySound => true;

        /// <summary>
        ///     Play window opening animation
        /// </summary>
        public virtual void PlayShowAnimation()
        {
            IsBeingHidden = false;

            Animator animator = GetComponent<Animator>();
            // Resets the opposite trigger first so a hide that has not been consumed yet cannot
            // fire after the show.
            if (animator != null && !PageFlipAnimation)
            {
                animator.ResetTrigger(HideTrigger);
                animator.SetTrigger(ShowTrigger);
            }
        }

        /// <summary>
        ///     Play window closing animation
        /// </summary>
        public virtual IPromise PlayHideAnimation(out bool skipNextScreenAnimation)
        {
            IsBeingHidden = true;
            skipNextScreenAnimation = false;

            Animator animator = GetComponent<Animator>();
            if (animator != null && !PageFlipAnimation)
            {
                animator.ResetTrigger(ShowTrigger);
                animator.SetTrigger(HideTrigger);

                var p = new Promise();

                StartCoroutine(_WaitForHide(p));
                StartCoroutine(_PlayDelayed(MenuSoundType.WindowHidden, HideSoundDelay));
                return p;
            }

            // With no Animator, or with a page flip, the sound plays right away and the promise is
            // already resolved. PlaySound is not checked on this path.
            SoundController.PlayMenuSound(MenuSoundType.WindowHidden);
            return Promise.Resolved();
        }

        private IEnumerator _PlayDelayed(MenuSoundType sound, float delay)
        {
            if (!PlaySound)
            {
                yield break;
            }

            yield return new WaitForSeconds(delay);

            SoundController.PlayMenuSound(sound);
        }

        /// <summary>
        /// Skips two frames so the hide animation has started before NewWindowStarter is polled.
        /// This needs a NewWindowStarter on the same object, and the promise resolves only when its
        /// ShowNewWindow flag becomes true.
        /// </summary>
        private IEnumerator _WaitForHide(Promise promise)
        {
            yield return null;
            yield return null;
            var nws = GetComponent<NewWindowStarter>();

            while (!nws.ShowNewWindow)
            {
                yield return null;
            }

            promise.Resolve();
        }
    }
}
