/*
 * Publishes a static IsShaking flag, which Update recomputes each frame. It is true when the
 * current accelerometer reading differs from its low-pass-filtered value by more than
 * _shakeThreshold. IsEnabled turns the single instance on or off, and both enabling and disabling
 * reset the flag.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace LanleLia.UI
{
    public class ShakeDetector : MonoBehaviour
    {
        private static ShakeDetector _instance;
        [SerializeField][UsedImplicitly] private float _lowPassFilterFactor;
        [SerializeField][UsedImplicitly] private float _shakeThreshold = 1.5f;
        private Vector3 _lowPassValue;
    
        public static bool IsShaking { get; private set; }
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
            IsShaking = false;
        }

        private void OnDisable()
        {
            IsShaking = false;
        }

        private void Update()
        {
            Vector3 estimatedSpeed = Vector3.zero;
            foreach (AccelerationEvent evt in Input.accelerationEvents)
            {
                estimatedSpeed += evt.acceleration * evt.deltaTime;
            }
            // Lerp clamps the factor to 0..1: at 0 the filtered value never moves, and at 1 it
            // equals the reading, so IsShaking stays false.
            _lowPassValue = Vector3.Lerp(_lowPassValue, Input.acceleration, _lowPassFilterFactor);
            IsShaking = (_lowPassValue - Input.acceleration).magnitude > _shakeThreshold;
        }
    }
}
