// Stands in for Unity's audio: AudioClip, AudioSource, AudioSettings and UnityEngine.Audio's mixer.
// Nothing is heard; a source keeps its play position on the DSP clock.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A sound clip placeholder. Its length comes from the asset field "_length" (0 when the clip
    /// has no file).
    /// </summary>
    public class AudioClip : Object
    {
        [SerializeField] private float _length;

        /// <summary>
        /// Length in seconds.
        /// </summary>
        public float length => _length;
    }

    /// <summary>
    /// The audio clock, advancing with the frames.
    /// </summary>
    public static class AudioSettings
    {
        public static double dspTime => Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Plays clips. A clip plays until its position reaches its length; one-shot effects are logged.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private bool _paused;
        private float _startPosition;
        private double _startDsp;

        public AudioClip clip { get; set; }

        /// <summary>
        /// Play position in seconds.
        /// </summary>
        public float time
        {
            get => _playing && !_paused ? _startPosition + (float)(AudioSettings.dspTime - _startDsp) : _startPosition;
            set
            {
                _startPosition = value;
                _startDsp = AudioSettings.dspTime;
            }
        }

        public bool isPlaying => _playing && !_paused && clip != null && time < clip.length;

        public void Play()
        {
            _playing = true;
            _paused = false;
            _startDsp = AudioSettings.dspTime;
        }

        public void Pause()
        {
            if (_playing && !_paused)
            {
                _startPosition = time;
                _paused = true;
            }
        }

        public void UnPause()
        {
            if (_paused)
            {
                _paused = false;
                _startDsp = AudioSettings.dspTime;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            Debug.Log("Sound: " + (clip == null ? "none" : clip.name));
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// A mixer whose exposed parameters keep the values set on them.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        /// <summary>
        /// Returns the parameter to its snapshot value (here: removes the set value).
        /// </summary>
        public bool ClearFloat(string name)
        {
            return _values.Remove(name);
        }
    }

    /// <summary>
    /// A mixer snapshot; a transition is logged.
    /// </summary>
    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach)
        {
            Debug.Log("Audio snapshot: " + name);
        }
    }
}
