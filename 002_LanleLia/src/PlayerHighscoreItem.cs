/*
 * Fills one leaderboard row: score, place, an optional name, an icon, and a background and
 * highlight style chosen by the player's standing. SetData skips all work when score, place and
 * name match the last call. The icon comes from a profile-screen sprite whose name equals the icon
 * string, or else from PlayerIconCache, whose callback may come later. Styling picks the
 * PlaceSprites entry for the place type and falls back to the Other entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleLia.UI;
using JetBrains.Annotations;
using TMPro;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class PlayerHighscoreItem : MonoBehaviour
{
    private enum Place
    {
        You,
        Friend,
        Other,
        First,
        Second,
        Third,
    }

    [Serializable]
    private class PlaceSprites
    {
        public Place Place;
        public Sprite Main;
        public Color HighlightColor;
    }

    [SerializeField, UsedImplicitly] private TextMeshProUGUI _scoreLabel;
    [SerializeField, UsedImplicitly] private TextMeshProUGUI _placeLabel;
    [SerializeField, UsedImplicitly] private TextMeshProUGUI _nameLabel;
    [SerializeField, UsedImplicitly] private RawImage _playerIcon;
    [SerializeField, UsedImplicitly] private Image _mainBack;
    [SerializeField, UsedImplicitly] private Image[] _highlights;

    [SerializeField, UsedImplicitly] private List<PlaceSprites> _placeSprites;

    [SerializeField, UsedImplicitly, FormerlySerializedAs("_personalizationScreen")]
    private ProfileScreen _profileScreen;

    private long _prevScore;
    private int _prevPlace;
    private string _prevPlayerName;

    public void SetData(long score, int place, string playerName, string playerIconUri, bool me, bool friend)
    {
        // Only these three values are compared, so a call that changes just the icon or the me and
        // friend flags is ignored.
        if (_prevScore == score && _prevPlace == place && _prevPlayerName == playerName)
        {
            return;
        }

        _prevScore = score;
        _prevPlace = place;
        _prevPlayerName = playerName;

        // N0 adds group separators and no decimals; for example, 1234567 becomes 1,234,567 under
        // an English culture.
        _scoreLabel.text = score.ToString("N0");
        _placeLabel.text = place.ToString();
        if (_nameLabel != null)
        {
            _nameLabel.text = playerName;
        }

        // The icon string is first matched against sprite names; with no match and an empty
        // string, the icon shown before stays.
        Sprite textureSprite = _profileScreen.IconSprites.FirstOrDefault(s => s.name == playerIconUri);
        if (textureSprite != null)
        {
            _playerIcon.texture = textureSprite.texture;
            var size = textureSprite.textureRect.size;
            var posRaw = textureSprite.textureRect.position;
            // Converts the sprite's pixel region in its atlas texture to a normalized uvRect: a
            // 128x128 region at (256, 0) in a 1024x512 texture gives position (0.25, 0) and size
            // (0.125, 0.25).
            var pos = new Vector2(posRaw.x / textureSprite.texture.width, posRaw.y / textureSprite.texture.height);
            var uv = new Vector2(size.x / textureSprite.texture.width, size.y / textureSprite.texture.height);
            _playerIcon.uvRect = new Rect(pos, uv);
        }
        else if (!string.IsNullOrEmpty(playerIconUri))
        {
            PlayerIconCache.Get(playerIconUri, tex =>
            {
                // The callback may run after this row is destroyed or set for another player, so
                // both are checked before use.
                if (_playerIcon != null && _prevPlace == place && _prevPlayerName == playerName)
                {
                    _playerIcon.texture = tex;
                    _playerIcon.uvRect = new Rect(0, 0, 1, 1);
                }
            });
        }

        Place placeType;
        // Me takes precedence over friend, and both take precedence over the top-three ranks;
        // places other than 1, 2 or 3 use Other.
        if (me)
        {
            placeType = Place.You;
        }
        else if (friend)
        {
            placeType = Place.Friend;
        }
        else
        {
            switch (place)
            {
                case 1:
                    placeType = Place.First;
                    break;
                case 2:
                    placeType = Place.Second;
                    break;
                case 3:
                    placeType = Place.Third;
                    break;
                default:
                    placeType = Place.Other;
                    break;
            }
        }

        // If the list has neither the wanted entry nor an Other entry, spriteData is null and the
        // next line throws.
        PlaceSprites spriteData = _placeSprites.Find(p => p.Place == placeType) ?? _placeSprites.Find(p => p.Place == Place.Other);
        _mainBack.sprite = spriteData.Main;

        foreach (Image image in _highlights)
        {
            image.color = spriteData.HighlightColor;
            // A nearly transparent color, with alpha 0.01 or less, disables the highlight images
            // rather than drawing them invisibly.
            image.enabled = spriteData.HighlightColor.a > 0.01f;
        }
    }
}
