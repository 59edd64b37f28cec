using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using LanleLia.Core;
using LanleLia.Player;
using UnityEngine;
using UnityEngine.UI;
using UniversalLib.Messages;
using Xunit;

namespace LanleLia.Tests
{
	/// <summary>
	/// Results, leaderboard, statistics, feedback and rating, and share, as Player runs them: mostly the first game
	/// lost by wrong taps, then the screens reached from its results.
	/// </summary>
	[Collection("Engine")]
	public class ResultsJobTests
	{
		[Fact]
		public void ResultsShowTheLostGameAndSendTheScore()
		{
			using (var session = new GameSession())
			{
				string results = LoseFirstGame(session);

				Assert.Contains("_totalScoreText: \"0\"", results);
				Assert.Contains("_stageText: \"Stage 1\"", results);
				Assert.Contains("_correctMovesText: \"Correct moves / 0%\"", results);
				Assert.Contains("_mistakesText: \"Mistakes / 100%\"", results);
				Assert.Contains("_quickRounds: \"0\"", results);
				Assert.Contains("_accurateRounds: \"0\"", results);
				Assert.Contains("SetMyScore({ 0 : System.Int64 }", session.Log);
				Assert.Contains("Game Finished", session.Log);
				// The first game over offers premium; the next game starts behind it.
				Assert.StartsWith("== popup Premium \"Premium\" over screen PreLevel", session.Show("tap PlayAgainClick"));
			}
		}

		[Fact]
		public void CompleteEndsTheGameAtItsResults_AFullscreenAdOnEveryThirdStep()
		{
			using (var session = new GameSession())
			{
				RoundJobTests.ToGame(session);
				for (int round = 2; round <= 3; round++)
				{
					RoundJobTests.WinRound(session);
					Assert.Contains("_roundIndexText: \"Rule " + round + "\"", session.Show("tap NextStageClick"));
					session.Run("tap StartClick");
				}
				Assert.DoesNotContain("[Ads] interstitial shown", session.Log);

				RoundJobTests.WinRound(session);
				string results = session.Show("tap CompleteClick");
				Assert.Contains("[Ads] interstitial shown", session.Log);
				Assert.Contains("_totalScoreText: \"" + (int)Game.Current.Score + "\"", results);
				Assert.Contains("SetMyScore({ " + (int)Game.Current.Score + " : System.Int64 }", session.Log);

				// The completed game is over: Play again starts a new one, whose own figures its results show.
				Assert.Contains("_roundIndexText: \"Rule 1\"", session.Show("tap PlayAgainClick", "back"));
				session.Run("tap StartClick");
				Assert.Contains("_stageText: \"Stage 1\"", LoseGame(session));
				Assert.StartsWith("== screen PreLevel", session.Show("tap MenuClick", "tap StartClick"));
			}
		}

		[Fact]
		public void LeaderboardListsAllTimeAndFriendsFromTheServer()
		{
			using (var session = new GameSession())
			{
				SendAsAnotherPlayer("results-tests-rival", new RpcCall("SetNameAndIcon", null, new object[] { "Rival", "Icon2" }),
					new RpcCall("SetMyScore", null, new object[] { 1000000L, 0 }));
				// Nine more players between Rival and the player put the player at place 11, below the first screen of rows.
				for (int i = 2; i <= 10; i++)
				{
					SendAsAnotherPlayer("results-tests-rival" + i, new RpcCall("SetMyScore", null, new object[] { 100000L + i, 0 }));
				}
				LoseFirstGame(session);

				// On opening, the all-time board shows the rows around the player, not the top.
				string allTime = session.Show("tap LeaderboardClick");
				Assert.Contains("_placeLabel: \"11\"", allTime);
				Assert.Contains("_nameLabel: \"Tester\"", allTime);
				Assert.DoesNotContain("_nameLabel: \"Rival\"", allTime);
				Assert.Contains("_nameLabel: \"Rival\"", session.Show("tap TopClick"));
				// Without a login the friends board offers the login instead of a list.
				Assert.DoesNotContain("_nameLabel", session.Show("tap FriendsClick"));
				string friends = session.Show("tap FacebookClick");
				Assert.Contains("_friendsLeaderboardDataViewer: State=Showing", friends);
				Assert.Contains("_nameLabel: \"Tester\"", friends);
				Assert.DoesNotContain("Rival", friends);
				Assert.Contains("GetLeaderboardSlice({ FriendAllTime", session.Log);
				session.Run("tap PlatformLeaderboardClick");
				Assert.Contains("[GooglePlayGames] show leaderboard UI", session.Log);
				Assert.StartsWith("== screen Results", session.Show("tap CloseClick"));
				// Back on the results the finished game is not counted again.
				Assert.Single(Regex.Matches(session.Log, "Game / Game / Game Finished"));
			}
		}

