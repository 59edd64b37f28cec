/*
 * xUnit tests that drive a GameSession with scripted commands such as tap, back, wait, toggle and
 * type, then check the screen text that Show, Run and FirstScreen print, or the session's
 * accumulated Log. To check what persists across launches, some tests dispose a session with
 * keepData: true and open a new one on the same DataPath. The Engine collection keeps these tests
 * from running in parallel with the other tests in that collection. CurrentScreen uses reflection
 * to read ScreenManager's static CurrentScreen, so it inspects whichever screen the running
 * session has on top.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using LanleLia.Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LanleLia.Tests
{
	/// <summary>
	/// The start with and without the server, the main menu and its screens, analytics and the ticker, as Player runs
	/// them.
	/// </summary>
	[Collection("Engine")]
	public class MenuJobTests
	{
		[Fact]
		public void LaunchShowsTheMainMenuAndRegistersThePushId()
		{
			using (var session = new GameSession())
			{
				Assert.Contains("== screen MainMenu", session.FirstScreen);
				session.Run("wait 1");
				Assert.Contains("SetOneSignalID", session.Log);
			}
		}

		[Fact]
		public void WithoutTheServerTheGameRunsAndKeepsTheFeedbackUntilTheServerAnswers()
		{
			var offline = new GameSession(server: false);
			Assert.Contains("== screen MainMenu", offline.FirstScreen);
			// Declining the like question, picking the second problem toggle and typing a comment
			// reaches the send step while the server is down.
			offline.Run("tap FeedbackClick", "tap NoClick", "toggle 2", "tap NextClick", "type Offline", "tap SendClick");
			Assert.Contains("Thank you for your feedback!", offline.Show());
			Assert.Contains("RpcClient: no answer", offline.Log);
			// Keeping the data lets the online session below start with the feedback still queued;
			// it is sent to the server within its first second.
			offline.Dispose(keepData: true);

			using (var online = new GameSession(dataPath: offline.DataPath))
			{
				online.Run("wait 1");
				Assert.Contains("Comment: Offline", online.Log);
			}
		}

		[Fact]
		public void MainMenuButtonsOpenTheirWindowsAndBackQuitsOnlyWhenConfirmed()
		{
			using (var session = new GameSession())
			{
				// Each pair is a main-menu button and the header of the window it opens, so every
				// pass also checks that back returns to the main menu.
				foreach (string[] pair in new[]
				{
					new[] { "StatusClick", "screen Status" }, new[] { "OptionsClick", "screen Options" },
					new[] { "MoreGamesClick", "screen MoreGames" }, new[] { "InfoClick", "screen HowToPlay" },
					new[] { "FeedbackClick", "popup DoYouLikeGame" },
				})
				{
					Assert.Contains("== " + pair[1], session.Show("tap " + pair[0]));
					Assert.StartsWith("== screen MainMenu", session.Show("back"));
				}
				// Back on the main menu itself asks to quit; Quit stays false after "Click no" and
				// only becomes true after "Click yes".
				Assert.Contains("Do you really want to quit?", session.Show("back"));
				Assert.StartsWith("== screen MainMenu", session.Show("tap Click no"));
				Assert.False(session.Player.Quit);
				session.Run("back", "tap Click yes");
				Assert.True(session.Player.Quit);
			}
		}

		[Fact]
		public void OptionsSwitchesAndLanguageAreKeptForTheNextLaunch()
		{
			var first = new GameSession();
			string options = first.Show("tap OptionsClick", "tap SoundSwitchClick", "tap MusicSwitchClick", "tap VibroSwitchClick");
			// Turning off sound, music and vibration gives three "Off" switch labels.
			Assert.Equal(3, Regex.Matches(options, "SwitchText: \"Off\"").Count);
			// "Click 2" picks the second entry in the language list.
			Assert.Contains("_namesText: \"Русский\"", first.Show("tap LanguageSwitchClick", "tap Click 2"));
			first.Dispose(keepData: true);

			using (var second = new GameSession(dataPath: first.DataPath))
			{
				// The second launch starts in Russian without the language being picked again.
				Assert.Contains("PlayLabel: \"Играть\"", second.FirstScreen);
				options = second.Show("tap OptionsClick");
				Assert.Equal(3, Regex.Matches(options, "SwitchText: \"Выкл.\"").Count);
				Assert.Contains("_languageSwitchText: \"Rus\"", options);
			}
		}

		[Fact]
		public void LanguageSwitchedFromPauseRelabelsTheGameTheMenuAndTheTicker()
		{
			using (var session = new GameSession())
			{
				RoundJobTests.ToGame(session);
				// The letter class tells Latin rule text ([A-Z]) from Cyrillic rule text ([А-Я]).
				Assert.Matches("_rule: \"[A-Z]", session.Show("back"));
				string language = session.Show("tap ShowOptions", "tap LanguageSwitchClick", "tap Click 2");
				Assert.Matches("Click 2\\s+_checkmarkImage: image\\s+_namesText: \"Русский\"", language);
				// The first back closes the language list onto Options, and the next one returns
				// to Pause.
				Assert.Contains("_languageSwitchText: \"Rus\"", session.Show("back"));
				Assert.Matches("_rule: \"[А-Я]", session.Show("back"));
				string menu = session.Show("tap Exit");
				Assert.Contains("PlayLabel: \"Играть\"", menu);
				// The ticker on the main menu is relabelled too.
				Assert.Matches("_text: \"[А-Я]", menu);
			}
		}

		[Fact]
		public void HowToPlayHasAPagePerContentKeyAndSlidesBetweenThem()
		{
			using (var session = new GameSession())
			{
				// Sliding left from the first page leaves PivotIndex at 0.
				string page = session.Show("tap InfoClick", "tap SlideLeftClick");
				Assert.Contains("Content 4: \"If the time runs out", page);
				Assert.DoesNotContain("Content 5", page);
				Assert.Contains("_header: \"A new rule every round\"", page);
				Assert.Contains("PivotIndex=0", page);

				page = session.Show("tap SlideRightClick", "tap SlideRightClick");
				Assert.Contains("PivotIndex=2", page);
				// After two slides right, the scroll rect must sit at 0.5, compared to two decimal
				// places.
				Assert.Equal(0.5f, CurrentScreen().GetComponentsInChildren<ScrollRect>()[0].horizontalNormalizedPosition, 2);
				Assert.StartsWith("== screen MainMenu", session.Show("tap CloseClick"));
			}
		}

		[Fact]
		public void MoreGamesOpensTheStoreAddresses()
		{
			using (var session = new GameSession())
			{
				session.Run("tap MoreGamesClick", "tap OpenFatalFight", "tap OpenMemoryLimitPremium");
				Assert.Contains("OpenURL: market://details?id=app.fotopalabra", session.Log);
				Assert.Contains("OpenURL: market://details?id=game.memorylimit.premium", session.Log);
				Assert.StartsWith("== screen MainMenu", session.Show("tap CloseClick"));
			}
		}

		[Fact]
		public void ScreensLevelsAdsAndFeedbackReachGoogleAnalyticsAndAnswers()
		{
			using (var session = new GameSession())
			{
				session.Run("tap FeedbackClick", "tap NoClick", "toggle 1", "tap NextClick", "type slow", "tap SendClick", "tap Click yes");
				RoundJobTests.ToGame(session);
				// Toggle 1 in the pause turns on the help that marks fitting cards with "+".
				session.Run("back", "toggle 1", "tap Continue");
				Match fitting;
				// Up to 20 times, the lazy group skips a cell's other fields to reach its "+"
				// label, and that cell's OnClick number is tapped; the loop stops when no marked
				// card is left.
				for (int tap = 0; tap < 20 && (fitting = Regex.Match(session.Run("show"), "OnClick (\\d+)\\s+(?:_\\w+: .*\\s+)*?_tapableLabel: \"\\+\"")).Success; tap++)
				{
					session.Run("tap OnClick " + fitting.Groups[1].Value);
				}
				Assert.Contains("== screen SaveMe", session.Show("tap WatchAdClick"));

				string log = session.Log;
				Assert.Contains("[Answers] content view: name=Post Level type=screen", log);
				Assert.Contains("[GoogleAnalytics] event 1.0.0: Screen Shown / Screen Shown / Post Level", log);
				Assert.Contains("[Answers] level start", log);
				Assert.Contains("[Answers] level end: level= score=", log);
				Assert.Contains("[GoogleAnalytics] event 1.0.0: Game / Game / Level Finished", log);
				Assert.Contains("type=ad id= Show Result=Finished, Screen=Post Level", log);
				Assert.Contains("[GoogleAnalytics] event 1.0.0: Ad / Ad / AdMob FullScreenRewarded Finished", log);
				Assert.Contains("[Answers] share: method=Feedback name=", log);
				Assert.Contains("[GoogleAnalytics] event 1.0.0: Feedback / feedback / ", log);
			}
		}

		[Fact]
		public void LoggedErrorsReachCrashReportsUntilTheFirstException()
		{
			using (var session = new GameSession())
			{
				// Unity's log carries the error, and after 0.1 s both Google Analytics and
				// Crashlytics have recorded it.
				Debug.LogError("jobs error");
				session.Run("wait 0.1");
				Assert.Contains("[GoogleAnalytics] exception 1.0.0: Error: jobs error", session.Log);
				Assert.Contains("[Crashlytics] custom exception: Error: jobs error", session.Log);

				// After the first exception, Analytics still logs it, but Crashlytics gets no
				// custom exception and later errors are no longer reported.
				Debug.LogException(new InvalidOperationException("jobs exception"));
				Debug.LogError("after the exception");
				session.Run("wait 0.1");
				Assert.Contains("[GoogleAnalytics] exception 1.0.0: Exception: InvalidOperationException: jobs exception", session.Log);
				Assert.DoesNotContain("custom exception: Exception", session.Log);
				Assert.DoesNotContain("exception 1.0.0: Error: after the exception", session.Log);
			}
		}

		[Fact]
		public void TickerScrollsAndTakesANewMessageOnceOffScreen()
		{
			using (var session = new GameSession())
			{
				// The ticker is found by its runtime type name, through the current screen's
				// components.
				Component ticker = CurrentScreen().GetComponentsInChildren<MonoBehaviour>().First(b => b.GetType().Name == "Ticker");
				RectTransform text = PrefabBuilder.GetField<TextMeshProUGUI>(ticker, "_text").rectTransform;
				float start = text.anchoredPosition.x;
				session.Player.Step(30);
				// Thirty frames move the text 40 units to the left, within half a unit.
				Assert.Equal(start - 40f, text.anchoredPosition.x, 0.5f);
				bool restarted = false;
				// Up to 300 frames are stepped one at a time; a frame where x grows means the text
				// jumped back to take the next message.
				for (int frame = 0; frame < 30 * 10 && !restarted; frame++)
				{
					float before = text.anchoredPosition.x;
					session.Player.Step(1);
					restarted = text.anchoredPosition.x > before;
				}
				Assert.True(restarted);
			}
		}

		/// <summary>
		/// The screen on top of ScreenManager's stack.
		/// </summary>
		private static Component CurrentScreen()
		{
			// CurrentScreen is a static property, so GetValue takes null; its value's Screen
			// property holds the screen component.
			object element = PrefabBuilder.FindType("LanleLia.UI.ScreenManager").GetProperty("CurrentScreen").GetValue(null);
			return (Component)element.GetType().GetProperty("Screen").GetValue(element);
		}
	}
}
