/*
 * Wraps Unity coroutine waits in promises: each static wait starts a coroutine on the live
 * PromiseCoroutine component, and that coroutine resolves the returned promise after the given
 * frames or seconds. The extension methods chain such waits after an existing promise. A
 * PromiseCoroutine must have run Awake before any wait is called.
 */
using System.Collections;
using UnityEngine;

namespace RSG
{
    public static class PromiseCoroutineExtensions
    {
        public static IPromise ThenWaitFrame(this IPromise promise)
        {
            return promise.Then(PromiseCoroutine.WaitFrame);
        }

        public static IPromise ThenWaitFrame<T>(this IPromise<T> promise)
        {
            return promise.Then(x => PromiseCoroutine.WaitFrame());
        }

        public static IPromise ThenWaitFrames(this IPromise promise, int frames)
        {
            return promise.Then(() => PromiseCoroutine.WaitFrames(frames));
        }

        public static IPromise ThenWaitForSeconds(this IPromise promise, float time)
        {
            return promise.Then(() => PromiseCoroutine.WaitForSeconds(time));
        }
    }

    public class PromiseCoroutine : MonoBehaviour
    {

		private static PromiseCoroutine _instance;

		private void Awake () {
			// The most recently woken component replaces any earlier one as the coroutine host.
			_instance = this;
		}

        void OnDestroy () {
            _instance = null;
        }

		public static IPromise WaitFrame()
		{
			var promise = new Promise();

            _instance.StartCoroutine(YieldCoroutine(null, promise));

			return promise;
		}

        public static IPromise WaitFrames(int count)
        {
            var promise = new Promise();

            _instance.StartCoroutine(YieldCoroutine(null, promise, count));

            return promise;
        }

        public static IPromise WaitForSeconds(float time)
        {
			var promise = new Promise();

            _instance.StartCoroutine(YieldCoroutine(new WaitForSeconds(time), promise));

			return promise;
        }

		/// <summary>
		/// Each null yield waits one frame; with yieldCount 0 or less the promise resolves as soon
		/// as the coroutine starts.
		/// </summary>
		private static IEnumerator YieldCoroutine(YieldInstruction yielded, Promise promise, int yieldCount = 1)
		{
            for (int i = 0; i < yieldCount; i++)
            {
                yield return yielded;
            }

			promise.Resolve();
		}
    }
}
