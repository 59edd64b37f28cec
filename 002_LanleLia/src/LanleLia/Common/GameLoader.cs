/*
 * Starts asynchronously loading the "Game" scene when this component starts. Every frame, it
 * copies the load progress into the serialized progress bar until the operation reports done.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using JetBrains.Annotations;
using UnityEngine;
using LanleLia.UI;

namespace LanleLia.Common
{
    /// <summary>
    /// Displays loading animation while game scene is loaded.
    /// </summary>
    public class GameLoader : MonoBehaviour
    {
        [SerializeField, UsedImplicitly] private
        ProgressBar _progressBar;

        private IEnumerator Start()
        {
            AsyncOperation loader = SceneManager.LoadSceneAsync("Game");

            do
            {
                _progressBar.Value = loader.progress;
                yield return null;
            } while (!loader.isDone);
        }
    }
}
