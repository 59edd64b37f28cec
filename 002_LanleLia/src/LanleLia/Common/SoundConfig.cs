/*
 * Asset of sound tuning values read by SoundController: snapshot transition times, game-music
 * start and restart positions, and audio clip lists per menu sound type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanleLia.Common
{
    [CreateAssetMenu(menuName = "LanleLia.Common/Sound Config")]
    public class SoundConfig : ScriptableObject
    {

        public float VolumeChangeTime = 0.1f;
        public float StateTransitionTime;
        public float GameMusicRestartPoint;
        public float CharacterSoundDelay = 0.7f;
        public float CharacterSoundRepeatInterval = 8;
        public List<float> GameMusicStartPoints;
        public List<MenuSoundInfo> MenuSounds;

        [Serializable]
        public class MenuSoundInfo
        {
            public MenuSoundType Type;
            public List<AudioClip> AudioClips;
        }
    }
}
