// Stands in for the RSG promise library (C-Sharp-Promise): the timer interface and its time data.
using System;

namespace RSG
{
    /// <summary>
    /// Time passed since a wait started, handed to the wait's predicate.
    /// </summary>
    public struct TimeData
    {
        public float elapsedTime;

        public float deltaTime;
    }

    /// <summary>
    /// Promises that resolve after a time or a condition, driven by Update.
    /// </summary>
    public interface IPromiseTimer
    {
        IPromise WaitFor(float seconds);

        IPromise WaitWhile(Func<TimeData, bool> predicate);

        IPromise WaitUntil(Func<TimeData, bool> predicate);

        void Update(float deltaTime);
    }
}
