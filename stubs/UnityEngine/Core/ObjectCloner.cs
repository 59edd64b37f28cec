// Stands in for the Unity engine: the copying done by Object.Instantiate, and Unity's serialization rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies objects for Instantiate as Unity's serializer would: serialized fields only (public
    /// or [SerializeField]; for the engine's own types every field not [NonSerialized]), lists, arrays and nested
    /// [Serializable] objects copied deeply, references to objects inside a copied hierarchy
    /// pointed at the copies, other references kept.
    /// </summary>
    internal static class ObjectCloner
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxDepth = 10;

        private static readonly Assembly _engineAssembly = typeof(Object).Assembly;
        private static readonly Dictionary<Type, List<FieldInfo>> _fieldCache = new Dictionary<Type, List<FieldInfo>>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                GameObject copy = CloneHierarchy(source, null, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is Component component && !(component is Transform))
                    {
                        CopyFields(component, pair.Value, map, 0);
                    }
                }
                copy.name = source.name + "(Clone)";
                copy.transform.localPosition = source.transform.position;
                if (!ReferenceEquals(parent, null))
                {
                    if (!worldSpace)
                    {
                        copy.transform.localPosition = source.transform.localPosition;
                    }
                    copy.transform.SetParent(parent, worldSpace);
                }
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
                copy._building = false;
                EngineHost.RefreshTree(copy);
                return (Object)map[original];
            }
            if (original is ScriptableObject)
            {
                ScriptableObject copy = ScriptableObject.CreateRaw(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                copy.SendLoadMessages();
                return copy;
            }
            Object shallow = original.ShallowCopy();
            map[original] = shallow;
            CopyFields(original, shallow, map, 0);
            shallow.name = original.name + "(Clone)";
            return shallow;
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parentCopy, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, ReferenceEquals(parentCopy, null), source.transform.GetType());
            copy._activeSelf = source._activeSelf;
            copy.hideFlags = source.hideFlags;
            copy.transform.CopyFrom(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (!ReferenceEquals(parentCopy, null))
            {
                copy.transform._parent = parentCopy;
                parentCopy._children.Add(copy.transform);
            }
            foreach (Component component in source._components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component componentCopy = copy.AddComponentRaw(component.GetType());
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)componentCopy)._enabled = behaviour._enabled;
                }
                map[component] = componentCopy;
            }
            foreach (Transform child in source.transform._children)
            {
                CloneHierarchy(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        /// <summary>
        /// Copies the serialized fields of source into target (same type).
        /// </summary>
        internal static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CloneValue(field.GetValue(source), map, depth + 1));
            }
        }

        private static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy, while Unity's serializer keeps no null in a
            // field of a serializable class, list or array type and gives it a new empty instance
            // or collection instead.
            if (value == null)
            {
                return null;
            }
            if (value is Object unityObject)
            {
                return map.TryGetValue(unityObject, out object mapped) ? mapped : unityObject;
            }
            Type type = value.GetType();
            // Past MaxDepth the object is returned as is, so the copy and the original share it.
            // Each field step and each array or list element step adds one to the depth. Unity
            // stops serializing nested classes at its depth limit instead, and does not share the
            // instance.
            if (type.IsValueType || value is string || depth > MaxDepth)
            {
                return value;
            }
            if (value is Array array)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return arrayCopy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    listCopy.Add(CloneValue(item, map, depth + 1));
                }
                return listCopy;
            }
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Dictionary<,>) || type.GetGenericTypeDefinition() == typeof(HashSet<>)))
            {
                return Activator.CreateInstance(type, value);
            }
            if (IsSerializableClass(type))
            {
                // The copy takes the value's runtime class, so a subclass instance in a base-typed
                // field stays a subclass here, while Unity's serializer writes a plain class by
                // the field's declared type and keeps only the base part.
                object copy = CreateInstance(type);
                CopyFields(value, copy, map, depth);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// An instance made with the type's parameterless constructor (field initializers run),
        /// or a blank one if it has none.
        /// </summary>
        internal static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        /// <summary>
        /// The fields Unity would serialize, from the type down to (not into) the engine's base
        /// classes: public or [SerializeField], not static, readonly or [NonSerialized], of a
        /// serializable type. Every instance field not [NonSerialized] of the engine's own types.
        /// </summary>
        internal static List<FieldInfo> SerializedFields(Type type)
        {
            lock (_fieldCache)
            {
                if (_fieldCache.TryGetValue(type, out List<FieldInfo> fields))
                {
                    return fields;
                }
                fields = new List<FieldInfo>();
                for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(FieldFlags))
                    {
                        if (t.Assembly == _engineAssembly ? !field.IsStatic && (field.Attributes & FieldAttributes.NotSerialized) == 0 : IsSerializedField(field))
                        {
                            fields.Add(field);
                        }
                    }
                }
                _fieldCache[type] = fields;
                return fields;
            }
        }

        private static bool IsCoreBase(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);
        }

        private static bool IsSerializedField(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || (field.Attributes & FieldAttributes.NotSerialized) != 0)
            {
                return false;
            }
            if (!field.IsPublic && !HasAttribute(field, "SerializeField"))
            {
                return false;
            }
            return IsSerializableType(field.FieldType);
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                // An array of arrays or of lists passes this check, and so does a list of lists
                // through the List case below, so jagged arrays and nested lists are copied here,
                // while Unity's serializer skips such fields.
                return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(type.GetGenericArguments()[0]);
            }
            if (type.IsValueType)
            {
                // Any non-generic struct counts here, even one without [Serializable], while Unity
                // serializes a struct from user code only when it is marked [Serializable].
                return !type.IsGenericType;
            }
            return IsSerializableClass(type);
        }

        private static bool IsSerializableClass(Type type)
        {
            if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type) || type.IsGenericType)
            {
                return false;
            }
            return type.Assembly == _engineAssembly || ((type.Attributes & TypeAttributes.Serializable) != 0 && type.Assembly != typeof(object).Assembly);
        }

        internal static bool HasAttribute(MemberInfo member, string name)
        {
            foreach (object attribute in member.GetCustomAttributes(true))
            {
                string attributeName = attribute.GetType().Name;
                if (attributeName == name || attributeName == name + "Attribute")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
