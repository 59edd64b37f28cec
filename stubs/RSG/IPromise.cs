// Stands in for the RSG promise library (C-Sharp-Promise): the promise interfaces.
using System;

namespace RSG
{
    /// <summary>
    /// A promise without a value: pending until it is resolved or rejected, once.
    /// </summary>
    public interface IPromise
    {
        /// <summary>
        /// On resolution runs onResolved and follows the promise it returns.
        /// </summary>
        IPromise Then(Func<IPromise> onResolved);

        /// <summary>
        /// On resolution runs onResolved; the returned promise resolves after it.
        /// </summary>
        IPromise Then(Action onResolved);

        /// <summary>
        /// Ends the chain: runs onResolved on resolution; a rejection goes to onRejected, or is logged
        /// without it, as is an exception thrown by onResolved.
        /// </summary>
        void Done(Action onResolved, Action<Exception> onRejected = null);
    }

    /// <summary>
    /// A promise of a value of type T.
    /// </summary>
    public interface IPromise<T>
    {
        /// <summary>
        /// On resolution runs onResolved with the value and follows the promise it returns.
        /// </summary>
        IPromise Then(Func<T, IPromise> onResolved);

        /// <summary>
        /// On resolution maps the value through onResolved.
        /// </summary>
        IPromise<TOut> Then<TOut>(Func<T, TOut> onResolved);

        /// <summary>
        /// Ends the chain: runs onResolved with the value; a rejection goes to onRejected, or is logged
        /// without it, as is an exception thrown by onResolved.
        /// </summary>
        void Done(Action<T> onResolved, Action<Exception> onRejected = null);
    }

    /// <summary>
    /// The side of a promise that settles it.
    /// </summary>
    public interface IPendingPromise
    {
        void Resolve();

        void Reject(Exception ex);
    }

    /// <summary>
    /// State of a promise.
    /// </summary>
    internal enum PromiseState
    {
        Pending,
        Resolved,
        Rejected
    }
}
