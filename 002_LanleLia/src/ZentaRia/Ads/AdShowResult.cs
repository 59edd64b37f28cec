/*
 * Outcome of showing an ad: failed, skipped or watched through.
 */
using UnityEngine;

namespace ZentaRia.Ads
{
	public enum AdShowResult
	{
		Failed,
		Skipped,
		Finished
	}
}
