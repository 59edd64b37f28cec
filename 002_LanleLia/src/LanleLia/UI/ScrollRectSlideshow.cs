/*
 * Snaps a horizontal ScrollRect to a list of normalized positions called pivots, from 0 at the
 * left to 1 at the right. While the user drags, and for _dragRestTime seconds after a drag or
 * scroll, the component leaves the scroll position alone. Otherwise Update eases the position
 * toward a target pivot. That target is the index chosen by the slide buttons or PivotIndex, if
 * one is set, and otherwise the pivot nearest the current position.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MoreLinq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LanleLia.UI
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectSlideshow : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IScrollHandler
    {
        [SerializeField][UsedImplicitly] private float _dragRestTime = 0.3f;
        [SerializeField][UsedImplicitly] private float _scrollLerpFactor;
        [SerializeField][UsedImplicitly] private float _scrollMoveTowards;

        private ScrollRect _scroll;
        private float _lastDragTime;
        /// <summary>
        /// Pivot index requested by a slide button or the PivotIndex setter; -1 means none, and the
        /// nearest pivot is used instead.
        /// </summary>
        private int _shiftedPivotIndex = -1;
        private bool _isDraggedNow;

        public List<float> ScrollPivots { get; set; }
        /// <summary>
        /// Example: with a rest time of 0.3 and a release at t = 5.0, snapping resumes once
        /// Time.time reaches 5.3.
        /// </summary>
        public bool IsDragged => _isDraggedNow || Time.time < _lastDragTime + _dragRestTime;

        public int PivotIndex
        {
            get => GetCurrentPivotIndex(false);
            set
            {
                // Jumps there immediately and also keeps the index as the target, so Update does
                // not snap to a different nearby pivot.
                _scroll.horizontalNormalizedPosition = ScrollPivots[value];
                _shiftedPivotIndex = value;
            }
        }

        private void Awake()
        {
            // Default of two pivots, the two ends; ScrollPivots must never be empty, because
            // Update indexes it every frame.
            ScrollPivots = new List<float> {0, 1};
            _scroll = GetComponent<ScrollRect>();
            _scroll.horizontalNormalizedPosition = 0;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A drag cancels any button-selected pivot, so after release the position settles on
            // whichever pivot is nearest.
            _shiftedPivotIndex = -1;
            _lastDragTime = Time.time;
            _isDraggedNow = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _shiftedPivotIndex = -1;
            _lastDragTime = Time.time;
            _isDraggedNow = false;
        }

        public void OnScroll(PointerEventData eventData)
        {
            // A scroll only delays snapping; a pivot chosen by a button is kept.
            _lastDragTime = Time.time;
        }

        [UsedImplicitly]
        public void SlideLeftClick()
        {
            ShiftPivot(-1);
        }

        [UsedImplicitly]
        public void SlideRightClick()
        {
            ShiftPivot(1);
        }

        private void Update()
        {
            if (!IsDragged)
            {
                // Clears the chosen index once the position is nearest to it anyway, so later
                // snapping simply follows the nearest pivot.
                if (_shiftedPivotIndex != -1 && GetCurrentPivotIndex(true) == GetCurrentPivotIndex(false))
                {
                    _shiftedPivotIndex = -1;
                }
            
                float target = ScrollPivots[GetCurrentPivotIndex(false)];
                float current = _scroll.horizontalNormalizedPosition;
                // The lerp moves a fixed fraction of the remaining distance each frame, and
                // MoveTowards adds a minimum speed so the position actually reaches the target.
                current = Mathf.Lerp(current, target, _scrollLerpFactor);
                current = Mathf.MoveTowards(current, target, _scrollMoveTowards * Time.deltaTime);
                _scroll.horizontalNormalizedPosition = current;
            }
        }

        private void ShiftPivot(int direction)
        {
            int curValue = _shiftedPivotIndex != -1 ? _shiftedPivotIndex : GetCurrentPivotIndex(false);
            // Counts from the chosen index if one is set, otherwise from the nearest pivot, and
            // clamps to the list. With pivots {0, 0.5, 1} and position 0.4, a right click targets
            // index 2; another right click stays at 2.
            _shiftedPivotIndex = Mathf.Clamp(curValue + direction, 0, ScrollPivots.Count - 1);
        }

        private int GetCurrentPivotIndex(bool ignoreShiftedIndex)
        {
            if (!ignoreShiftedIndex && _shiftedPivotIndex != -1)
            {
                return _shiftedPivotIndex;
            }
        
            float val = _scroll.horizontalNormalizedPosition;
            // On duplicate pivot values, IndexOf returns the first matching index.
            float closestPivot = ScrollPivots.MinBy(p => Mathf.Abs(p - val));
            return ScrollPivots.IndexOf(closestPivot);
        }
    }
}
