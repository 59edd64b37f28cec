/*
 * Fills a number label and a description label, and styles the highlight and frame from one of
 * three inspector configs chosen by Type.
 */
using System;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
    internal class SaveMeScreenRule : MonoBehaviour
    {
        /// <summary>
        /// Style for one Type; one instance is serialized for each of Prev, Current and Next.
        /// </summary>
        [Serializable]
        private class Config
        {
            public bool EnableHighlight;
            public Color HighlightColor;
            public Sprite FrameSprite;
        }

        public enum Type
        {
            Prev,
            Current,
            Next
        }

        [SerializeField, UsedImplicitly] private TextMeshProUGUI _numberText;
        [SerializeField, UsedImplicitly] private TextMeshProUGUI _descriptionText;
        [SerializeField, UsedImplicitly] private Image _highlight;
        [SerializeField, UsedImplicitly] private Image _frame;
        [SerializeField, UsedImplicitly] private Config _prevConfig;
        [SerializeField, UsedImplicitly] private Config _curConfig;
        [SerializeField, UsedImplicitly] private Config _nextConfig;

        public void SetData(int number, string description, Type type)
        {
            _numberText.text = number.ToString();
            _descriptionText.text = description;

            // Any value other than Prev or Current, including out-of-range casts, uses the next
            // config.
            var config = type == Type.Prev ? _prevConfig : type == Type.Current ? _curConfig : _nextConfig;
            _highlight.color = config.HighlightColor;
            _highlight.enabled = config.EnableHighlight;
            // A null FrameSprite in the config clears the frame's sprite.
            _frame.sprite = config.FrameSprite;
        }
    }
}
