// Stands in for the Unity engine: UnityEngine.ScriptableObject.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A data asset. CreateInstance, Instantiate and Resources.Load run its Awake and OnEnable.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>
        /// Creates an instance with its field initializers and an empty name, then runs Awake and
        /// OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = CreateRaw(type);
            instance.name = string.Empty;
            instance.SendLoadMessages();
            return instance;
        }

        internal static ScriptableObject CreateRaw(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }

        internal void SendLoadMessages()
        {
            EngineHost.SendMessageTo(this, "Awake");
            if (!_destroyed)
            {
                EngineHost.SendMessageTo(this, "OnEnable");
            }
        }
    }
}
