/*
 * Serves localized strings from a config asset loaded on first use: every public member calls
 * TryInit, which builds a per-language key-to-text table, the key list and the language names,
 * then picks the startup language. SwitchLanguage settles on a usable language, saves it and
 * raises OnLocalize so listeners refresh their text. A missing key logs a warning and returns the
 * key itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;
using ZentaRia.Utility;

namespace ZentaRia.Localization
{
	public static class Localization
	{
		#region Properties

		public static string[] Keys { get { TryInit(); return _keys; } }

		public static string Language
		{
			get
			{
				TryInit();
				return _language;
			}

			set
			{
				// Before first use _language is null, so TryInit first applies the saved language
				// and then the new value is switched to.
				if (_language != value)
				{
					TryInit();

					SwitchLanguage(value);
				}
			}
		}

		public static Dictionary<string, string> Dictionary
		{
			get { TryInit(); return _fullDictionary[_language]; }
		}

		public static string[] KnownLanguages
		{
			get { TryInit(); return _knownLanguages; }
		}

		#endregion

		#region Methods

		public static bool Exists(string key)
		{
			TryInit();

			return _fullDictionary[_language].ContainsKey(key);
		}

		/// <summary>
		/// Gets the localized text for the specified key.
		/// </summary>
		/// <returns>The localized text for the current language.</returns>
		/// <param name="key">Key.</param>
		public static string Get(string key)
		{
			TryInit();

			return Get(key, _language);
		}

		public static string GetSafe(string key)
		{
			TryInit();

			string value = Get(key);

			// Relies on Get returning the key unchanged when missing, so a text equal to its own
			// key is also treated as missing.
			return key == value ? Get(NotFoundKey) : value;
		}

		/// <summary>
		/// Gets the localized text from format. Example: "Text {Key1} Text {Key2}".
		/// </summary>
		/// <returns>The format.</returns>
		/// <param name="format">Format.</param>
		public static string GetFormat(string format)
		{
			TryInit();

			// Each brace pair is matched lazily and its inner text used as a key; e.g. "Hi {a} and
			// {b}" becomes Get("a") and Get("b") in place, and unknown keys appear as bare names
			// without braces.
			return Regex.Replace(format, "{.+?}", m =>
			{
				string key = m.Value.Substring(1, m.Length - 2);

				return Get(key);
			});
		}

		/// <summary>
		/// Gets the localized text for the specified key and language.
		/// </summary>
		/// <returns>The localized text for the specified key and language.</returns>
		/// <param name="key">Key.</param>
		/// <param name="language">Language.</param>
		public static string Get(string key, string language)
		{
			TryInit();

			string value;

            // language must be a configured name, since the outer indexer throws for any other;
            // only a missing key falls back.
            if (_fullDictionary[language].TryGetValue(key, out value))
            {
				return value;
			}

			Debug.LogWarning("Localization key not found: " + key);

            return key;
        }

		public static Dictionary<string, string> GetDictionary(string language)
		{
			TryInit();

			return _fullDictionary[language];
		}

		public static bool IsGoodLanguage(string lang)
		{
			// The language's entry must parse as a boolean; bool.Parse throws otherwise, including
			// when the key is missing and its own text comes back.
			return bool.Parse(Get(GoodLocalizationKey, lang));
		}

		private static void TryInit()
		{
			if (_fullDictionary != null)
			{
				return;
			}

			var config = Resources.Load<LocalizationConfig>(LocalizationConfigResourcesPath);

			_knownLanguages = config.Languages.Select(l => l.Name).ToArray();

			// _keys is the union of keys from all languages, without duplicates.
			_keys = config.Languages.SelectMany(lang => lang.Dictionary.Select(kv => kv.Key)).Distinct().ToArray();

			_fullDictionary = config.Languages.ToDictionary(
				lang => lang.Name,
				lang => lang.Dictionary.ToDictionary(kv => kv.Key, kv => kv.Value));

			// A stored choice wins; the system language is the default when none is stored.
			SwitchLanguage(EncryptedPlayerPrefs.GetObject(LanguageKey, Application.systemLanguage.ToString()));
		}

		private static void SwitchLanguage(string newLanguage)
		{
			_language = newLanguage;

			// e.g. a saved name not in the config falls back to the system language; if that is
			// Ukrainian and is unknown or not marked good, Russian is used, and English otherwise.
			if (!_knownLanguages.Contains(_language))
			{
				_language = Application.systemLanguage.ToString();
			}

			if (!_knownLanguages.Contains(_language) || !IsGoodLanguage(_language))
			{
				// Ukrainian, Belarusian use Russian
				if (_language == SystemLanguage.Ukrainian.ToString() || _language == SystemLanguage.Belarusian.ToString())
				{
					_language = SystemLanguage.Russian.ToString();
				}
				else
				{
					_language = SystemLanguage.English.ToString();
				}
			}

			EncryptedPlayerPrefs.SetObject(LanguageKey, _language);

			OnLocalize();
		}

		/// <summary>
		/// Starts with an empty handler, so raising it needs no null check.
		/// </summary>
		public static event Action OnLocalize = () => { };

		public static void SaveLocalizationConfig(LocalizationConfig localizationConfig)
		{
		}

		#endregion

		#region Fields

		private static Dictionary<string, Dictionary<string, string>> _fullDictionary;
		private static string _language;
		private static string[] _knownLanguages;
		private static string[] _keys;

		private const string NotFoundKey = "key_not_found";
		private const string LanguageKey = "Language";
		private const string GoodLocalizationKey = "good_localization";

		private const string LocalizationConfigAssetPath = "Assets/_LanleLia/Resources/LocalizationConfig.asset";
		private const string LocalizationConfigResourcesPath = "LocalizationConfig";

        #endregion
	}
}
