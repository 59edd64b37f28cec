// Stands in for the RSG promise library (C-Sharp-Promise): the promise of a value.
using System;
using System.Collections.Generic;
using System.Linq;

namespace RSG
{
    /// <summary>
    /// Pending until resolved with a value or rejected, once. Handlers added after that run at once.
    /// </summary>
    public class Promise<T> : IPromise<T>
    {
        private PromiseState _state;
        private T _value;
        private Exception _rejection;
        private List<Action<T>> _resolveHandlers = new List<Action<T>>();
        private List<Action<Exception>> _rejectHandlers = new List<Action<Exception>>();

        /// <summary>
        /// A promise that is already resolved with value.
        /// </summary>
        public static IPromise<T> Resolved(T value)
        {
            var promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        /// <summary>
        /// Resolves with all values, in the order of the promises, once every one has resolved;
        /// rejects with the first rejection.
        /// </summary>
        public static IPromise<IEnumerable<T>> All(IEnumerable<IPromise<T>> promises)
        {
            var list = promises.ToArray();
            var result = new Promise<IEnumerable<T>>();
            var values = new T[list.Length];
            var remaining = list.Length;
            if (remaining == 0)
            {
                result.Resolve(values);
                return result;
            }
            for (var i = 0; i < list.Length; i++)
            {
                // Each input must be this stub's Promise<T>: the cast below throws out of All for
                // any other IPromise<T> implementation, which the library accepts.
                var index = i;
                ((Promise<T>)list[i]).Subscribe(value =>
                {
                    values[index] = value;
                    remaining--;
                    if (remaining == 0 && result._state == PromiseState.Pending)
                    {
                        result.Resolve(values);
                    }
                }, ex =>
                {
                    if (result._state == PromiseState.Pending)
                    {
                        result.Reject(ex);
                    }
                });
            }
            return result;
        }

        /// <summary>
        /// Settles as the first of the promises to settle; later ones are ignored.
        /// </summary>
        public static IPromise<T> Race(params IPromise<T>[] promises)
        {
            // With no promises the result here stays pending forever, and inputs must be this
            // stub's Promise<T>; the library throws when Race is given none.
            var result = new Promise<T>();
            foreach (var promise in promises)
            {
                ((Promise<T>)promise).Subscribe(value =>
                {
                    if (result._state == PromiseState.Pending)
                    {
                        result.Resolve(value);
                    }
                }, ex =>
                {
                    if (result._state == PromiseState.Pending)
                    {
                        result.Reject(ex);
                    }
                });
            }
            return result;
        }

        public void Resolve(T value)
        {
            if (_state != PromiseState.Pending)
            {
                throw new InvalidOperationException("Attempt to resolve a promise that is already " + _state);
            }
            _state = PromiseState.Resolved;
            _value = value;
            var handlers = _resolveHandlers;
            ClearHandlers();
            foreach (var handler in handlers)
            {
                handler(value);
            }
        }

        public void Reject(Exception ex)
        {
            if (_state != PromiseState.Pending)
            {
                throw new InvalidOperationException("Attempt to reject a promise that is already " + _state);
            }
            _state = PromiseState.Rejected;
            _rejection = ex;
            var handlers = _rejectHandlers;
            ClearHandlers();
            foreach (var handler in handlers)
            {
                handler(ex);
            }
        }

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            var result = new Promise();
            Subscribe(value =>
            {
                try
                {
                    // Follow needs this stub's Promise, so any other IPromise returned by
                    // onResolved rejects result with the cast exception; the library chains onto
                    // any IPromise.
                    Promise.Follow(onResolved(value), result);
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                }
            }, result.Reject);
            return result;
        }

        public IPromise<TOut> Then<TOut>(Func<T, TOut> onResolved)
        {
            var result = new Promise<TOut>();
            Subscribe(value =>
            {
                TOut mapped;
                try
                {
                    mapped = onResolved(value);
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                    return;
                }
                result.Resolve(mapped);
            }, result.Reject);
            return result;
        }

        public void Done(Action<T> onResolved, Action<Exception> onRejected = null)
        {
            Subscribe(value =>
            {
                try
                {
                    onResolved(value);
                }
                catch (Exception ex)
                {
                    Promise.ReportUnhandled(ex);
                }
            }, onRejected ?? Promise.ReportUnhandled);
        }

        /// <summary>
        /// Runs the matching handler at once if settled, else keeps both for the settling call.
        /// </summary>
        internal void Subscribe(Action<T> onResolved, Action<Exception> onRejected)
        {
            switch (_state)
            {
                case PromiseState.Resolved:
                    onResolved(_value);
                    break;
                case PromiseState.Rejected:
                    onRejected(_rejection);
                    break;
                default:
                    _resolveHandlers.Add(onResolved);
                    _rejectHandlers.Add(onRejected);
                    break;
            }
        }

        private void ClearHandlers()
        {
            _resolveHandlers = null;
            _rejectHandlers = null;
        }
    }
}
