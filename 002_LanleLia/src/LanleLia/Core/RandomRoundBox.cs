/*
 * Unity asset grouping rounds that may be used as random rounds between a minimum and a maximum
 * round index; ToString drops the "(Clone)" suffix of instantiated copies.
 */
using System.Collections.Generic;
using HeavyDutyInspector;
using UnityEngine;

namespace LanleLia.Core
{
	// ReSharper disable once UnusedMember.Global
	[CreateAssetMenu(menuName = "LanleLia.Core/RandomRoundBox")]
	public class RandomRoundBox : ScriptableObject
	{
		public List<Round> Rounds;
		public int MinRoundIndex = 2;
		[Comment("-1 for unlimited max round.")]
		public int MaxRoundIndex = -1;

		public override string ToString()
		{
			return name.Replace("(Clone)", string.Empty);
		}
	}
}
