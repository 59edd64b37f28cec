// Stands in for Unity's UnityEngine.Events: UnityAction and UnityEvent, whose listeners run when invoked.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// A list of listeners with no argument (the start adds what the scene's inspector wiring
    /// would add).
    /// </summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        /// <summary>
        /// Calls every listener in the order added.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }

    /// <summary>
    /// A list of listeners taking one argument.
    /// </summary>
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        /// <summary>
        /// Calls every listener in the order added.
        /// </summary>
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in _listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
