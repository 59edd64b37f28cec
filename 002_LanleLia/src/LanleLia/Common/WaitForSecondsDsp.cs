/*
 * Yield instruction that waits until the audio DSP clock passes a deadline fixed at construction.
 */
using UnityEngine;

namespace LanleLia.Common
{
	class WaitForSecondsDsp : CustomYieldInstruction
	{
	    private readonly double _time;
        
		public WaitForSecondsDsp(float time)
		{
			_time = time + AudioSettings.dspTime;
		}

		public override bool keepWaiting => AudioSettings.dspTime < _time;
	}
}
