using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.UI
{
    /// <summary>
    /// Singleton like ShakeDetector. IsEnabled dereferences _instance, and IsSinging is only ever
    /// false here.
    /// </summary>
    public class SingDetector : MonoBehaviour
    {
        private static SingDetector _instance;
        private const float CheckInterval = 0.25f;
        private const int MA_N = 30;
        /// <summary>
        /// CheckInterval is the seconds between checks, MA_N the moving-average length, and
        /// SparseSamples the sample count; none of them is read.
        /// </summary>
        private const int SparseSamples = 80;

        [SerializeField][UsedImplicitly] private float _singIncreaseThreshold = 0.4f;
        [SerializeField][UsedImplicitly] private float _singThreshold = 0.8f;
        private float _movingAverage;
        private AudioClip _clip;
        private string _device;

        public static bool IsSinging { get; private set; }
        public static bool IsEnabled
        {
            get => _instance.enabled;
            set => _instance.enabled = value;
        }

        private void Awake()
        {
            _instance = this;
        }

        private void OnDestroy()
        {
            _instance = null;
        }

        private void OnEnable()
        {
        }
    }
}
