/*
 * Unity asset listing the rules a round may use and the card icons it introduces; ToString hides
 * the clone suffix.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanleLia.Core
{
	// ReSharper disable once UnusedMember.Global
	[CreateAssetMenu(menuName = "LanleLia.Core/Round")]
	public class Round : ScriptableObject
	{
		public List<Rule> PossibleRules = new List<Rule>();
		public List<CardIcon> NewIcons = new List<CardIcon>();

		public override string ToString()
		{
			return name.Replace("(Clone)", string.Empty);
		}
	}
}
