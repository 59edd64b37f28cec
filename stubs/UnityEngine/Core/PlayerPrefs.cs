// Stands in for the Unity engine: UnityEngine.PlayerPrefs, kept in one file under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Player preferences: ints and strings by key, kept in
    /// Application.persistentDataPath/PlayerPrefs.json. Read on first use, written on every
    /// change.
    /// </summary>
    public class PlayerPrefs
    {
        /// <summary>
        /// Floats are not kept: there is no GetFloat or SetFloat here, unlike Unity's PlayerPrefs.
        /// </summary>
        private const string FileName = "PlayerPrefs.json";

        private static Data _data;

        private class Data
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        private static Data Prefs
        {
            get
            {
                if (_data == null)
                {
                    _data = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(FilePath)) ?? new Data() : new Data();
                }
                return _data;
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Prefs.Ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            Prefs.Ints[key] = value;
            // Each Set, DeleteKey and DeleteAll writes the file at once, while Unity keeps changes
            // in memory and writes them on Save or when the application quits.
            Save();
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            return Prefs.Strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Prefs.Strings[key] = value;
            Save();
        }

        public static bool HasKey(string key)
        {
            return Prefs.Ints.ContainsKey(key) || Prefs.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            _data = new Data();
            Save();
        }

        /// <summary>
        /// Writes the preferences to their file.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            string temp = FilePath + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
            File.Move(temp, FilePath, true);
        }

        /// <summary>
        /// Forgets the cached values, so the next use reads the file again.
        /// </summary>
        internal static void Unload()
        {
            _data = null;
        }

        private static void Remove(string key)
        {
            Prefs.Ints.Remove(key);
            Prefs.Strings.Remove(key);
        }
    }
}
