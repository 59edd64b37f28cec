using System.Linq;
using System.Text.RegularExpressions;
using LanleLia.Core;
using Xunit;
using ZentaRia.Localization;

namespace LanleLia.Tests
{
	/// <summary>
	/// Profile, pre-level, playing a round, post-level and the bot player, as Player runs them. The tables are
	/// random: the cards to tap are picked from the round's own table and found in what show prints.
	/// </summary>
	[Collection("Engine")]
	public class RoundJobTests
	{
		[Fact]
		public void ProfileRefusesAShortNameThenSendsTheNameAndTheShiftedIcon()
		{
			using (var session = new GameSession())
			{
				Assert.StartsWith("== screen Profile", session.Show("tap StartClick"));
				string refused = session.Show("type ab", "tap Done");
				Assert.Contains(Localization.Get("incorrect_name"), refused);
				Assert.DoesNotContain("SetNameAndIcon", session.Log);

				session.Run("tap Click");
				// Shifting back from the first icon wraps to the last one.
				string icon = Regex.Match(session.Show("tap ShiftIconClick -1"), "_icon: image (\\w+)").Groups[1].Value;
				Assert.NotEqual("Icon1", icon);
				Assert.StartsWith("== screen HowToPlay", session.Show("type Tester", "tap Done"));
				Assert.Contains("SetNameAndIcon({ Tester : System.String }, { " + icon + " : System.String })", session.Log);
			}
		}

		[Fact]
		public void FacebookLoginTakesThePlaceOfTheName()
		{
			using (var session = new GameSession())
			{
				string popup = session.Show("tap StartClick", "tap FacebookClick");
				Assert.Contains(string.Format(Localization.Get("social_login_succeeded"), Localization.Get("facebook")), popup);
				Assert.StartsWith("== screen HowToPlay", session.Show("tap Click"));
				Assert.DoesNotContain("SetNameAndIcon", session.Log);
			}
		}

		[Fact]
		public void PreLevelShowsTheNewGamesRuleAndStartOpensItsTable()
		{
			using (var session = new GameSession())
			{
				string preLevel = session.Show("tap StartClick", "type Tester", "tap Done", "tap CloseClick");

				Rule rule = Game.Current.Rules.Single();
				Assert.StartsWith("== screen PreLevel", preLevel);
				Assert.Contains("_roundIndexText: \"" + Localization.Get("rule") + " 1\"", preLevel);
				Assert.Contains("_ruleText: \"" + rule + "\"", preLevel);
				Assert.Contains("_departmentNotice: \"" + Localization.Get(rule.DepartmentNoticeKey) + "\"", preLevel);
				Assert.Null(Game.Current.Table);

				string game = session.Show("tap StartClick");
				Assert.StartsWith("== screen Game", game);
				Assert.Equal(Game.Current.Table.Cards.Count(), Regex.Matches(game, "IsActive=True").Count);
				Assert.All(Game.Current.Table.Cards, card => CellNumber(game, card));
			}
		}

		[Fact]
		public void RoundIsPlayedByItsRule_MistakesCountAndTheTimerRuns()
		{
			using (var session = new GameSession())
			{
				string game = ToGame(session);
				Rule rule = Game.Current.Table.Rule;
				Card miss = Game.Current.Table.Cards.First(c => !rule.IsSatisfying(c));
				Card hit = Game.Current.Table.Cards.First(rule.IsSatisfying);
				// The first round's timer waits for the first move.
				Assert.Contains("Time=30 ", session.Show("wait 1"));

				game = session.Show("tap OnClick " + CellNumber(game, miss));
				Assert.Contains("Errors=1", game);
				Assert.Contains($"X={miss.X} Y={miss.Y} IsActive=True", game);
				game = session.Show("tap OnClick " + CellNumber(game, hit), "wait 1");
				Assert.DoesNotContain($"X={hit.X} Y={hit.Y} IsActive=True", game);
				Assert.Equal(1, (int)Game.Current.Score);
				Assert.DoesNotContain("Time=30 ", game);

				Assert.StartsWith("== screen PostLevel", WinRound(session));
			}
		}

