/*
 * Each time the object is enabled while a current game has rules, it builds two instances of the
 * last rule's pre-level animation prefab. The character copy goes under the icon container, tinted
 * with a random entry of the rule's AnimationColors. The shadow copy goes under the shadow
 * container in the shadow color. The recolored sprites are collected in _sprites, and LateUpdate
 * writes _alpha into each one's _CharacterColor every frame, so changing _alpha fades both copies.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;

namespace LanleLia.UI
{
    public class PreLevelAnimationPlayer : MonoBehaviour
    {
        [SerializeField, UsedImplicitly] private Color _shadowColor;
        [SerializeField, UsedImplicitly] private Material _characterMaterial;
        [SerializeField, UsedImplicitly] private Material _shadowMaterial;
        [SerializeField, UsedImplicitly] private RectTransform _iconContainer;
        [SerializeField, UsedImplicitly] private RectTransform _shadowContainer;
        [SerializeField, UsedImplicitly] private float _alpha;
        
        private GameObject _animation;
        private GameObject _shadow;
        private readonly List<SpriteRenderer> _sprites = new List<SpriteRenderer>();

        private void OnEnable()
        {
            if (Core.Game.Current == null || Core.Game.Current.Rules == null)
            {
                return;
            }

            StartCoroutine(EnableCoroutine());
        }

        private IEnumerator EnableCoroutine()
        {
            if (_animation != null)
            {
                Destroy(_animation);
            }

            if (_shadow != null)
            {
                Destroy(_shadow);
            }

            _sprites.Clear();

            // Destroy only takes effect at the end of the frame, so after waiting one frame the
            // old copies are gone before new ones are made.
            yield return null;

            // Last throws on an empty sequence, so Rules must hold at least one entry here.
            Core.Rule rule = Core.Game.Current.Rules.Last();
            GameObject animPrefab = rule.PreLevelIcon.PreLevelAnimationPrefab;

            if (animPrefab != null)
            {
                _animation = Instantiate(animPrefab, _iconContainer, false);
                _shadow = Instantiate(animPrefab, _shadowContainer, false);

                // Without colors, the character sprites keep the prefab's own look and are not
                // added to _sprites, so the alpha is never applied to them.
                if (rule.AnimationColors != null && rule.AnimationColors.Count > 0)
                {
                    SpriteRenderer[] sprites = _animation.GetComponentsInChildren<SpriteRenderer>(true);
                    Color ruleColor = rule.AnimationColors.Random().Color;
                    foreach (SpriteRenderer sprite in sprites)
                    {
                        sprite.material = _characterMaterial;
                        sprite.color = ruleColor;
                        sprite.sortingLayerName = "PreLevelCharacter";
                        _sprites.Add(sprite);
                    }
                }

                foreach (SpriteRenderer sprite in _shadow.GetComponentsInChildren<SpriteRenderer>(true))
                {
                    sprite.material = _shadowMaterial;
                    sprite.color = _shadowColor;
                    sprite.sortingLayerName = "PreLevelShadow";
                    _sprites.Add(sprite);
                }
            }
        }

        private void LateUpdate()
        {
            var propertyBlock = new MaterialPropertyBlock();
            var color = new Color(1, 1, 1, _alpha);
            foreach (SpriteRenderer sprite in _sprites)
            {
                propertyBlock.Clear();
                // Reading the renderer's current block first keeps its other per-renderer
                // properties, and the property block leaves the shared materials unchanged.
                sprite.GetPropertyBlock(propertyBlock);
                propertyBlock.SetColor("_CharacterColor", color);
                sprite.SetPropertyBlock(propertyBlock);
            }
        }
    }
}
