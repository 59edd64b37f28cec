// Stands in for the Unity engine: UnityEngine.Object, the base of everything the engine owns.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Bit mask that controls object destruction, saving and visibility in inspectors.
    /// </summary>
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    /// <summary>
    /// Base class of every object the engine owns. A destroyed object compares equal to null and
    /// converts to false, as in Unity.
    /// </summary>
    public class Object
    {
        private string _name;
        internal bool _destroyed;

        /// <summary>
        /// The name of the object; a component shares the name of its GameObject.
        /// </summary>
        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetName()
        {
            return _name;
        }

        internal virtual void SetName(string value)
        {
            _name = value;
        }

        /// <summary>
        /// Unity's null test: true for a null reference and for a destroyed object.
        /// </summary>
        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o._destroyed;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Removes the object at the end of the current frame (a GameObject with its components
        /// and children; a component from its GameObject).
        /// </summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>
        /// Removes the object t seconds of game time from now, at the end of that frame.
        /// </summary>
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                EngineHost.ScheduleDestroy(obj, Time.time + t);
            }
        }

        /// <summary>
        /// Removes the object at once.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                EngineHost.DestroyNow(obj);
            }
        }

        /// <summary>
        /// Keeps the root of the target's hierarchy when another scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!ReferenceEquals(go, null))
            {
                go.transform.root.gameObject._dontDestroyOnLoad = true;
            }
        }

        /// <summary>
        /// Copies a GameObject (with its hierarchy), a component (with its GameObject), a
        /// ScriptableObject or another asset. The copy's name gets "(Clone)".
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, null, null);
        }

        /// <summary>
        /// Copies the original under parent, keeping its local position, rotation and scale.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, false, null, null);
        }

        /// <summary>
        /// Copies the original under parent; with instantiateInWorldSpace the copy keeps the
        /// original's world position instead of its local one.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        }

        /// <summary>
        /// Copies the original at a world position and rotation.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, position, rotation);
        }

        /// <summary>
        /// Copies a member-wise clone of an engine asset (e.g. a Material) for ObjectCloner.
        /// </summary>
        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }
    }
}
