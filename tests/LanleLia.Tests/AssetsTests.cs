/*
 * Loads the shipped GameConfig and a real TableGenerator component, then drives games the way the
 * screens do. Start creates a game and deals its first table. GenerateTable steps engine frames
 * until the generator finds a seed. Play acts on the first card the current rule accepts until the
 * round ends. The constructor and Dispose reset the shared engine host, the statistics and a
 * per-instance temporary data folder, so each test starts from a fixed random seed. The
 * localization test gathers keys from literals and from a walk of the configured round graph, then
 * checks every known language for them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LanleLia.Core;
using LanleLia.UI;
using UnityEngine;
using Xunit;
using ZentaRia.Localization;
using ZentaRia.Utility;

namespace LanleLia.Tests
{
    /// <summary>
    /// The shipped data in 002_LanleLia/Resources: a game made from GameConfig as PreLevelScreen
    /// makes it, with the seeds of the real TableGenerator, played to its end; the localization
    /// keys that the code and the data name; the language fallback; the random round.
    /// </summary>
    [Collection("Engine")]
    public class AssetsTests : IDisposable
    {
        /// <summary>
        /// The keys the code names as literals (Localization.Get/GetSafe, ShowPopup, the feedback
        /// issues, the first how-to-play page).
        /// </summary>
        private const string CodeKeys =
            "rule generating follow_rule seconds_short select_issue language_name good_localization key_not_found " +
            "leaderboard_player leaderboard_you options_on options_off premium_timed_offer facebook vkontakte " +
            "results_stage correct_moves mistakes share_text shared_successfully sharing_failed difficulity_increased " +
            "thank_you_for_feedback really_quit continue_previous_game popup_win premium_purchased purchase_failed " +
            "facebook_login_failed incorrect_name issue_not_selected social_login_succeeded social_login_failed " +
            "issue_crashes issue_freezes issue_performance issue_gameplay issue_ui issue_visual_bugs issue_sound " +
            "issue_text issue_other how_to_play_content_1 how_to_play_header_1";

        /// <summary>
        /// The keys whose text is given to string.Format with one argument.
        /// </summary>
        private static readonly string[] FormatKeys = { "premium_timed_offer", "social_login_succeeded", "social_login_failed" };

        /// <summary>
        /// A unique temp folder per test instance becomes the persistent data path, so saves and
        /// prefs of one test cannot reach another; Dispose deletes it recursively.
        /// </summary>
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "lanlelia-assets-" + Guid.NewGuid().ToString("N"));
        private readonly GameConfig _config;
        private readonly TableGenerator _generator;

        public AssetsTests()
        {
            // Engine state is static and shared by every class in the Engine collection, so it is
            // reset before this test sets its own data path.
            EngineHost.Reset();
            Directory.CreateDirectory(_dataPath);
            EngineHost.SetPersistentDataPath(_dataPath);
            GameStatistics.Reset();
            // A fixed seed makes draws from the engine's random generator repeat between runs, so
            // round counts and chosen rules come out the same each time.
            UnityEngine.Random.InitState(3);
            // Resources.Load returns null when no asset of that name and type exists, so a missing
            // asset shows up later as a NullReferenceException.
            _config = Resources.Load<GameConfig>("GameConfig");
            // The generator lives as a component on a new GameObject; the EngineHost.Step calls in
            // GenerateTable are what advance its search.
            _generator = new GameObject("TableGenerator").AddComponent<TableGenerator>();
        }

        public void Dispose()
        {
            // Null-conditional, since a test can fail before any game is created.
            Game.Current?.Destroy();
            EngineHost.Reset();
            Directory.Delete(_dataPath, true);
        }

        /// <summary>
        /// The loop has no counter of its own: a round that is not won fails the WonRound
        /// assertion, and that ends the test.
        /// </summary>
        [Fact]
        public void ShippedGameIsWonRoundByRoundThroughBothDifficulties()
        {
            Game game = Start();
            var rounds = 1;
            while (true)
            {
                Play(game);
                if (game.State == GameState.WonWholeGame)
                {
                    break;
                }
                Assert.Equal(GameState.WonRound, game.State);

                // As PostLevelScreen, then PreLevelScreen and its Start button.
                string predicted = NextRoundStatisticsSavedGame.Current.NextRule.name;
                // The rule is read before NextRound, so the assertion after the call checks that
                // the rule drawn ahead is the one the new round actually gets.
                game.NextRound();
                SavedGame.Current.SaveState();
                rounds++;
                Assert.Equal(predicted, game.Rule.name);
                // DifficultyIncreased must be true exactly on the round whose index within its
                // difficulty is 1, and false on every other round.
                Assert.Equal(game.CurrentDifficulityRoundIndex == 1, game.DifficultyIncreased);
                Assert.NotEmpty(game.Rule.PreLevelIcon.CharacterSounds);
                // Not fresh: the search that the previous table restarted keeps running into this
                // round.
                GenerateTable(game);
            }

            // Winning the whole game requires reaching the last difficulty; with two entries in
            // Difficulities that index is 1.
            Assert.Equal(_config.Difficulities.Count - 1, (int)game.DifficulityIndex);
            // The count includes the first round, which is played before the loop increments it.
            Assert.InRange(rounds, 4, 10);
            Assert.Equal(_config.WonWholeGameTextKey, game.RuleLoseTextKey);
        }

        /// <summary>
        /// Single throws unless the shipped data holds exactly one random round box, so the test
        /// also pins that count.
        /// </summary>
        [Fact]
        public void TheRandomRoundIsDrawnFromItsMinRoundIndexOn()
        {
            RandomRoundBox box = _config.RandomRounds.Single();
            // The game is created without Start, so the ref overload of NextRound can be called
            // directly and its chosen indices read back.
            Game.Create<NextRoundStatisticsSavedGame>(_config.InitialRounds, _config);
            Game game = Game.Current;
            int round = -1, rule = -1, description = -1, randomRound = 0;
            // Inputs of -1 for round, rule and description and 0 for randomRound; on return, round
            // holds the index into InitialRounds that the next assertion uses.
            game.NextRound(ref round, ref rule, ref description, ref randomRound);
            // Round 1 is below MinRoundIndex: the box's own round is kept.
            Assert.Same(_config.InitialRounds[round].Round, game.Round);
            // Fresh, since no search has run for this game yet.
            GenerateTable(game, true);
            Play(game);
            Assert.Equal(GameState.WonRound, game.State);

            // The same inputs as the first call, so the second draw is not tied to the first
            // round's choices.
            round = rule = description = -1;
            randomRound = 0;
            game.NextRound(ref round, ref rule, ref description, ref randomRound);

            // By now the round index has reached MinRoundIndex, so the round must come from the
            // random box and its possible rules must match that box's first round.
            Assert.True(game.RoundIndex >= box.MinRoundIndex);
            Assert.Equal(box.Rounds[0].PossibleRules.Select(r => r.name), game.Round.PossibleRules.Select(r => r.name));
            Assert.Contains(game.Rule.name, box.Rounds[0].PossibleRules.Select(r => r.name));
            GenerateTable(game, true);
            Play(game);
            Assert.Equal(GameState.WonRound, game.State);
        }

        [Fact]
        public void EveryKeyTheCodeAndTheDataNameExistsInEachLanguage()
        {
            var boxes = new List<RoundBox>(_config.InitialRounds);
            // The loop bound is re-read as the list grows, so boxes added during the walk are
            // visited too; Except(boxes) adds each box only once, so the walk ends even if
            // NextRounds links back.
            for (var i = 0; i < boxes.Count; i++)
            {
                boxes.AddRange(boxes[i].NextRounds.Except(boxes));
            }
            List<Round> rounds = boxes.Select(b => b.Round).Concat(_config.RandomRounds.SelectMany(b => b.Rounds)).ToList();
            List<Rule> rules = rounds.SelectMany(r => r.PossibleRules).Distinct().ToList();
            var icons = rounds.SelectMany(r => r.NewIcons).Distinct().ToList();
            // The same growing-list walk follows icon replacements, collecting every icon that can
            // appear on a table.
            for (var i = 0; i < icons.Count; i++)
            {
                icons.AddRange(icons[i].IconReplacements.Select(r => r.Replacement).Except(icons));
            }
            // The verb of each description's lose key; every verb pairs with every icon below.
            List<string> verbs = rules.SelectMany(r => r.Descriptions).Select(d => Rule.GetLoseActionName(d.LoseKey)).Distinct().ToList();

            // Lose keys are built as "lose_" + icon name + "_" + verb; an icon named "c" with verb
            // "v" needs the key "lose_c_v".
            List<string> keys = CodeKeys.Split(' ')
                .Append(_config.WonWholeGameTextKey)
                .Concat(_config.TimeBonuses.Select(b => b.NameKey))
                .Concat(_config.ErrorBonuses.Select(b => b.NameKey))
                .Concat(rules.Select(r => r.DepartmentNoticeKey))
                .Concat(rules.SelectMany(r => r.Descriptions).SelectMany(d => new[] { d.DescriptionKey, d.LoseKey }))
                .Concat(icons.SelectMany(i => verbs.Select(v => "lose_" + i.name + "_" + v)))
                .ToList();

            Assert.Contains("English", Localization.KnownLanguages);
            foreach (string language in Localization.KnownLanguages)
            {
                Dictionary<string, string> texts = Localization.GetDictionary(language);
                // Each missing key is projected to "language: key", so the failure message lists
                // the key together with its language.
                Assert.Empty(keys.Where(k => !texts.ContainsKey(k)).Select(k => language + ": " + k));
                // Every language must hold exactly as many entries as Localization.Keys, neither
                // more nor fewer.
                Assert.Equal(Localization.Keys.Length, texts.Count);
                Assert.True(Localization.IsGoodLanguage(language));
                Assert.True(texts["language_name"].Length >= 3);
                Assert.Contains(texts.Keys, k => k.StartsWith("ticker_"));
                Assert.Equal(texts.Keys.Count(k => k.StartsWith("how_to_play_content_")), texts.Keys.Count(k => k.StartsWith("how_to_play_header_")));
                // Formatting with "#" shows the text places its one argument; a placeholder above
                // {0} makes string.Format throw FormatException.
                Assert.All(FormatKeys, k => Assert.Contains("#", string.Format(texts[k], "#")));
            }
        }

        [Fact]
        public void AnUnknownOrUnfitLanguageFallsBackToTheDeviceLanguageOrEnglish()
        {
            Localization.Language = "Russian";
            Assert.Equal("Russian", Localization.Language);

            // Unknown: the device language, English in the stand-in.
            Localization.Language = "Klingon";
            Assert.Equal("English", Localization.Language);
            // The language chosen by the fallback is also persisted in the encrypted prefs under
            // "Language".
            Assert.Equal("English", EncryptedPlayerPrefs.GetObject("Language", string.Empty));
            // A missing key comes back from Get as the key itself, while GetSafe returns the
            // localized key_not_found text.
            Assert.Equal(Localization.Get("key_not_found"), Localization.GetSafe("no_such_key"));
            Assert.Equal("no_such_key", Localization.Get("no_such_key"));

            Dictionary<string, string> russian = Localization.GetDictionary("Russian");
            // This relies on GetDictionary handing out the dictionary that Localization itself
            // reads, so marking it unfit here changes what the setter sees.
            russian["good_localization"] = "false";
            try
            {
                Localization.Language = "Russian";
                Assert.Equal("English", Localization.Language);
            }
            finally
            {
                // Restored in finally because the dictionary is shared static state and later
                // tests would otherwise find Russian unfit.
                russian["good_localization"] = "true";
            }
        }

        /// <summary>
        /// As PreLevelScreen.OnEnable makes a new game and its Start button makes the first table.
        /// </summary>
        private Game Start()
        {
            Game.Create<NextRoundStatisticsSavedGame>(_config.InitialRounds, _config);
            // When Create leaves no rules, NextRound is called to pick the first round before any
            // table is dealt.
            if (Game.Current.Rules.Count == 0)
            {
                Game.Current.NextRound();
            }
            Assert.Equal(GameState.Playing, Game.Current.State);
            GenerateTable(Game.Current, true);
            return Game.Current;
        }

        /// <summary>
        /// Runs frames until the generator has a seed with enough matches, makes the table from it
        /// and restarts the search for the next round, as PreLevelScreen.StartGameCoroutine. A
        /// fresh search is for the current round (as on a new game), else the search started at
        /// the previous table goes on.
        /// </summary>
        private void GenerateTable(Game game, bool fresh = false)
        {
            if (fresh)
            {
                _generator.Restart(false);
            }
            // The 300-frame cap stops a search that never succeeds from hanging the run; the
            // assertion after it names the rule that got no table.
            for (var frame = 0; frame < 300 && !_generator.BestSeedFound; frame++)
            {
                EngineHost.Step();
            }
            Assert.True(_generator.BestSeedFound, "no table for " + game.Rule.name);
            game.GenerateTable(_generator.BestSeed);
            // Restarting right after dealing begins the search for the next round, which the next
            // non-fresh call continues.
            _generator.Restart(true);
        }

        /// <summary>
        /// Does what the current rule asks until the round ends, as the player does.
        /// </summary>
        private static void Play(Game game)
        {
            // The cap of 200 acts stops a round that never ends from looping forever.
            for (var i = 0; i < 200 && game.State == GameState.Playing; i++)
            {
                Rule rule = game.Table.Rule;
                // First throws if the round is still on but no card satisfies the rule.
                Card card = game.Table.Cards.First(rule.IsSatisfying);
                // Click rules need the card's coordinates; every other action is tried without a
                // position.
                Assert.Equal(GameActResult.Success, rule.Action == PlayerAction.Click ? game.TryAct(PlayerAction.Click, card.X, card.Y) : game.TryAct(rule.Action));
            }
        }
    }
}
