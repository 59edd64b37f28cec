// Stands in for the Unity engine: UnityEngine.Resources, reading the game's assets from JSON files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets from the Resources folder of the output directory.
    /// </summary>
    public sealed class Resources
    {
        /// <summary>
        /// The asset at Resources/path.json (or the file of that name anywhere under Resources),
        /// the same instance each time; null if there is none or it is not a T. An engine asset
        /// (Sprite, AudioClip, Material, Texture, GameObject...) is a blank placeholder of that
        /// name, also the same instance each time.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            return AssetLoader.Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return AssetLoader.Load(path, systemTypeInstance);
        }
    }

    /// <summary>
    /// Reads assets: one JSON object per file, fields by name, other assets by name or inline,
    /// "$type" where the class differs from the field's type; then Awake and OnEnable.
    /// </summary>
    internal static class AssetLoader
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();
        private static Dictionary<string, string> _index;

        private static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        internal static void Clear()
        {
            _assets.Clear();
            _placeholders.Clear();
            _index = null;
        }

        internal static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            path = path.Replace('\\', '/');
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (IsPlaceholderType(type))
            {
                return Placeholder(name, type);
            }
            string file = FindFile(path, name);
            if (file == null)
            {
                return null;
            }
            if (!_assets.TryGetValue(file, out Object asset) || Object.IsNull(asset))
            {
                asset = LoadFile(file, name, type);
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        private static bool IsPlaceholderType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly && type != typeof(Object) && !typeof(ScriptableObject).IsAssignableFrom(type);
        }

        private static Object Placeholder(string name, Type type)
        {
            string key = type.FullName + "|" + name;
            if (_placeholders.TryGetValue(key, out Object found) && !Object.IsNull(found))
            {
                return found;
            }
            Object placeholder;
            if (type == typeof(GameObject))
            {
                placeholder = EngineHost.CreatePrefab(name);
            }
            else if (typeof(Component).IsAssignableFrom(type))
            {
                placeholder = EngineHost.CreatePrefab(name).AddComponent(type);
            }
            else
            {
                Type concrete = type;
                if (type.IsAbstract)
                {
                    concrete = Array.Find(type.Assembly.GetTypes(), t => !t.IsAbstract && type.IsAssignableFrom(t));
                }
                placeholder = (Object)ObjectCloner.CreateInstance(concrete);
                placeholder.name = name;
            }
            _placeholders[key] = placeholder;
            return placeholder;
        }

        private static string FindFile(string path, string name)
        {
            string direct = Path.GetFullPath(Path.Combine(Root, path + ".json"));
            if (File.Exists(direct))
            {
                return direct;
            }
            if (_index == null)
            {
                _index = new Dictionary<string, string>();
                if (Directory.Exists(Root))
                {
                    foreach (string file in Directory.EnumerateFiles(Root, "*.json", SearchOption.AllDirectories))
                    {
                        string fileName = Path.GetFileNameWithoutExtension(file);
                        if (!_index.ContainsKey(fileName))
                        {
                            _index[fileName] = Path.GetFullPath(file);
                        }
                    }
                }
            }
            // Unity finds a Resources asset only by its path below a Resources folder. Here a path
            // that misses falls back to a file of the same name anywhere under Root, and when
            // names repeat, the first file enumerated wins.
            return _index.TryGetValue(name, out string indexed) ? indexed : null;
        }

        private static Object LoadFile(string file, string name, Type type)
        {
            JObject json = JObject.Parse(File.ReadAllText(file));
            type = ResolveType(json, type);
            if (type.IsAbstract || type == typeof(ScriptableObject) || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Resources: " + file + " needs a \"$type\" naming its ScriptableObject class");
                return null;
            }
            ScriptableObject asset = ScriptableObject.CreateRaw(type);
            asset.name = name;
            _assets[file] = asset;
            Populate(asset, json);
            asset.SendLoadMessages();
            return asset;
        }

        private static Type ResolveType(JObject json, Type declared)
        {
            string typeName = (string)json["$type"];
            if (typeName == null)
            {
                return declared;
            }
            Type type = declared.Assembly.GetType(typeName) ?? Type.GetType(typeName);
            if (type == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(typeName);
                    if (type != null)
                    {
                        break;
                    }
                }
            }
            if (type == null || !declared.IsAssignableFrom(type))
            {
                Debug.LogError("Resources: no class " + typeName + " that is a " + declared.Name);
                return declared;
            }
            return type;
        }

        /// <summary>
        /// Sets the target's serialized fields (or, failing that, writable properties) from the
        /// JSON object's members of the same name.
        /// </summary>
        private static void Populate(object target, JObject json)
        {
            Type type = target.GetType();
            List<FieldInfo> fields = ObjectCloner.SerializedFields(type);
            foreach (JProperty property in json.Properties())
            {
                if (property.Name.StartsWith("$"))
                {
                    continue;
                }
                if (target is Object unityObject && property.Name == "name")
                {
                    unityObject.name = (string)property.Value;
                    continue;
                }
                FieldInfo field = fields.Find(f => f.Name == property.Name) ?? fields.Find(f => IsFormerName(f, property.Name));
                if (field != null)
                {
                    field.SetValue(target, ReadValue(property.Value, field.FieldType));
                    continue;
                }
                // Unity's serializer never sets properties. Here a JSON member with no matching
                // serialized field is written to a public writable property of that name instead.
                PropertyInfo writable = type.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public);
                if (writable != null && writable.CanWrite)
                {
                    writable.SetValue(target, ReadValue(property.Value, writable.PropertyType));
                    continue;
                }
                Debug.LogWarning("Resources: " + type.Name + " has no serialized field " + property.Name);
            }
        }

        private static bool IsFormerName(FieldInfo field, string name)
        {
            foreach (object attribute in field.GetCustomAttributes(true))
            {
                if (attribute.GetType().Name.StartsWith("FormerlySerializedAs"))
                {
                    PropertyInfo oldName = attribute.GetType().GetProperty("oldName");
                    if (oldName != null && (string)oldName.GetValue(attribute) == name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static object ReadValue(JToken token, Type type)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (token.Type == JTokenType.String)
                {
                    Object asset = Load((string)token, type);
                    if (Object.IsNull(asset))
                    {
                        Debug.LogWarning("Resources: no " + type.Name + " named " + token);
                    }
                    return asset;
                }
                return token is JObject inline ? LoadInline(inline, type) : null;
            }
            if (type.IsEnum)
            {
                return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, token.Value<long>());
            }
            if (type == typeof(string))
            {
                return token.Type == JTokenType.String ? (string)token : token.ToString();
            }
            if (type.IsArray)
            {
                var items = token as JArray ?? new JArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(ReadValue(items[i], type.GetElementType()), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JToken item in token as JArray ?? new JArray())
                {
                    list.Add(ReadValue(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            if (token is JObject json)
            {
                object instance = ObjectCloner.CreateInstance(ResolveType(json, type));
                Populate(instance, json);
                return instance;
            }
            return token.ToObject(type);
        }

        /// <summary>
        /// An embedded sub-asset: a new ScriptableObject (not cached), or a placeholder.
        /// </summary>
        private static Object LoadInline(JObject json, Type type)
        {
            type = ResolveType(json, type);
            string name = (string)json["name"] ?? string.Empty;
            if (IsPlaceholderType(type))
            {
                return Placeholder(name, type);
            }
            if (type.IsAbstract || type == typeof(ScriptableObject) || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Resources: an inline asset needs a \"$type\" naming a ScriptableObject class, not " + type.Name);
                return null;
            }
            ScriptableObject asset = ScriptableObject.CreateRaw(type);
            asset.name = name;
            Populate(asset, json);
            asset.SendLoadMessages();
            return asset;
        }
    }
}