		[Fact]
		public void StatisticsShowTheStoredGameAndResetClearsThem()
		{
			using (var session = new GameSession())
			{
				LoseFirstGame(session);
				session.Run("tap MenuClick", "back", "tap StatusClick");

				string statistics = session.Show("tap ShowStatistics");
				Assert.Contains("DataExists=True", statistics);
				Assert.Matches(@"_mistakesText: ""Mistakes: / \d \(100%\)""", statistics);
				Assert.Contains("_ruleText: \"", statistics);
				Assert.Contains("_resetButtonContainer: (shown)", statistics);
				// Reopened after the last game was picked, the screen shows the best game with its toggle on again.
				statistics = session.Show("toggle 2", "tap CloseClick", "tap ShowStatistics", "wait 1");
				Assert.Contains("_bestGameToggle: toggle 1 on", statistics);
				Assert.Contains("_lastGameToggle: toggle 2 off", statistics);
				session.Run("tap ResetClick", "tap CloseClick");
				Assert.Contains("DataExists=False", session.Show("tap ShowStatistics"));
				Assert.Contains("ResetProgress()", session.Log);
			}
		}

		[Fact]
		public void FeedbackIsSentToTheServerAndRatingOpensTheStore()
		{
			using (var session = new GameSession())
			{
				Assert.StartsWith("== popup DoYouLikeGame", session.Show("tap FeedbackClick"));
				session.Run("tap NoClick");
				Assert.Contains("Please choose what the problem is about.", session.Show("tap NextClick"));
				session.Run("tap Click yes", "toggle 2", "tap NextClick", "type The dogs hide", "tap SendClick");

				Assert.Contains("Thank you for your feedback!", session.Show());
				Assert.Contains("Feedback from", session.Log);
				Assert.Contains("The game freezes 1.0.0" + Environment.NewLine + "Comment: The dogs hide", session.Log);
				Assert.Contains("Feedback / feedback / The game freezes", session.Log);

				session.Run("tap Click yes", "tap FeedbackClick", "tap YesClick");
				Assert.StartsWith("== screen MainMenu", session.Show("tap RateClick"));
				Assert.Contains("OpenURL: market://details?id=com.example.game", session.Log);
			}
		}

		[Fact]
		public void TheThirdGameOverAsksWhetherThePlayerLikesTheGame()
		{
			using (var session = new GameSession())
			{
				LoseFirstGame(session);
				// The first game over offers premium (closed by back), the second nothing.
				session.Run("tap PlayAgainClick", "back", "tap StartClick");
				LoseGame(session);
				Assert.StartsWith("== screen PreLevel", session.Show("tap PlayAgainClick"));
				session.Run("tap StartClick");
				LoseGame(session);

				Assert.StartsWith("== popup DoYouLikeGame", session.Show("tap MenuClick"));
				Assert.StartsWith("== screen FeedbackBegin", session.Show("tap NoClick"));
			}
		}

