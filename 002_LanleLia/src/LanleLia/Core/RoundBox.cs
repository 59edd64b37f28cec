/*
 * Node of the round graph: wraps a Round and lists the boxes that may follow it.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;

namespace LanleLia.Core
{
	// ReSharper disable once UnusedMember.Global
	[CreateAssetMenu(menuName = "LanleLia.Core/RoundBox")]
	public class RoundBox : ScriptableObject
	{
		public Round Round;
	
		[ItemCanBeNull]
		public List<RoundBox> NextRounds = new List<RoundBox>();

		public override string ToString()
		{
			return name.Replace("(Clone)", string.Empty);
		}

		[CanBeNull]
		public RoundBox GetNext(ref int index)
		{
			// Null links are removed from the list itself, which shifts the indices of later
			// entries.
			NextRounds.RemoveAll(r => r == null);
			
			if (NextRounds.Count == 0)
			{
				return null;
			}

			// -1 asks for a random pick, written back through index so the same branch can be
			// replayed; any other value is used as given, so after [A, null, B] becomes [A, B],
			// index 2 throws.
			if (index == -1)
			{
				index = NextRounds.RandomIndex();
			}

			return NextRounds[index];
		}
	}
}
