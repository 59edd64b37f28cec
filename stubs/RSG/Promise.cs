// Stands in for the RSG promise library (C-Sharp-Promise): the promise without a value.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RSG
{
    /// <summary>
    /// Pending until resolved or rejected, once. Handlers added after that run at once.
    /// </summary>
    public class Promise : IPromise, IPendingPromise
    {
        private PromiseState _state;
        private Exception _rejection;
        private List<Action> _resolveHandlers = new List<Action>();
        private List<Action<Exception>> _rejectHandlers = new List<Action<Exception>>();

        /// <summary>
        /// A promise that is already resolved.
        /// </summary>
        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public void Resolve()
        {
            if (_state != PromiseState.Pending)
            {
                throw new InvalidOperationException("Attempt to resolve a promise that is already " + _state);
            }
            _state = PromiseState.Resolved;
            var handlers = _resolveHandlers;
            ClearHandlers();
            foreach (var handler in handlers)
            {
                handler();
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

        public IPromise Then(Func<IPromise> onResolved)
        {
            var result = new Promise();
            Subscribe(() =>
            {
                try
                {
                    // Follow casts the returned promise to this stub's Promise, so any other
                    // IPromise implementation fails the cast and result is rejected with that
                    // exception; the library chains onto any IPromise.
                    Follow(onResolved(), result);
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                }
            }, result.Reject);
            return result;
        }

        public IPromise Then(Action onResolved)
        {
            var result = new Promise();
            Subscribe(() =>
            {
                try
                {
                    onResolved();
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                    return;
                }
                result.Resolve();
            }, result.Reject);
            return result;
        }

        public void Done(Action onResolved, Action<Exception> onRejected = null)
        {
            Subscribe(() =>
            {
                try
                {
                    onResolved();
                }
                catch (Exception ex)
                {
                    ReportUnhandled(ex);
                }
            }, onRejected ?? ReportUnhandled);
        }

        /// <summary>
        /// Runs the matching handler at once if settled, else keeps both for the settling call.
        /// </summary>
        internal void Subscribe(Action onResolved, Action<Exception> onRejected)
        {
            switch (_state)
            {
                case PromiseState.Resolved:
                    onResolved();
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

        /// <summary>
        /// Settles result the way next settles.
        /// </summary>
        internal static void Follow(IPromise next, Promise result)
        {
            ((Promise)next).Subscribe(result.Resolve, result.Reject);
        }

        /// <summary>
        /// A rejection or exception that reached the end of a chain (Done) is logged.
        /// </summary>
        internal static void ReportUnhandled(Exception ex)
        {
            // This stub writes the exception to the Unity log, whereas the library raises its
            // static Promise.UnhandledException event and does not log.
            Debug.LogException(ex);
        }

        private void ClearHandlers()
        {
            _resolveHandlers = null;
            _rejectHandlers = null;
        }
    }
}
