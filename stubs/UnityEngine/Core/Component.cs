// Stands in for the Unity engine: UnityEngine.Component and UnityEngine.Behaviour.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Base class of everything attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return _gameObject.transform; }
        }

        internal override string GetName()
        {
            return _gameObject.name;
        }

        internal override void SetName(string value)
        {
            _gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    /// <summary>
    /// A component that can be enabled and disabled.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool _enabled = true;

        /// <summary>
        /// Enabling or disabling a MonoBehaviour on an active object runs OnEnable or OnDisable;
        /// it does not stop its coroutines.
        /// </summary>
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour behaviour && !_destroyed)
                {
                    EngineHost.RefreshBehaviour(behaviour, _gameObject.IsLive);
                }
                else if (this is Animator animator && !_destroyed)
                {
                    animator.Refresh(_gameObject.IsLive);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && !_destroyed && _gameObject.activeInHierarchy; }
        }
    }
}
