/*
 * Records per-round results for the game in progress and keeps a small history of finished games
 * in encrypted player prefs. StartGame loads the history through TryInit, clears the round buffer
 * and picks the next game index. Each RoundComplete appends a RoundInfo and adds elapsed real time
 * to a persisted total, and RoundRevived withdraws the last entry. EndGame turns the buffer into a
 * GameInfo, prunes the history and saves it. All state is static and shared, so StartGame must run
 * before EndGame, which uses the loaded list without loading it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using MoreLinq;
using UnityEngine;

namespace LanleLia.Core
{
	public static class GameStatistics
	{
		private static List<GameInfo> _gameInfos;
		private static int _gameIndex;

		private const string GameTimeKey = "98ho54u39n01mv05nq03pmcjfpw8fdh";
		private const string GameInfosKey = "gb925h-nf03nd924kj54h530";
		/// <summary>
		/// Rounds of the game in progress; StartGame and EndGame both empty it.
		/// </summary>
		private static readonly List<RoundInfo> _currentGameRoundInfos = new List<RoundInfo>();
		private static float _lastRoundTimeSinceStartup;

		[Serializable]
		public class RoundInfo
		{
			public long Score;
			public bool Quick;
			public bool Precise;
			public int CorrectActions;
			public int Errors;
			public string RuleKey;
			public DateTime StartTimeUtc;
			public DateTime EndTimeUtc;
		}

		[Serializable]
		public class GameInfo
		{
			public RoundInfo[] RoundInfos;
			public int GameIndex;
			public string LooseReasonKey;
		}

		public static TimeSpan TotalGameTime
		{
			get { return ZentaRia.Utility.EncryptedPlayerPrefs.GetObject(GameTimeKey, TimeSpan.Zero); }
			private set { ZentaRia.Utility.EncryptedPlayerPrefs.SetObject(GameTimeKey, value); }
		}

		public static void
			RoundComplete
			(
			int score,
			float time,
			bool quick,
			bool precise,
			int correctActions,
			int errors,
			string ruleKey
			)
		{
			// The start is back-dated by the round's length, so a 12.5 second round ends now and
			// starts 12.5 seconds earlier.
			_currentGameRoundInfos.Add
				(
					new RoundInfo()
					{
						CorrectActions = correctActions,
						Errors = errors,
						Precise = precise,
						Quick = quick,
						RuleKey = ruleKey,
						Score = score,
						StartTimeUtc = DateTime.UtcNow - TimeSpan.FromSeconds(time),
						EndTimeUtc = DateTime.UtcNow,
					}
				);
		}

		public static void RoundComplete()
		{
			Game game = Game.Current;

			RoundComplete
				(
					game.RoundScoreIncrease,
					game.RoundTimeWasted,
					(game.TimeBonus != null && game.TimeBonus.IsQuick),
					(game.ErrorBonus != null && game.ErrorBonus.IsAccurate),
					game.RoundCorrectActions,
					game.RoundErrorsMade,
					game.RuleDescriptionTextKey
				);

			// Adds real time since the previous round ended; the first round counts from the start
			// of the game.
			TotalGameTime += TimeSpan.FromSeconds(Time.realtimeSinceStartup - _lastRoundTimeSinceStartup);
			_lastRoundTimeSinceStartup = Time.realtimeSinceStartup;
		}
		
		/// <summary>
		/// Drops the last recorded round, which save-me has put back into play.
		/// </summary>
		public static void RoundRevived()
		{
			// Requires at least one recorded round; on an empty list RemoveAt(-1) throws.
			_currentGameRoundInfos.RemoveAt(_currentGameRoundInfos.Count - 1);
		}

		public static void EndGame(string looseReasonKey)
		{
			// An empty game is logged and is neither added to the history nor saved.
			if (_currentGameRoundInfos.Count == 0)
			{
				Debug.LogError("_currentGameRoundInfos.Count == 0");
				return;
			}

			GameInfo curGame = new GameInfo() {GameIndex = _gameIndex, RoundInfos = _currentGameRoundInfos.ToArray(), LooseReasonKey = looseReasonKey};
			_gameInfos.Add(curGame);
			_currentGameRoundInfos.Clear();

			GameInfo bestGame = GetBestGame();
			RoundInfo bestRound = GetBestRound();
			// Contains compares RoundInfo references, so this finds the game whose array holds
			// that exact object.
			GameInfo bestRoundGame = _gameInfos.Single(gi => gi.RoundInfos.Contains(bestRound));

			// Keeps at most three games: the one just ended, the one with the highest total score
			// and the one holding the best single round. With six stored games, at least three are
			// dropped.
			_gameInfos.RemoveAll(gi => gi != curGame && gi != bestGame && gi != bestRoundGame);

			ZentaRia.Utility.EncryptedPlayerPrefs.SetObject(GameInfosKey, _gameInfos);
		}

		public static void StartGame()
		{
			TryInit();

			_currentGameRoundInfos.Clear();
			_lastRoundTimeSinceStartup = Time.realtimeSinceStartup;

			// Stored indices 0 and 3 give 4, so indices keep rising even after pruning.
			_gameIndex = 
				_gameInfos.Count == 0
				? 0
				: _gameInfos.Max(i => i.GameIndex) + 1;
		}

		public static void TryInit()
		{
			if (_gameInfos == null)
			{
				_gameInfos = ZentaRia.Utility.EncryptedPlayerPrefs.GetOrCreateList<GameInfo>(GameInfosKey);
				// Games without rounds are dropped because GetBestRound calls First on each game's
				// rounds, which throws on an empty array.
				_gameInfos.RemoveAll(g => g.RoundInfos == null || g.RoundInfos.Length == 0);
			}
		}

		[CanBeNull]
		public static GameInfo GetBestGame()
		{
			TryInit();

			if (_gameInfos.Count == 0)
				return null;

			return _gameInfos.MaxBy(g => g.RoundInfos.Sum(r => r.Score));
		}

		[CanBeNull]
		public static GameInfo GetLastGame()
		{
			TryInit();

			return _gameInfos.Count == 0 ? null : _gameInfos.Last();
		}

		[CanBeNull]
		public static RoundInfo GetBestRound()
		{
			TryInit();

			if (_gameInfos.Count == 0)
				return null;

			// Takes each game's top-scoring round, preferring the shorter one on equal scores,
			// then applies the same ordering across those winners.
			return
				_gameInfos
					.Select
					(
						g => g
							.RoundInfos
							.OrderByDescending(r => r.Score)
							.ThenBy(r => (r.EndTimeUtc - r.StartTimeUtc).TotalSeconds)
							.First()
					)
					.OrderByDescending(r => r.Score)
					.ThenBy(r => (r.EndTimeUtc - r.StartTimeUtc).TotalSeconds)
					.First();
		}

		public static void Reset()
		{
			ZentaRia.Utility.EncryptedPlayerPrefs.DeleteKey(GameInfosKey);
			// Clearing the cache makes the next TryInit read storage again; TotalGameTime is left
			// untouched.
			_gameInfos = null;
		}
	}
}
