// Stands in for the Unity engine: Coroutine, the yield instructions and AsyncOperation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base class of the values a coroutine yields to wait for something.
    /// </summary>
    public class YieldInstruction
    {
    }

    /// <summary>
    /// A running coroutine, as returned by MonoBehaviour.StartCoroutine. Yielding it waits until
    /// it has finished.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal object _waitFor;
        internal int _resumeFrame;
        internal float _resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }
    }

    /// <summary>
    /// Waits the given seconds of game time (Time.time).
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    /// <summary>
    /// Waits until the end of the frame, after every Update and LateUpdate.
    /// </summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// Base class of custom waits: the coroutine waits while keepWaiting is true (checked at once,
    /// then each frame after Update).
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// An operation that runs over frames (a scene load). Yielding it waits until isDone.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        /// <summary>
        /// Progress from 0 to 1.
        /// </summary>
        public float progress { get; internal set; }
    }
}
