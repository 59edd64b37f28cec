namespace LanleLia.UI
{
    using System.Collections.Generic;
    using LanleLia.Common;
    using JetBrains.Annotations;
    using UnityEngine;

    /// <summary>
    ///     Represents an Authors screen
    /// </summary>
    internal class AuthorsScreen : ScreenBase
    {
        /// <summary>
        ///     Amount of pages in the scroll
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private int _pagesCount;

        /// <summary>
        ///     Authors scroll
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private ScrollRectSlideshow _scroll;

        /// <summary>
        ///     Gets name of the window (for debugging).
        /// </summary>
        public override string Name => "Authors";

        /// <summary>
        ///     Updates scroll bounds.
        /// </summary>
        private void Start()
        {
            // Creates one scroll pivot per page, spaced evenly from 0 to 1; for 3 pages the values
            // are 0, 0.5 and 1.
            _scroll.ScrollPivots = new List<float>();

            for (int i = 0; i < _pagesCount; i++)
            {
                // A _pagesCount of 1 divides zero by zero, which gives NaN.
                _scroll.ScrollPivots.Add(1f - ((_pagesCount - 1f - i) / (_pagesCount - 1f)));
            }
        }

        /// <summary>
        ///     Hides the window with shortcut back button.
        /// </summary>
        public override void Back()
        {
            CloseClick();
        }

        /// <summary>
        ///     Closes the window
        /// </summary>
        [UsedImplicitly]
        public void CloseClick()
        {
            // Ignores clicks while the hide animation runs, so the previous screen is not shown
            // twice.
            if (IsBeingHidden)
            {
                return;
            }

            SoundController.PlayMenuSound(MenuSoundType.Close);
            ScreenManager.ShowPreviousScreen();
        }
    }
}
