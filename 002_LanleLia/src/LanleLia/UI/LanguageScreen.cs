/*
 * Builds the language picker once per screen instance, on its first enable. Each known language
 * that has a translated language_name and passes the localization check gets one container, cloned
 * from a template that sits under the same parent. Selecting a language sets the active
 * localization language and refreshes every container.
 */
using System.Collections.Generic;
using LanleLia.Common;
using JetBrains.Annotations;
using ZentaRia.Localization;
using UnityEngine;

namespace LanleLia.UI
{
    internal class LanguageScreen : ScreenBase
    {
        [SerializeField]
        [UsedImplicitly]
        private GameObject _languageContainerPrefab;

        private const string NameKey = "language_name";

        private List<LanguageContainer> _langContainers = new List<LanguageContainer>();

        public override string Name
        {
            get { return "Language"; }
        }

        private void OnEnable()
        {
            if (_langContainers.Count == 0)
            {
                foreach (string lang in Localization.KnownLanguages)
                {
                    string langName = Localization.Get(NameKey, lang);
                    // A language is skipped when its name is empty, comes back as the key itself,
                    // or fails the language check.
                    if (string.IsNullOrEmpty(langName) || langName == NameKey
                        || !Localization.IsGoodLanguage(lang)) continue;

                    GameObject newCont = Instantiate(_languageContainerPrefab);
                    newCont.transform.SetParent(_languageContainerPrefab.transform.parent, false);

                    LanguageContainer container = newCont.GetComponent<LanguageContainer>();
                    container.Init(lang, SetLanguage);
                    _langContainers.Add(container);
                }

                // Hiding the template keeps it out of the list; once the list is non-empty, later
                // enables do not rebuild it.
                _languageContainerPrefab.SetActive(false);
            }
        }

        public void Close()
        {
            if (!IsBeingHidden)
            {
                SoundController.PlayMenuSound(MenuSoundType.Close);
                ScreenManager.ShowPreviousScreen();
            }
        }

        public override void Back()
        {
            Close();
        }

        /// <summary>
        /// Passed to each container as its selection callback; ignored while the screen hides.
        /// </summary>
        private void SetLanguage(string language)
        {
            if (!IsBeingHidden)
            {
                Localization.Language = language;

                foreach (LanguageContainer container in _langContainers)
                {
                    container.Refresh();
                }
            }
        }
    }
}
