/*
 * Serializable asset data listing each language by name with its key and text pairs, which
 * Localization reads into lookup tables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZentaRia.Localization
{
	public class LocalizationConfig : ScriptableObject
	{
		public List<Language> Languages = new List<Language>();

		[Serializable]
		public class Language
		{
			public string Name;
			public KeyValuePair[] Dictionary;
		}

		[Serializable]
		public class KeyValuePair
		{
			public string Key;
			public string Value;
		}
	}
}
