/*
 * Info menu screen that routes to the how-to-play and authors screens; back returns to the
 * previous screen.
 */
using JetBrains.Annotations;

namespace LanleLia.UI
{
    internal class InfoScreen : ScreenBase
    {
        public override string Name
        {
            get { return "Info"; }
        }

        public override void Back()
        {
            ScreenManager.ShowPreviousScreen();
        }

        [UsedImplicitly]
        public void ShowHowToPlay()
        {
            ScreenManager.ShowScreen(ScreenType.HowToPlay);
        }

        [UsedImplicitly]
        public void ShowAuthors()
        {
            ScreenManager.ShowScreen(ScreenType.Authors);
        }
    }
}
