using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace LanleLia.Tests
{
	/// <summary>
	/// Save me, pause, continuing a saved game and the premium offer, as Player runs them from a first launch.
	/// </summary>
	[Collection("Engine")]
	public class PauseJobTests
	{
		[Fact]
		public void LostRoundIsSavedByTheRewardedAdAndPlayResumesWithTheBonusTry()
		{
			using (var session = new GameSession())
			{
				string game = StartFirstGame(session);
				// One tap starts the clock (a round holds at least four fitting cards, so it is not won).
				string ask = session.Show("tap OnClick 1", "wait 31");
				Assert.StartsWith("== popup AskSaveMe", ask);
				Assert.Contains("_timeAddText: \"+ 30", ask);
				Assert.Contains("MaxErrors=4", ask);

				string saveMe = session.Show("tap SaveClick");
				Assert.Contains("[Ads] rewarded video shown", session.Log);
				Assert.StartsWith("== screen SaveMe", saveMe);
				Assert.Contains("_descriptionText: \"" + Field(game, "_ruleText") + "\"", saveMe);
				Assert.Contains("_tries: MaxErrors=4 Errors=0", saveMe);

				// The first round's clock waits for a tap again, as the errors start over.
				game = session.Show("tap CloseClick", "tap OnClick 2", "wait 2");
				Assert.StartsWith("== screen Game", game);
				Assert.Contains("_errorDisplay: MaxErrors=4", game);
				Assert.InRange(Time(game), 1, 29);
			}
		}

		[Fact]
		public void PostLevelAdOpensSaveMeAndTheNextRoundGetsTheBonusButNoSecondAd()
		{
			using (var session = new GameSession())
			{
				StartFirstGame(session);
				string postLevel = RoundJobTests.WinRound(session);
				Assert.Contains("WatchAdClick", postLevel);

				string saveMe = session.Show("tap WatchAdClick");
				Assert.StartsWith("== screen SaveMe", saveMe);
				Assert.Contains("[Ads] rewarded video shown", session.Log);
				// The ad's 15 s on top of the round time reach the 45 s cap; the tries get one more.
				Assert.Contains("_timers0: Time=45 MaxTime=45", saveMe);
				Assert.Contains("_tries: MaxErrors=4 Errors=0", saveMe);
				Assert.StartsWith("== screen PreLevel", session.Show("tap CloseClick"));
				string game = session.Show("tap StartClick", "wait 3");
				Assert.Contains("_errorDisplay: MaxErrors=4", game);
				Assert.Contains("MaxTime=45", game);

				// The next ad is allowed two rounds on, so losing this round goes straight to the results.
				Assert.StartsWith("== screen Results", session.Show("wait 46"));
			}
		}

		[Fact]
		public void PauseShowsTheRoundAndLeadsToOptionsPremiumAndExit()
		{
			using (var session = new GameSession())
			{
				string game = StartFirstGame(session);
				string pause = session.Show("back");
				Assert.StartsWith("== screen Pause", pause);
				Assert.Contains("_rule: \"" + Field(game, "_ruleText") + "\"", pause);
				Assert.Contains("_offText: \"Special price! Only 48 h left.\"", pause);
				Assert.StartsWith("== screen Options", session.Show("tap ShowOptions"));
				Assert.StartsWith("== screen Game", session.Show("back", "tap Continue"));

				Assert.StartsWith("== screen MainMenu", session.Show("back", "tap Exit"));
			}
		}

		[Fact]
		public void PauseDebugToolsMarkTheFittingCardsFreezeTheClockAndKeepSaveSlots()
		{
			using (var session = new GameSession())
			{
				StartFirstGame(session);
				Assert.Contains("_loadTexts0: \"Load level 1\"", session.Show("back", "tap SaveToSlot 0", "tap Click"));
				string game = session.Show("toggle 1", "toggle 2", "tap Continue");
				Assert.Contains("_tapableLabel: \"+\"", game);
				Assert.Equal(30, Time(session.Show("tap OnClick " + FittingCards(game).First(), "wait 2")));
				Assert.InRange(Time(session.Show("back", "toggle 2", "tap Continue", "wait 2")), 1, 29);

				// A loaded slot is the saved game that Start offers to continue.
				Assert.Contains("Error loading", session.Show("back", "tap LoadFromSlot 1"));
				Assert.Contains("Slot 1 loaded", session.Show("tap Click", "tap LoadFromSlot 0"));
				Assert.Contains("Continue the previous game?", session.Show("tap Click", "tap Exit", "tap StartClick"));
			}
		}

		[Fact]
		public void QuitGameIsContinuedToTheSameStateOrStartedAfresh_AGameWonToTheEndIsNot()
		{
			var first = new GameSession();
			StartFirstGame(first);
			RoundJobTests.WinRound(first);
			string preLevel = first.Show("tap NextStageClick");
			string pause = first.Show("tap StartClick", "wait 3", "back");
			first.Dispose(keepData: true);

			foreach (string answer in new[] { "yes", "no" })
			{
				var next = new GameSession(dataPath: first.DataPath);
				Assert.Contains("Continue the previous game?", next.Show("tap StartClick"));
				string shown = next.Show("tap Click " + answer);
				Assert.Equal(answer == "yes" ? Field(preLevel, "_roundIndexText") : "Rule 1", Field(shown, "_roundIndexText"));
				if (answer == "yes")
				{
					Assert.Equal(Field(preLevel, "_ruleText"), Field(shown, "_ruleText"));
					Assert.Equal(Field(pause, "_scoreLabel"), Field(next.Show("tap StartClick", "wait 3", "back"), "_scoreLabel"));
				}
				next.Dispose(answer == "yes");
			}

			var won = new GameSession();
			StartFirstGame(won);
			string end;
			while ((end = RoundJobTests.WinRound(won)).StartsWith("== screen PostLevel"))
			{
				// Moving up a difficulty is told in a popup over the pre-level.
				if (won.Show("tap NextStageClick").StartsWith("== popup"))
				{
					won.Run("tap Click");
				}
				won.Run("tap StartClick");
			}
			Assert.Contains("You have won the whole game!", end);
			Assert.Equal("Rule 1", Field(won.Show("tap Click", "tap PlayAgainClick", "back"), "_roundIndexText"));
			won.Dispose(keepData: true);
			using (var next = new GameSession(dataPath: won.DataPath))
			{
				Assert.Equal("Rule 1", Field(next.Show("tap StartClick"), "_roundIndexText"));
			}
		}

		[Fact]
		public void PremiumIsOfferedAfterTheFirstGameAndItsPurchaseFails()
		{
			using (var session = new GameSession())
			{
				StartFirstGame(session);
				session.Run("tap OnClick 1", "wait 31", "back");
				string offer = session.Show("tap MenuClick");
				Assert.StartsWith("== popup Premium", offer);
				Assert.Contains("_offText: \"Special price! Only 48 h left.\"", offer);

				// The failure waits behind the offer; buying opens the store.
				session.Run("tap Purchase", "tap BuyPremiumClick");
				Assert.Contains("OpenURL: market://details?id=game.memorylimit.premium", session.Log);
				Assert.Contains("The purchase failed.", session.Show());
			}
		}

		/// <summary>
		/// From the main menu of a first launch: profile, how to play, pre-level; returns the game screen once the
		/// cards are dealt.
		/// </summary>
		private static string StartFirstGame(GameSession session)
		{
			RoundJobTests.ToGame(session);
			string game = session.Show("wait 3");
			Assert.StartsWith("== screen Game", game);
			return game;
		}

		/// <summary>
		/// The numbers of the cards shown that the debug help marks as fitting the rule.
		/// </summary>
		private static IEnumerable<string> FittingCards(string game)
		{
			foreach (string card in game.Split("_cellPrefab(Clone)").Skip(1))
			{
				if (card.Contains("_tapableLabel: \"+\""))
				{
					yield return Regex.Match(card, @"OnClick (\d+)").Groups[1].Value;
				}
			}
		}

		private static string Field(string shown, string name)
		{
			return Regex.Match(shown, name + @": ""([^""]*)""").Groups[1].Value;
		}

		private static float Time(string game)
		{
			return float.Parse(Regex.Match(game, @"_timers0: Time=([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
		}
	}
}
