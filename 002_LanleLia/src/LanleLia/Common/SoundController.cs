/*
 * Plays menu music, looping game music and one-shot effects, and switches Audio Mixer snapshots as
 * the sound state changes. The component registers itself as a static instance in Awake, and every
 * static member goes through that instance, so none of them may be used before Awake. The sound
 * and music toggles are persisted in EncryptedPlayerPrefs and applied by overriding mixer volume
 * parameters, and Start reapplies the stored values. Game music runs in a coroutine that starts
 * when entering GameMenu and stops when returning to Menu.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;
using ZentaRia.Utility;
using UnityEngine.Audio;

namespace LanleLia.Common
{
    public class SoundController : MonoBehaviour
    {
        [SerializeField, UsedImplicitly]
        private SoundConfig _soundConfig;
        [SerializeField, UsedImplicitly]
        private AudioSource _gameMusicSource;
        [SerializeField, UsedImplicitly]
        private AudioSource _menuMusicSource;
        [SerializeField, UsedImplicitly]
        private AudioSource _effectSource;
        [SerializeField, UsedImplicitly]
        private AudioMixer _audioMixer;
        [SerializeField, UsedImplicitly]
        private AudioMixerSnapshot _menuSnapshot;
        [SerializeField, UsedImplicitly]
        private AudioMixerSnapshot _gamePlayingSnapshot;
        [SerializeField, UsedImplicitly]
        private AudioMixerSnapshot _gameMenuSnapshot;

        private SoundState _state;
        private Coroutine _gameMusicCoroutine;
        private static SoundController _instance;

        public static SoundConfig Config => _instance._soundConfig;

        /// <summary>
        /// -80 dB, the mixer volume used to mute a group.
        /// </summary>
        private const float ZeroVolume = -80f;
        private const string EnableSoundKey = "EnableSound";
        private const string EnableMusicKey = "EnableMusic";
        private const string MasterVolumeParam = "MasterVolume";
        private const string MenuMusicVolumeParam = "MenuMusicVolume";
        private const string GameMusicVolumeParam = "GameMusicVolume";
        private const string EffectsVolumeParam = "EffectsVolume";

        public static bool EnableSound
        {
            // Stored as 1 or 0; with no saved value, the default of 1 means enabled.
            get { return EncryptedPlayerPrefs.GetObject(EnableSoundKey, 1) == 1; }
            set
            {
                EncryptedPlayerPrefs.SetObject(EnableSoundKey, value ? 1 : 0);
                if (value)
                {
                    // ClearFloat drops the override so the parameter follows the active snapshot
                    // again. Disabling pins it at ZeroVolume whatever the snapshot.
                    _instance._audioMixer.ClearFloat(EffectsVolumeParam);
                }
                else
                {
                    _instance._audioMixer.SetFloat(EffectsVolumeParam, ZeroVolume);
                }
            }
        }

        public static bool EnableMusic
        {
            get { return EncryptedPlayerPrefs.GetObject(EnableMusicKey, 1) == 1; }
            set
            {
                EncryptedPlayerPrefs.SetObject(EnableMusicKey, value ? 1 : 0);
                if (value)
                {
                    // Both music groups are muted or restored together.
                    _instance._audioMixer.ClearFloat(MenuMusicVolumeParam);
                    _instance._audioMixer.ClearFloat(GameMusicVolumeParam);
                }
                else
                {
                    _instance._audioMixer.SetFloat(MenuMusicVolumeParam, ZeroVolume);
                    _instance._audioMixer.SetFloat(GameMusicVolumeParam, ZeroVolume);
                }
            }
        }

        public static SoundState State
        {
            set
            {
                // Repeating the current state does nothing, so snapshot transitions and music
                // start or stop happen only on real changes.
                if (value == _instance._state)
                {
                    return;
                }

                switch (value)
                {
                    case SoundState.Menu:
                        _instance.StopGameMusic();
                        _instance._menuMusicSource.UnPause();
                        _instance._menuSnapshot.TransitionTo(_instance._soundConfig.StateTransitionTime);
                        break;

                    case SoundState.GamePlaying:
                        // GamePlaying only changes the snapshot and leaves the music sources as
                        // they are.
                        _instance._gamePlayingSnapshot.TransitionTo(_instance._soundConfig.VolumeChangeTime);
                        break;

                    case SoundState.GameMenu:
                        _instance.StartGameMusic();
                        _instance._menuMusicSource.Pause();
                        // Coming from Menu uses StateTransitionTime. Coming from any other state,
                        // for example GamePlaying, uses VolumeChangeTime.
                        float time = _instance._state == SoundState.Menu
                            ? _instance._soundConfig.StateTransitionTime
                            : _instance._soundConfig.VolumeChangeTime;

                        _instance._gameMenuSnapshot.TransitionTo(time);
                        break;
                }
                // Assigned after the switch so the GameMenu case can still read the previous
                // state. None has no case, so setting it only records the value.
                _instance._state = value;
            }
        }

        private void Awake()
        {
            _instance = this;
        }

        private void Start()
        {
            // Assigning each stored value to itself runs the setters, which pushes the saved
            // choices into the mixer at startup.
            EnableMusic = EnableMusic;
            EnableSound = EnableSound;
        }

        public static void PlaySoundEffect(AudioClip clip)
        {
            _instance._effectSource.PlayOneShot(clip);
        }

        public static void PlayMenuSound(MenuSoundType type)
        {
            // A MenuSounds entry for the type must exist; otherwise Find returns null and the next
            // line dereferences it.
            var info = _instance._soundConfig.MenuSounds.Find(s => s.Type == type);
            PlaySoundEffect(info.AudioClips.Random());
        }

        private void StartGameMusic()
        {
            // The guard keeps only one music coroutine running. StopGameMusic clears the handle so
            // a later GameMenu can start it again.
            if (_gameMusicCoroutine == null)
            {
                _gameMusicCoroutine = StartCoroutine(GameMusicCoroutine());
            }
        }

        private void StopGameMusic()
        {
            if (_gameMusicCoroutine != null)
            {
                StopCoroutine(_gameMusicCoroutine);
                _gameMusicCoroutine = null;
            }
        }

        private IEnumerator GameMusicCoroutine()
        {
            float startTime = _soundConfig.GameMusicStartPoints.Random();
            _gameMusicSource.time = startTime;
            _gameMusicSource.Play();

            // Example: a 120 s clip started at 30 s waits 90 s on the DSP clock before the first
            // restart.
            yield return new WaitForSecondsDsp(_gameMusicSource.clip.length - startTime);
            while (true)
            {
                // Every later pass restarts from GameMusicRestartPoint rather than from a random
                // start point.
                _gameMusicSource.time = _soundConfig.GameMusicRestartPoint;
                _gameMusicSource.Play();

                //Do not try to detect when clip has finished, Clip.Length is not exact enough.
                //This delay traduces into critical error because each DSP time check will drift
                //little bit each iteration.
                yield return new WaitForSeconds(1);

                //It may be possible that first frame _gameMusicSource.isPlaying equals False      
                while (_gameMusicSource.isPlaying)
                {
                    yield return null;
                }
            }
        }

        public enum SoundState
        {
            /// <summary>
            /// Default value of _state, so the first assignment of any other state runs its case.
            /// </summary>
            None,
            Menu,
            GamePlaying,
            GameMenu
        }
    }
}