		[Fact]
		public void ShareMakesTheResultImageAndSharesThroughFacebook()
		{
			using (var session = new GameSession())
			{
				LoseFirstGame(session);
				Assert.Contains("_connectButton: (shown)", session.Show("tap ShareClick"));
				Assert.Equal(1080, PrefabBuilder.GetField<RawImage>(CurrentScreen(), "_imageOutput").texture.width);

				Assert.Contains("_disconnectButton: (shown)", session.Show("tap ChangeStateClick 1"));
				Assert.Contains("Shared successfully!", session.Show("tap ShareClick 1"));
				Assert.Contains("[Facebook] share image: ", session.Log);
				session.Run("tap Click yes", "tap ChangeStateClick 1");
				Assert.Contains("[Facebook] logout", session.Log);
				// VK, not connected, connects first and then shares.
				Assert.Contains("Shared successfully!", session.Show("tap ShareClick 2"));
				Assert.Contains("[VK] login with publish permission", session.Log);
			}
		}

		/// <summary>
		/// From the main menu of a first launch: profile, how to play, pre-level, then the game lost.
		/// </summary>
		private static string LoseFirstGame(GameSession session)
		{
			RoundJobTests.ToGame(session);
			return LoseGame(session);
		}

		/// <summary>
		/// After the pre-level's Start (the cards may take up to 3 s to be dealt): turns on the debug help that marks
		/// the cards fitting the rule, taps the others until the errors or the time run out, declines save-me;
		/// returns what the results show.
		/// </summary>
		private static string LoseGame(GameSession session)
		{
			if (session.Show("wait 3", "back").Contains("_helpToggle: toggle 1 off"))
			{
				session.Run("toggle 1");
			}
			string game = session.Show("tap Continue");
			Assert.StartsWith("== screen Game", game);
			foreach (string card in WrongCards(game))
			{
				game = session.Show("tap OnClick " + card);
				if (!game.StartsWith("== screen Game"))
				{
					break;
				}
			}
			if (game.StartsWith("== screen Game"))
			{
				// Fewer wrong cards than errors allowed: the clock, running since the first tap, ends the round.
				game = session.Show("wait 31");
			}
			if (game.StartsWith("== popup AskSaveMe"))
			{
				game = session.Show("back");
			}
			Assert.StartsWith("== screen Results", game);
			return game;
		}

		/// <summary>
		/// The numbers of the cards shown without the help's "+" mark.
		/// </summary>
		private static List<string> WrongCards(string game)
		{
			var wrong = new List<string>();
			foreach (string line in game.Split('\n'))
			{
				int at = line.IndexOf("OnClick ", StringComparison.Ordinal);
				if (at >= 0)
				{
					wrong.Add(line.Substring(at + "OnClick ".Length).Trim());
				}
				else if (line.Contains("_tapableLabel: \"+\""))
				{
					wrong.RemoveAt(wrong.Count - 1);
				}
			}
			return wrong;
		}

		/// <summary>
		/// The current screen's component: ScreenManager.CurrentScreen.Screen.
		/// </summary>
		private static Component CurrentScreen()
		{
			object element = PrefabBuilder.FindType("LanleLia.UI.ScreenManager").GetProperty("CurrentScreen").GetValue(null);
			return (Component)element.GetType().GetProperty("Screen").GetValue(element);
		}

		/// <summary>
		/// Calls the server stand-in as another device would, encoded as the game encodes them.
		/// </summary>
		private static void SendAsAnotherPlayer(string deviceId, params RpcCall[] calls)
		{
			var message = new RpcMessage { DeviceId = deviceId };
			message.RpcCalls.AddRange(calls);
			using (var http = new HttpClient())
			{
				var reply = http.PostAsync("http://localhost:" + GameServer.Server.DefaultPort + "/", new ByteArrayContent(GameServer.Server.Encode(message))).Result;
				Assert.True(reply.IsSuccessStatusCode);
			}
		}
	}
}
