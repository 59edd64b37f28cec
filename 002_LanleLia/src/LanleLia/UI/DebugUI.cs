/*
 * Debug panel that shows score, difficulty and rule while the game is playing. It also exposes
 * static switches read elsewhere: help markers, time freeze and an animation override used by the
 * cell click animation. Toggle and button handlers write these statics. OnEnable copies them back
 * into the toggles, since the statics outlive any panel instance.
 */
using LanleLia.Core;
using JetBrains.Annotations;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

namespace LanleLia.UI
{
    class DebugUI : MonoBehaviour
    {
        [SerializeField, UsedImplicitly] private TextMeshProUGUI _scoreLabel;
        [SerializeField, UsedImplicitly] private TextMeshProUGUI _difficultyLabel;
        [SerializeField, UsedImplicitly] private TextMeshProUGUI _debugRuleLabel;
        [SerializeField, UsedImplicitly] private Toggle _helpToggle;
        [SerializeField, UsedImplicitly] private Toggle _timeFreezeToggle;
        [SerializeField, UsedImplicitly] private TextMeshProUGUI _currentAnimationName;
        [SerializeField, UsedImplicitly] private Slider _botSpeedSlider;
        [SerializeField, UsedImplicitly] private IconActionAnimationMap _iconAnimations;

        /// <summary>
        /// Static, so values persist across panel instances and can be read without a reference.
        /// </summary>
        public static bool EnableHelp { get; set; }
        public static bool FreezeTime { get; set; }
        private int _currentIconAnimationIndex;

        [CanBeNull]
        public static IconActionAnimationMap.ActionAnimationPair AnimationOverridePrefab { get; private set; }

        private void OnEnable()
        {
            _debugRuleLabel.gameObject.SetActive(EnableHelp);
            _helpToggle.isOn = EnableHelp;
            _timeFreezeToggle.isOn = FreezeTime;
        }

        private void Update()
        {
            if (Game.Current != null  && Game.Current.State == GameState.Playing)
            {
                _scoreLabel.text = "Score: " + Game.Current.Score;
                _difficultyLabel.text = "Difficulty: " + Game.Current.DifficulityIndex;
                _debugRuleLabel.text = "Rule: " + Game.Current.Table.Rule;
            }
        }

        [UsedImplicitly]
        public void HelpToggleClick(bool on)
        {
            EnableHelp = on;
            _debugRuleLabel.gameObject.SetActive(EnableHelp);
        }
        
        [UsedImplicitly]
        public void FreezeTimeToggleClick(bool on)
        {
            FreezeTime = on;
        }
        
        [UsedImplicitly]
        public void ChangeAnimation()
        {
            // Cycles through every map entry, then one "Auto" step. With 3 entries, presses select
            // indexes 0, 1, 2, then clear the override, then select 0 again.
            if (_currentIconAnimationIndex == _iconAnimations.ActionAnimationMap.Count)
            {
                AnimationOverridePrefab = null;
                _currentAnimationName.text = "Auto Animation";
                _currentIconAnimationIndex = -1;
            }
            else
            {
                IconActionAnimationMap.ActionAnimationPair animation = _iconAnimations.ActionAnimationMap[_currentIconAnimationIndex];
                AnimationOverridePrefab = animation;
                _currentAnimationName.text = animation.ActionName;
            }
            
            _currentIconAnimationIndex++;
        }
        
        [UsedImplicitly]
        public void OnBotSpeedChanged()
        {
            // The slider value is copied straight into the bot's speed.
            BotPlayer.Instance.Speed = _botSpeedSlider.value;
        }
    }
}
