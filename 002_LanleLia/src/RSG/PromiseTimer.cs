/*
 * Resolves promises once a condition on elapsed time holds, driven by an external clock: WaitUntil
 * queues the condition with the current time, and each Update advances that time, re-checks every
 * queued condition, and resolves, rejects or keeps each one. WaitFor and WaitWhile are built on
 * WaitUntil. Nothing completes unless Update is called.
 */
using System;
using System.Collections.Generic;

namespace RSG
{
	internal class PredicateWait
	{
		public TimeData timeData;

		public Func<TimeData, bool> predicate;
		public IPendingPromise pendingPromise;
		public float timeStarted;
	}

	public class PromiseTimer : IPromiseTimer
	{
		private float curTime;
		private List<PredicateWait> waiting = new List<PredicateWait>();

		public IPromise WaitFor(float seconds)
		{
			return WaitUntil(t => t.elapsedTime >= seconds);
		}

		public IPromise WaitWhile(Func<TimeData, bool> predicate)
		{
			return WaitUntil(time => !predicate(time));
		}

		public IPromise WaitUntil(Func<TimeData, bool> predicate)
		{
			var continued = new Promise();

			var wait = new PredicateWait
			{
				timeData = new TimeData(),
				timeStarted = curTime,
				pendingPromise = continued,
				predicate = predicate,
			};

			this.waiting.Add(wait);

			return continued;
		}

		public void Update(float deltaTime)
		{
			curTime += deltaTime;

			// The index only advances when the entry is kept, because RemoveAt shifts the next
			// entry into slot i.
			for (int i = 0; i < waiting.Count;)
			{
				PredicateWait wait = waiting[i];

				float timeElapsedSinceStarted = curTime - wait.timeStarted;

				// deltaTime is the time since this wait's previous check; e.g. started at 1.0 and
				// checked at 1.5 then 2.25, it gives 0.5 then 0.75.
				wait.timeData.deltaTime = timeElapsedSinceStarted - wait.timeData.elapsedTime;
				wait.timeData.elapsedTime = timeElapsedSinceStarted;

                var result = false;

                try
                {
                    result = wait.predicate(wait.timeData);
                }
                catch (Exception ex)
                {
                    wait.pendingPromise.Reject(ex);
                    waiting.RemoveAt(i);
                    continue;
                }

				if (result)
				{
					wait.pendingPromise.Resolve();

					waiting.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}
		}
	}
}
