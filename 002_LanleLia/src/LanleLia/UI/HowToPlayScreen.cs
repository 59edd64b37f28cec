/*
 * Shows the how-to-play pages as a slideshow. Start counts the localized content keys numbered
 * from 1, clones one text page per key under the template's parent and gives the scroller one
 * pivot per page. Update swaps the header text whenever the scroller's pivot index changes.
 * OnEnable refreshes the page texts one frame later and resets the header index, so the header is
 * reloaded too.
 */
using System.Collections;
using System.Collections.Generic;
using LanleLia.Common;
using JetBrains.Annotations;
using TMPro;
using ZentaRia.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
    internal class HowToPlayScreen : ScreenBase
    {
        [SerializeField]
        [UsedImplicitly]
        private TextMeshProUGUI _header;

        [SerializeField]
        [UsedImplicitly]
        private GameObject _contentPrefab;

        [SerializeField]
        [UsedImplicitly]
        private ScrollRectSlideshow _scroll;

        private List<TextMeshProUGUI> _contents = new List<TextMeshProUGUI>();

        /// <summary>
        /// Pivot index whose header is currently shown; -1 forces a reload on the next Update.
        /// </summary>
        private int _prevHeaderIndex;

        private const string ContentKey = "how_to_play_content_";

        private const string HeaderKey = "how_to_play_header_";

        public override string Name
        {
            get { return "How To Play"; }
        }

        private void Start()
        {
            // Counts consecutive keys from 1. With keys 1 to 3 present, pages reaches 4 at the
            // first missing key and is then reduced to 3.
            int pages = 1;
            while (Localization.Exists(ContentKey + pages))
                pages++;
            pages--;

            _scroll.ScrollPivots = new List<float>();

            for (int i = 0; i < pages; i++)
            {
                GameObject newContent = Instantiate(_contentPrefab
                                                  , _contentPrefab.transform.parent
                                                  , false);
                TextMeshProUGUI textMesh = newContent.GetComponent<TextMeshProUGUI>();
                textMesh.text = Localization.GetSafe(ContentKey + (i + 1));
                newContent.name = "Content " + i;

                _contents.Add(textMesh);

                // Spreads the pivots evenly from 0 to 1; with three pages they are 0, 0.5 and 1.
                _scroll.ScrollPivots.Add(1 - (pages - 1 - i) / (pages - 1f));
            }

            // The template itself is hidden, so only the clones show.
            _contentPrefab.SetActive(false);
        }

        private void OnEnable()
        {
            StartCoroutine(OnEnableCoroutine());
        }

        private IEnumerator OnEnableCoroutine()
        {
            yield return null;

            _prevHeaderIndex = -1;

            for (int i = 0; i < _contents.Count; i++)
            {
                _contents[i].text = Localization.GetSafe(ContentKey + (i + 1));
            }
        }

        private void Update()
        {
            int curScroll = _scroll.PivotIndex;

            if (_prevHeaderIndex != curScroll)
            {
                _header.text = Localization.GetSafe(HeaderKey + (curScroll + 1));
                _prevHeaderIndex = curScroll;
            }
        }

        public override void Back()
        {
            CloseClick();
        }

        [UsedImplicitly]
        public void CloseClick()
        {
            if (!IsBeingHidden)
            {
                SoundController.PlayMenuSound(MenuSoundType.Close);
                ScreenManager.ShowPreviousScreen();
            }
        }
    }
}