		[Fact]
		public void SingAndShakeRemoveEveryCardTheirRuleFits()
		{
			using (var session = new GameSession())
			{
				session.Run("tap StartClick", "type Tester", "tap Done", "tap CloseClick");
				Game.Current.Rule.Action = PlayerAction.Sing;
				string game = session.Show("tap StartClick");
				Table table = Game.Current.Table;
				Card miss = table.Cards.First(c => !table.Rule.IsSatisfying(c));

				// Under a singing rule a tap on a card that does not fit is still a mistake; shaking does nothing.
				Assert.Contains("Errors=1", session.Show("tap OnClick " + CellNumber(game, miss), "shake"));
				Assert.Equal(0, (int)Game.Current.TotalCorrectActions);
				int left = table.Cards.Count(c => !table.Rule.IsSatisfying(c));
				Assert.StartsWith("== screen PostLevel", session.Show("tap Sing", "wait 1"));
				Assert.Equal(left, table.Cards.Count());

				session.Run("tap NextStageClick");
				Game.Current.Rule.Action = PlayerAction.Shake;
				session.Run("tap StartClick");
				table = Game.Current.Table;
				left = table.Cards.Count(c => !table.Rule.IsSatisfying(c));
				session.Run("shake");
				Assert.Equal(left, table.Cards.Count());
				Assert.StartsWith("== screen PostLevel", WinRound(session));
			}
		}

		[Fact]
		public void PostLevelShowsTheRoundAndCountsTheScoreUp()
		{
			using (var session = new GameSession())
			{
				ToGame(session);
				string post = WinRound(session);

				int score = Game.Current.Score;
				Assert.Contains("_roundIndexText: \"" + Localization.Get("rule") + " 1\"", post);
				Assert.Contains("_scoreAddText: \"+" + score + "\"", post);
				Assert.Contains("_accuracyText0: \"" + Localization.Get("bonus_errors_accurate") + "\"", post);
				Assert.Contains("_numberText0: \"0\"", post);
				Assert.Contains("_numberText0: \"" + score + "\"", session.Show("wait 3"));
			}
		}

		[Fact]
		public void TheEditorsBotPlaysRoundsOnceItsSpeedIsSet()
		{
			using (var session = new GameSession(editor: true))
			{
				ToGame(session);
				session.Run("wait 2");
				Assert.Equal(0, (int)Game.Current.TotalCorrectActions);

				// The bot's misclicks and waits for a timeout are drawn at random.
				UnityEngine.Random.InitState(1);
				session.Run("back", "slider 1 3", "tap Continue", "wait 10");
				Assert.True(Game.Current.RoundIndex > 1);
				Assert.True(Game.Current.TotalCorrectActions > Game.Current.TotalErrorsMade);
				Assert.Contains("BotPlayer:", session.Log);
			}
		}

		/// <summary>
		/// From the main menu of a first launch through the profile and how-to-play to the first round's table.
		/// </summary>
		internal static string ToGame(GameSession session)
		{
			return session.Show("tap StartClick", "type Tester", "tap Done", "tap CloseClick", "tap StartClick");
		}

		/// <summary>
		/// Plays the round to its end as a player reading the rule would: a tap on a shown card the current rule
		/// fits, Sing or a shake for the rules that ask for them. Returns the screen that follows.
		/// </summary>
		internal static string WinRound(GameSession session)
		{
			// Once the round is won, post-level takes the game to the next round, which has no table yet.
			for (int moves = 0; Game.Current.Table != null && Game.Current.State == GameState.Playing; moves++)
			{
				Assert.True(moves < 40, "the round does not end");
				Rule rule = Game.Current.Table.Rule;
				if (rule.Action == PlayerAction.Click)
				{
					string game = session.Show();
					// An older rule comes back by its number once the newer ones have no card left.
					if (rule != Game.Current.Rules.Last())
					{
						Assert.Contains("_ruleText: \"" + Localization.Get("follow_rule") + " " + (Game.Current.RuleIndex + 1) + "\"", game);
					}
					session.Run("tap OnClick " + CellNumber(game, Game.Current.Table.Cards.First(rule.IsSatisfying)));
				}
				else
				{
					session.Run(rule.Action == PlayerAction.Sing ? "tap Sing" : "shake");
				}
			}
			return session.Show();
		}

		/// <summary>
		/// The number of the card's cell among the cells show lists (for "tap OnClick N").
		/// </summary>
		private static int CellNumber(string shown, Card card)
		{
			Match cell = Regex.Match(shown, $"X={card.X} Y={card.Y} IsActive=True +\\[\\d+\\] OnClick (\\d+)");
			Assert.True(cell.Success, "card " + card + " not shown");
			return int.Parse(cell.Groups[1].Value);
		}
	}
}
