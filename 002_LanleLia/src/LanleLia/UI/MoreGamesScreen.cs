/*
 * Lists other games. Each open button hands a fixed store address to the platform's URL handler.
 * Closing, or pressing back, returns to the previous screen with a close sound unless the screen
 * is already hiding.
 */
using JetBrains.Annotations;
using LanleLia.Common;
using UnityEngine;

namespace LanleLia.UI
{
    class MoreGamesScreen : ScreenBase
    {
        public override string Name
        {
            get { return "More Games"; }
        }

        public override void Back()
        {
            CloseClick();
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

        [UsedImplicitly]
        public void OpenFatalFight()
        {
            Application.OpenURL("market://details?id=app.fotopalabra");
        }

        [UsedImplicitly]
        public void OpenMemoryLimitPremium()
        {
            Application.OpenURL("market://details?id=game.memorylimit.premium");
        }
    }
}
