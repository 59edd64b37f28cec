// Stands in for the Unity engine: UnityEngine.MonoBehaviour.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Base class of scripts. The engine finds their messages (Awake, OnEnable, Start, Update,
    /// LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit) by name on the
    /// class, private ones too, and runs their coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _onEnableCalled;
        internal bool _started;

        /// <summary>
        /// Starts a coroutine owned by this behaviour; its first step runs at once. Returns null
        /// (and logs an error) when the object is not active.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new System.NullReferenceException("routine is null");
            }
            if (_destroyed || !_gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }

        /// <summary>
        /// Stops a coroutine this behaviour started.
        /// </summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine._owner == this)
            {
                EngineHost.StopCoroutine(routine);
            }
        }

        /// <summary>
        /// Stops every coroutine this behaviour started.
        /// </summary>
        public void StopAllCoroutines()
        {
            EngineHost.StopCoroutines(this);
        }
    }
}
