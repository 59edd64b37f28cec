// Stands in for the Unity engine: UnityEngine.GameObject.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// An object in a scene (or a prefab): a list of components, the first of which is its
    /// Transform. Its MonoBehaviours get their messages only while it is active in a scene.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _building;
        internal bool _dontDestroyOnLoad;

        /// <summary>
        /// Creates an active object in the current scene.
        /// </summary>
        public GameObject() : this("New Game Object")
        {
        }

        /// <summary>
        /// Creates an active object in the current scene.
        /// </summary>
        public GameObject(string name) : this(name, false, typeof(Transform))
        {
        }

        /// <summary>
        /// Creates an active object with the given components (a RectTransform among them
        /// replaces the Transform), running their Awake and OnEnable.
        /// </summary>
        public GameObject(string name, params Type[] components) : this(name, false, Array.Exists(components, typeof(RectTransform).IsAssignableFrom) ? typeof(RectTransform) : typeof(Transform))
        {
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, bool building, Type transformType)
        {
            this.name = name;
            _building = building;
            var transform = (Transform)Activator.CreateInstance(transformType, true);
            transform._gameObject = this;
            _components.Add(transform);
            EngineHost.RegisterGameObject(this);
        }

        public Transform transform
        {
            get { return (Transform)_components[0]; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        /// <summary>
        /// True when this object and all its parents are active.
        /// </summary>
        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform._parent;
                return _activeSelf && (ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// Active in hierarchy, in a scene (not a prefab asset) and not being built or destroyed:
        /// its behaviours get messages and may run coroutines.
        /// </summary>
        internal bool IsLive
        {
            get
            {
                if (_destroyed || _building || !_activeSelf)
                {
                    return false;
                }
                Transform parent = transform._parent;
                return ReferenceEquals(parent, null) ? !_isAsset : parent.gameObject.IsLive;
            }
        }

        /// <summary>
        /// Activates or deactivates the object; its behaviours (and those of its children) get
        /// Awake, OnEnable or OnDisable, and deactivation stops their coroutines.
        /// </summary>
        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            EngineHost.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds a component; on an active object a MonoBehaviour runs Awake and OnEnable at once.
        /// Adding a RectTransform replaces the Transform.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(transform))
                {
                    var replacement = (Transform)Activator.CreateInstance(componentType, true);
                    replacement._gameObject = this;
                    replacement.TakeOver(transform);
                    _components[0] = replacement;
                }
                return transform;
            }
            Component component = AddComponentRaw(componentType);
            if (component is MonoBehaviour behaviour)
            {
                EngineHost.RefreshBehaviour(behaviour, IsLive);
            }
            else if (component is Animator animator)
            {
                animator.Refresh(IsLive);
            }
            return component;
        }

        internal Component AddComponentRaw(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component._gameObject = this;
            _components.Add(component);
            return component;
        }

        /// <summary>
        /// The first component of type T (a class or an interface), or null.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component component in _components)
            {
                if (component is T found && !component._destroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in _components)
            {
                if (type.IsInstanceOfType(component) && !component._destroyed)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// The first T on this object or on its parents, or null.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; !ReferenceEquals(t, null); t = t._parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        /// <summary>
        /// Every T on this object and its descendants, depth first; objects not active in the
        /// hierarchy are skipped unless includeInactive.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            CollectInChildren(this, includeInactive, result);
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in go._components)
            {
                if (component is T found && !component._destroyed)
                {
                    result.Add(found);
                }
            }
            foreach (Transform child in go.transform._children)
            {
                CollectInChildren(child.gameObject, includeInactive, result);
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        /// <summary>
        /// Calls the method of that name (public or not) on every MonoBehaviour of this object,
        /// passing value if the method takes a parameter; logs an error when none has it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            if (!IsLive)
            {
                return;
            }
            bool received = false;
            foreach (Component component in _components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour._destroyed)
                {
                    MethodInfo method = EngineHost.FindMessage(behaviour.GetType(), methodName, true);
                    if (method != null)
                    {
                        received = true;
                        object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
                        EngineHost.Invoke(behaviour, method, args);
                    }
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
