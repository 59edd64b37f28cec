/*
 * Unity asset, created from the asset menu, that stores a game's tuning data: the starting round
 * graph, pools of random rounds, timing and ad spacing limits, bonus tables keyed by wasted time
 * and error counts, difficulty levels and table sizes. The nested classes are plain serializable
 * records, edited as list entries in the inspector.
 */
using System.Collections.Generic;
using HeavyDutyInspector;
using UnityEngine;

namespace LanleLia.Core
{
	[CreateAssetMenu(menuName = "LanleLia.Core/GameConfig")]
	public class GameConfig : ScriptableObject
	{
		public string WonWholeGameTextKey;
		/// <summary>
		/// Entry points into the round graph; each RoundBox lists its own possible next rounds.
		/// </summary>
		public List<RoundBox> InitialRounds;
		public List<RandomRoundBox> RandomRounds;
		public float MaxRoundDuration = 30;
		public int RoundsBetweenAds = 5;
		public int MinAdRound = 5;
		public float AdBonusTime = 15;
		public int BonusScoreForExcessSecond = 5;
		public int SaveMeBonusTries = 1;
		public float MaxTries = 7;
		public float RandomReplacementChance = 0.5f;
		public float JumpChance = 0.5f;

		[ComplexHeader("Random rounds", Style.Box, Alignment.Left, ColorEnum.White, ColorEnum.Blue)]
		[Comment("Increase of random round probabiltiy after normal round. [0, 1]")]
		public float RandRoundChanceIncrease = 0.1f;
		[Comment("Increase of random round probabiltiy after random round. [-1, 0]")]
		public float RandRoundChanceDecrease = 0.4f;
		[Comment("Random round probabiltiy reset interval.")]
		public int RandRoundResetInterval = 10;

		public List<TimeBonus> TimeBonuses;
		public List<ErrorBonus> ErrorBonuses;
		public List<Difficulity> Difficulities;

		public List<TableSize> TableSizes;

		/// <summary>
		/// Serializable so Unity stores these entries inside the asset and shows them in the
		/// inspector; the other nested classes follow the same pattern.
		/// </summary>
		[System.Serializable]
		public class TimeBonus
		{
			public float MaxWastedTime;
			public float TimeAdd;
			public int ScoreAdd;
			public string NameKey;
			public bool IsQuick;
		}

		[System.Serializable]
		public class ErrorBonus
		{
			public int MaxErrors;
			public float TimeAdd;
			public int ScoreAdd;
			public string NameKey;
			public bool IsAccurate;
		}

		[System.Serializable]
		public class Difficulity
		{
			public float RoundTime;
			public int MaxErrors;
			public int ScoreMultiplier;
			public float TakenBonusTime;
		}

		[System.Serializable]
		public class TableSize
		{
			public int MinRoundIndex;
			public int Width;
			public int Height;
		}
	}
}
