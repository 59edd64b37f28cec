// Stands in for the Google Mobile Ads plugin's main-thread event executor; the other SDK stand-ins
// (OneSignal, SignIn) use it too for their "answer comes later" callbacks.
using System;
using System.Collections;
using UnityEngine;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// A hidden object that runs SDK callbacks on the main thread one frame after they were queued.
    /// It is made again when the engine has destroyed it.
    /// </summary>
    internal class MobileAdsEventExecutor : MonoBehaviour
    {
        private static MobileAdsEventExecutor _instance;

        /// <summary>
        /// Runs action in the next frame.
        /// </summary>
        public static void ExecuteInUpdate(Action action)
        {
            if (_instance == null)
            {
                var go = new GameObject("SDK callbacks");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<MobileAdsEventExecutor>();
            }
            _instance.StartCoroutine(RunNextFrame(action));
        }

        private static IEnumerator RunNextFrame(Action action)
        {
            yield return null;
            action();
        }
    }
}
