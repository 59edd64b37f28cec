/*
 * Shows one table position: the card's icon, colour and number. It reacts to table events that the
 * owning grid forwards. A cell takes its coordinates from the card given to OnShow and ignores
 * events for other coordinates. When a card is removed, a coroutine spawns an animation prefab
 * picked by the rule's lose action, or by a debug override. It tints the prefab with the icon
 * colour, hides the icon and then fires the hide trigger. Spawned objects are kept in a temporary
 * list, so a later show, a move away or a disable destroys any that remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanleLia.Common;
using LanleLia.Core;
using JetBrains.Annotations;
using TMPro;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
    public class Cell : MonoBehaviour
    {
        [SerializeField, UsedImplicitly] private TextMeshProUGUI _numberLabel;
        [SerializeField, UsedImplicitly] private Image _icon;
        [SerializeField, UsedImplicitly] private CanvasGroup _canvasGroup;
        [SerializeField, UsedImplicitly] private TextMeshProUGUI _tapableLabel;
        [SerializeField, UsedImplicitly] private IconActionAnimationMap _actionAnimationMap;
        [SerializeField, UsedImplicitly] private Material _characterMaterial;

        private Animator _animator;
        private CellGrid _grid;

        [CanBeNull] private Card _card;
        private Table _table;

        public int X { get; private set; }
        public int Y { get; private set; }

        /// <summary>
        /// A cell counts as active only while it is enabled, holds a card, is bound to a table and
        /// is visible. OnShow sets alpha to 0 before any card is shown.
        /// </summary>
        public bool IsActive => gameObject.activeInHierarchy && _card != null && _table != null && _canvasGroup.alpha > 0.1f;

        private const string ShowTrigger = "show";
        private const string HideTrigger = "hide";
        private const string JumpTrigger = "jump";
        /// <summary>
        /// Instances and materials created by the click animation, kept so they can be destroyed if
        /// the animation is cut short.
        /// </summary>
        private readonly List<UnityEngine.Object> _temporaryObjects = new List<UnityEngine.Object>();

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _grid = GetComponentInParent<CellGrid>();
        }

        private void OnDisable()
        {
            // If the object is deactivated, its running coroutines stop, so the cleanup at the end
            // of the click coroutine would never run; this destroys the leftovers instead.
            ClearTempObjects();
        }

        public void OnShow([CanBeNull] Card card, Table table)
        {
            _table = table;
            _card = card;

            // Starts hidden. Only a non-null card makes ShowCard raise alpha back to 1, so empty
            // positions stay invisible and inactive.
            _canvasGroup.alpha = 0f;

            if (card == null)
                return;

            X = card.X;
            Y = card.Y;

            ShowCard(card);
        }

        public void OnCardRemoved(int remX, int remY, [CanBeNull] Card card)
        {
            if (remX != X || remY != Y)
                return;

            // Clearing the card first makes IsActive false, so the cell can't be clicked again
            // while its removal animation plays. The card argument still supplies the icon.
            _card = null;

            PlayClickAnimation(card.Icon, _table.Rule);
        }

        public void OnCardReplaced(int repX, int repY, [CanBeNull] Card card, CardIcon prevIcon, CardIcon newIcon)
        {
            if (repX != X || repY != Y)
                return;

            _card = card;

            ShowCard(card);
        }

        public void OnCardMoved(int prevX, int prevY, int newX, int newY, [CanBeNull] Card card)
        {
            // A move notifies both cells. The source hides and the destination shows the moved
            // card.
            if (prevX == X && prevY == Y)
            {
                _card = null;

                StopActionAnimation();
                _animator.SetTrigger(HideTrigger);
            }
            else if (newX == X && newY == Y)
            {
                _card = card;

                ShowCard(card);
            }
        }

        public void RefreshHelp()
        {
            // The "+" marker shows only when debug help is on and the current card satisfies the
            // table's rule.
            _tapableLabel.text = DebugUI.EnableHelp && _table.Rule.IsSatisfying(_card) ? "+" : string.Empty;
        }

        [UsedImplicitly]
        public void OnClick()
        {
            if (IsActive)
            {
                _grid.TryAct(this);
            }
        }

        public bool CanBeClicked(Rule rule)
        {
            return IsActive && rule.IsSatisfying(_card);
        }

        public void Jump()
        {
            if (_card == null)
                return;

            _animator.SetTrigger(JumpTrigger);
        }

        private void ShowCard([NotNull] Card card)
        {
            StopActionAnimation();

            // Resetting a pending hide trigger stops a queued hide from firing after this show.
            _animator.ResetTrigger(HideTrigger);
            _animator.SetTrigger(ShowTrigger);

            _canvasGroup.alpha = 1f;
            // A per-icon colour fix that matches the card's colour replaces it; otherwise the
            // colour's own value is used.
            CardIcon.ColorReplacement colorReplacement = card.Icon.ColorFixes.Find(r => r.OldColor == card.Color);
            _icon.color = colorReplacement != null ? colorReplacement.NewColor : card.Color.Color;
            _icon.sprite = card.Icon.Sprite;
            _numberLabel.text = card.Number.ToString();
        }

        private void StopActionAnimation()
        {
            StopAllCoroutines();
            ClearTempObjects();
        }

        private void ClearTempObjects()
        {
            foreach (UnityEngine.Object temporaryObject in _temporaryObjects)
            {
                if (temporaryObject != null)
                {
                    Destroy(temporaryObject);
                }
            }

            _temporaryObjects.Clear();
        }

        private void PlayClickAnimation(CardIcon icon, Rule rule)
        {
            StartCoroutine(PlayClickAnimationCoroutine(icon, rule));
        }

        private IEnumerator PlayClickAnimationCoroutine(CardIcon cardIcon, Rule rule)
        {
            // search for specific animation to the rule's action
            IconActionAnimationMap.ActionAnimationPair animPrefab =
                DebugUI.AnimationOverridePrefab != null
                    ? DebugUI.AnimationOverridePrefab
                    : _actionAnimationMap.ActionAnimationMap.Find(p => p.ActionName == rule.LoseActionName);

            if (animPrefab == null) // there is no specific animation to current action
            {
                Debug.LogWarning("Cell.ClickCoroutine: animPrefab == null for action " + rule.LoseActionName);
                // With no animation found, the icon is only hidden through alpha, and the hide
                // trigger is not fired.
                _canvasGroup.alpha = 0;
                yield break;
            }

            // instantiate anim prefab in this object and bind its parameters to icon sprite and color
            GameObject go = Instantiate(animPrefab.AnimationPrefab, transform, false);
            go.transform.localPosition = Vector3.zero;
            // The instance is registered at once, so it is destroyed even if the coroutine is
            // interrupted.
            _temporaryObjects.Add(go);

            Image[] images = go.GetComponentsInChildren<Image>();
            foreach (Image image in images)
            {
                // Animation images don't take raycasts, so they can't block clicks on the grid.
                image.raycastTarget = false;
            }

            // The prefab needs a child named "ParticleBird" with a Renderer. It gets the card
            // sprite's texture and the icon colour.
            Transform characterObj = go.transform.FindChildRecursive("ParticleBird");
            var rend = characterObj.GetComponent<Renderer>();
            var mpb = new MaterialPropertyBlock();
            rend.GetPropertyBlock(mpb);
            mpb.SetTexture("_MainTex", cardIcon.Sprite.texture);
            mpb.SetColor("_CharacterColor", _icon.color);
            rend.SetPropertyBlock(mpb);

            // Every renderer, the bird included, gets the character colour. Clearing the block
            // first stops one renderer's properties from carrying over to the next.
            foreach (Renderer meshRenderer in go.GetComponentsInChildren<Renderer>())
            {
                mpb.Clear();
                meshRenderer.GetPropertyBlock(mpb);
                mpb.SetColor("_CharacterColor", _icon.color);
                meshRenderer.SetPropertyBlock(mpb);
            }
            
            // Images that use the shared character material switch to a single tinted copy, made
            // on first need and shared among them, so the shared asset is left unchanged.
            Material replacementMaterial = null;
            foreach (Image imageComponent in go.GetComponentsInChildren<Image>())
            {
                if (imageComponent.material == _characterMaterial)
                {
                    if (replacementMaterial == null)
                    {
                        replacementMaterial = Instantiate(_characterMaterial);
                        replacementMaterial.SetColor("_CharacterColor", _icon.color);
                    }

                    imageComponent.material = replacementMaterial;
                }
            }

            // This is added even when no image used the material; ClearTempObjects skips the null
            // entry.
            _temporaryObjects.Add(replacementMaterial);

            // The bindings above read the icon colour before its alpha is zeroed here, so the
            // animation keeps the visible colour while the static icon disappears.
            Color iconColor = _icon.color;
            iconColor.a = 0;
            _icon.color = iconColor;

            if (rule.ClickSounds.Length > 0)
            {
                SoundController.PlaySoundEffect(rule.ClickSounds.Random());
            }

            // wait some time to let animation played
            yield return new WaitForSeconds(_actionAnimationMap.AnimationDuration);

            // After the map's shared duration the cell hides. Three more seconds pass before the
            // temporary objects are destroyed and removed from the list.
            _animator.SetTrigger(HideTrigger);
            yield return new WaitForSeconds(3);

            Destroy(go);
            Destroy(replacementMaterial);
            _temporaryObjects.Remove(replacementMaterial);
            _temporaryObjects.Remove(go);
        }
    }
}
