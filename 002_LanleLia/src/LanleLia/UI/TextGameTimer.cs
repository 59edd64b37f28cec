namespace LanleLia.UI
{
    using System.Collections;
    using LanleLia.Core;
    using JetBrains.Annotations;
    using TMPro;
    using UnityEngine;

    /// <summary>
    ///     Game timer for menus
    /// </summary>
    public class TextGameTimer : MonoBehaviour
    {
        /// <summary>
        ///     Time text
        /// </summary>
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)]
        private TextMeshProUGUI _timeText;

        private void OnEnable()
        {
            StartCoroutine(TimerCoroutine());
        }

        private IEnumerator TimerCoroutine()
        {
            // Waits one frame after enabling so Game.Current is set up before the first read.
            yield return null;

            var wait = new WaitForSeconds(0.1f);
            while (true)
            {
                // The text only updates in the Playing state, so the last shown value stays frozen
                // while the game is in any other state.
                if (Game.Current.State == GameState.Playing)
                {
                    _timeText.text = Game.Current.TimeRemaining.ToString("0");
                }

                yield return wait;
            }
        }
    }
}
