using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UniversalLib;

namespace ZentaRia.Utility
{
	/// <summary>
	/// Keeps objects in PlayerPrefs as Json text encrypted with AesEncryptor, so saved progress and
	/// settings cannot be read or edited in the prefs file.
	/// </summary>
	public static class EncryptedPlayerPrefs
	{
		private const string Salt = "ZentaRia.Utility.EncryptedPlayerPrefs";

		/// <summary>
		/// [Serializable] types are written field by field, private fields included, as Unity would
		/// serialize them; this also covers the private nested types callers store. Values held in
		/// object-typed members keep their type name.
		/// </summary>
		private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
		{
			ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false },
			TypeNameHandling = TypeNameHandling.Auto
		};

		public static bool HasKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		/// <summary>
		/// Returns default(T) when the key is not set.
		/// </summary>
		public static T GetObject<T>(string key)
		{
			return GetObject(key, default(T));
		}

		/// <summary>
		/// Returns defaultValue when the key is not set.
		/// </summary>
		public static T GetObject<T>(string key, T defaultValue)
		{
			if (!PlayerPrefs.HasKey(key))
			{
				return defaultValue;
			}
			string json = AesEncryptor.Decrypt(PlayerPrefs.GetString(key), Salt);
			return JsonConvert.DeserializeObject<T>(json, _settings);
		}

		public static void SetObject<T>(string key, T value)
		{
			string json = JsonConvert.SerializeObject(value, typeof(T), _settings);
			PlayerPrefs.SetString(key, AesEncryptor.Encrypt(json, Salt));
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Returns the stored list, or a new empty list (not stored) when the key is not set.
		/// </summary>
		public static List<T> GetOrCreateList<T>(string key)
		{
			return GetObject<List<T>>(key) ?? new List<T>();
		}

		public static void DeleteKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Deletes every pref, also the plain ones kept outside this class (the vibration switch).
		/// </summary>
		public static void DeleteAll()
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
		}
	}
}
