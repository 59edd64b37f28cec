/*
 * Builds a small configuration from ScriptableObject instances and drives the game's rules through
 * it. Start creates the game and deals a table from a fixed seed, ClearRule clicks every card the
 * current rule accepts, and the tests then check state, score, time, saves and statistics. Other
 * tests build a Table directly, either from seeds or from the hand-set 3 x 3 Layout. Matches and
 * Marks print the cells a rule accepts as rows of "x" and "." joined by "|", top row (y = 0)
 * first. The Engine collection definition makes every class that joins it run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LanleLia.Core;
using LanleLia.Core.Conditions;
using UnityEngine;
using Xunit;

namespace LanleLia.Tests
{
    /// <summary>
    /// Engine state is static: every test class that uses the engine joins this collection.
    /// </summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection
    {
    }

    /// <summary>
    /// The game's rules as PreLevelScreen and GameScreen join them: Game.Create of a
    /// NextRoundStatisticsSavedGame, NextRound, GenerateTable, then TryAct, Update and SaveMe, on a
    /// small configuration of two rounds (click the red cards; then click the blue or the odd ones).
    /// </summary>
    [Collection("Engine")]
    public class GameRulesTests : IDisposable
    {
        /// <summary>
        /// Seed deals the first table; the fallback test deals the second round's table from Seed +
        /// 1.
        /// </summary>
        private const int Seed = 11;

        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "lanlelia-rules-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so the colors and the category
        /// already exist when Icon reads them in the constructor.
        /// </summary>
        private readonly CardColor _red = Named<CardColor>("red");
        private readonly CardColor _blue = Named<CardColor>("blue");
        private readonly CardColor _green = Named<CardColor>("green");
        private readonly CardCategory _furry = Named<CardCategory>("furry");
        private readonly CardIcon _cat;
        private readonly CardIcon _dog;
        private readonly Rule _redRule;
        private readonly GameConfig _config;

        public GameRulesTests()
        {
            EngineHost.Reset();
            Directory.CreateDirectory(_dataPath);
            EngineHost.SetPersistentDataPath(_dataPath);
            GameStatistics.Reset();
            // A fixed seed keeps any draw from the engine's random generator, such as the rule
            // picked for the second round, the same between runs.
            UnityEngine.Random.InitState(5);

            // Only the cat carries the furry category; the category conditions and the 3 x 3
            // layout rely on this difference.
            _cat = Icon("c", _furry);
            _dog = Icon("d");
            _redRule = MakeRule("red", So<IncludesColorCondition>(c => c.Color = _red));
            Rule blueRule = MakeRule("blue", So<IncludesColorCondition>(c => c.Color = _blue));
            Rule oddRule = MakeRule("odd", So<NumberCondition>(c => c.Numbers.AddRange(new[] { 1, 3, 5, 7, 9 })));
            // The second box has no NextRounds, so clearing its round is expected to end the whole
            // game, as the fallback test asserts.
            RoundBox second = So<RoundBox>(b => b.Round = So<Round>(r => r.PossibleRules.AddRange(new[] { blueRule, oddRule })));
            RoundBox first = So<RoundBox>(b =>
            {
                b.Round = So<Round>(r =>
                {
                    r.PossibleRules.Add(_redRule);
                    r.NewIcons.AddRange(new[] { _cat, _dog });
                });
                b.NextRounds.Add(second);
            });

            _config = So<GameConfig>(c =>
            {
                c.InitialRounds = new List<RoundBox> { first };
                c.RandomRounds = new List<RandomRoundBox>();
                // A cap of 25 with a round time of 20 leaves 5 seconds of room; bonus time beyond
                // it is turned into score in the tests below.
                c.MaxRoundDuration = 25;
                // Ads from round 1 on with one round between them leave an ad available on the
                // first round.
                c.MinAdRound = 1;
                c.RoundsBetweenAds = 1;
                c.Difficulities = new List<GameConfig.Difficulity> { new GameConfig.Difficulity { RoundTime = 20, MaxErrors = 2, ScoreMultiplier = 1 } };
                c.TableSizes = new List<GameConfig.TableSize> { new GameConfig.TableSize { Width = 4, Height = 4 } };
                // Wasting 10 seconds or less gives nothing, while wasting none adds 4 seconds and
                // 2 points and marks the round quick.
                c.TimeBonuses = new List<GameConfig.TimeBonus>
                {
                    new GameConfig.TimeBonus { MaxWastedTime = 10 },
                    new GameConfig.TimeBonus { MaxWastedTime = 0, TimeAdd = 4, ScoreAdd = 2, IsQuick = true }
                };
                // One error gives nothing, while no errors add 10 seconds and 3 points and mark
                // the round accurate.
                c.ErrorBonuses = new List<GameConfig.ErrorBonus>
                {
                    new GameConfig.ErrorBonus { MaxErrors = 1 },
                    new GameConfig.ErrorBonus { MaxErrors = 0, TimeAdd = 10, ScoreAdd = 3, IsAccurate = true }
                };
            });
        }

        public void Dispose()
        {
            Game.Current?.Destroy();
            EngineHost.Reset();
            Directory.Delete(_dataPath, true);
        }

        [Fact]
        public void RoundIsWonByRemovingTheMatchingCards_WithBonusesAndExcessTimeTurnedToScore()
        {
            Game game = Start();
            int red = game.Table.Cards.Count(c => c.Color == _red);
            Assert.Equal(GameState.Playing, game.State);
            Assert.Contains(game.Table.Cards, c => c.Color != _red);

            ClearRule(game);

            Assert.Equal(GameState.WonRound, game.State);
            Assert.DoesNotContain(game.Table.Cards, c => c.Color == _red);
            // Once the round is won, further acts are ignored rather than counted.
            Assert.Equal(GameActResult.NoAction, game.TryAct(PlayerAction.Click, 0, 0));
            // One point per card and round index 1, error bonus 3 and quick bonus 2; the bonus time
            // 10 + 4 over the cap of 25 - 20 turns 9 seconds into 9 * 5 points.
            Assert.Equal(red + 1 + 3 + 2 + 45, (int)game.Score);
            // Only the 5 seconds that fit under the cap of 25 stay as bonus time.
            Assert.Equal(5f, game.BonusTime);

            game.NextRound();
            // The next round starts with round time 20 plus the kept bonus 5, exactly the cap.
            Assert.Equal(25f, (float)game.TimeRemaining);
            Assert.Equal(1, (int)game.QuickRounds);
            Assert.Equal(1, (int)game.AccurateRounds);
        }

        [Fact]
        public void ErrorsUpToMaxErrorsLoseTheRound()
        {
            Game game = Start();
            Card miss = game.Table.Cards.First(c => c.Color != _red);
            Card hit = game.Table.Cards.First(c => c.Color == _red);

            // Shake is not the red rule's action, so it is ignored and not counted as an error.
            Assert.Equal(GameActResult.NoAction, game.TryAct(PlayerAction.Shake));
            // With MaxErrors 2, the first miss keeps the round on and the second one loses it.
            Assert.Equal(GameActResult.Failure, game.TryAct(PlayerAction.Click, miss.X, miss.Y));
            Assert.Equal(GameState.Playing, game.State);
            Assert.Equal(GameActResult.Failure, game.TryAct(PlayerAction.Click, miss.X, miss.Y));

            Assert.Equal(GameState.LostByAction, game.State);
            Assert.True(game.IsOver);
            Assert.Equal(GameActResult.NoAction, game.TryAct(PlayerAction.Click, hit.X, hit.Y));
        }

        [Fact]
        public void TimeRunningOutLosesTheRoundAndDropsTheSave()
        {
            Game game = Start();
            // Before any act, the clock is expected to stand still: Update returns false and the
            // time stays at the round time of 20.
            Assert.False(game.Update(5));
            Assert.Equal(20f, (float)game.TimeRemaining);

            Card miss = game.Table.Cards.First(c => c.Color != _red);
            game.TryAct(PlayerAction.Click, miss.X, miss.Y);
            SavedGame.Current.SaveState();
            Assert.True(SavedGame.ProgressSaved);
            // After the first act the clock runs: 20 - 19.5 leaves 0.5 seconds, so the round is
            // still on and Update returns true.
            Assert.True(game.Update(19.5f));
            Assert.Equal(GameState.Playing, game.State);
            game.Update(1);

            Assert.Equal(GameState.LostByTime, game.State);
            // The second that goes past zero is clamped, not kept as negative time.
            Assert.Equal(0f, (float)game.TimeRemaining);
            // The progress saved after the miss is dropped once the round is lost.
            Assert.False(SavedGame.ProgressSaved);
        }

        [Fact]
        public void RoundFallsBackToTheOlderRuleOnceTheNewestHasNoMatch()
        {
            Game game = Start();
            ClearRule(game);
            // The look-ahead game has already drawn the rule the next round gets.
            string predicted = NextRoundStatisticsSavedGame.Current.NextRule.name;

            game.NextRound();
            // The second round gets its own table from Seed + 1.
            game.GenerateTable(Seed + 1);
            Assert.Equal(predicted, game.Rule.name);
            // Red from the first round plus the predicted rule of the second.
            Assert.Equal(2, game.Rules.Count);
            // Clearing the newest rule does not end the round: play falls back to index 0, the red
            // rule, on the same table.
            ClearRule(game);

            Assert.Equal(GameState.Playing, game.State);
            Assert.Equal(0, (int)game.RuleIndex);
            Assert.Equal("red", game.Table.Rule.name);
            ClearRule(game);
            Assert.Equal(GameState.WonWholeGame, game.State);
        }

        [Fact]
        public void SaveMeResumesALostRoundOrAddsTimeWhilePlaying_TheRoundIsRecordedOnce()
        {
            Game game = Start();
            Card miss = game.Table.Cards.First(c => c.Color != _red);
            game.TryAct(PlayerAction.Click, miss.X, miss.Y);
            // 30 seconds after the first act is more than the 20 remaining, so time runs out.
            game.Update(30);
            Assert.Equal(GameState.LostByTime, game.State);

            game.SaveMe();
            Assert.Equal(GameState.Playing, game.State);
            Assert.Equal(20f, (float)game.TimeRemaining);
            // After SaveMe the test expects one extra allowed error on top of 2, with the error
            // count reset to 0.
            Assert.Equal(3, (int)game.MaxErrors);
            Assert.Equal(0, (int)game.RoundErrorsMade);
            // After one SaveMe no further ad is expected to be offered.
            Assert.False(game.CanWatchAd);

            ClearRule(game);
            int roundScore = game.RoundScoreIncrease;
            game.NextRound();
            // The bonus try from the ad carries into the next round's limit.
            Assert.Equal(3, (int)game.MaxErrors);
            int score = game.Score;
            // Called while playing, SaveMe adds 15 seconds: 20 + 5 + 15 = 40, which is 15 over the
            // cap of 25, so those 15 seconds become 15 * 5 = 75 points.
            game.SaveMe();
            // Ad time 15 on top of the bonus 5 and round time 20 goes over the cap of 25 by 15 seconds.
            Assert.Equal(score + 15 * 5, (int)game.Score);
            Assert.Equal(25f, (float)game.TimeRemaining);
            // Only the first round was completed, and it is recorded once despite being lost and
            // resumed before it was won.
            GameStatistics.EndGame("lost");
            Assert.Equal(new long[] { roundScore }, GameStatistics.GetLastGame().RoundInfos.Select(r => r.Score));
        }

        [Fact]
        public void SavedGameIsReplayedToTheSameState()
        {
            Game game = Start();
            Card miss = game.Table.Cards.First(c => c.Color != _red);
            // A miss and 11.5 seconds of play leave non-default errors, time and score in the
            // save.
            game.TryAct(PlayerAction.Click, miss.X, miss.Y);
            game.Update(11.5f);
            ClearRule(game);
            // As PostLevelScreen saves, between rounds.
            game.NextRound();
            SavedGame.Current.SaveState();
            // Describe and the save text are taken before Destroy so they can be compared with
            // what the re-created game rebuilds.
            string state = Describe(game);
            string save = SavedGame.Current.GenerateGameSave();
            game.Destroy();

            // With progress saved, Create is expected to replay the save rather than start a new
            // game.
            Game.Create<NextRoundStatisticsSavedGame>(_config.InitialRounds, _config);

            Assert.Equal(state, Describe(Game.Current));
            Assert.Equal(save, SavedGame.Current.GenerateGameSave());
        }

        [Fact]
        public void TableGenerateGivesTheSameBoardForTheSameSeed()
        {
            var icons = new List<GenerationIconInfo> { Info(_cat), Info(_dog) };
            // Green is not among the icons' unlocked colors, so a green dog numbered 7 can only
            // come from a forced set.
            var forced = new Rule.SingleCardSet { Icons = new List<CardIcon> { _dog }, Colors = new List<CardColor> { _green }, Numbers = new List<int> { 7 } };
            var sets = new List<List<Rule.SingleCardSet>> { new List<Rule.SingleCardSet> { forced }, new List<Rule.SingleCardSet> { forced } };

            Table table = Table.Generate(42, 4, 4, icons, sets, 0, 0);

            Assert.Equal(Board(table), Board(Table.Generate(42, 4, 4, icons, sets, 0, 0)));
            Assert.NotEqual(Board(table), Board(Table.Generate(43, 4, 4, icons, sets, 0, 0)));
            // Two sets, each forcing that card, so exactly two such cards are expected.
            Assert.Equal(2, table.Cards.Count(c => c.Color == _green && c.Icon == _dog && c.Number == 7));
        }

        [Fact]
        public void ConditionsPickTheMatchingCards()
        {
            Table t = Layout();
            Assert.Equal("x.x|.x.|x.x", Matches(t, So<IncludesColorCondition>(c => c.Color = _red)));
            Assert.Equal(".x.|x.x|.x.", Matches(t, So<NotCondition>(c => c.Condition = So<IncludesColorCondition>(i => i.Color = _red))));
            // Row 2 marks the middle row (y = 1), so row numbers count from 1.
            Assert.Equal("...|.x.|...", Matches(t, So<RowCondition>(c => c.Rows.Add(2)), So<IncludesColorCondition>(c => c.Color = _red)));
            // Position X = 1, Y = 3 marks the cell at x = 0, y = 2, so positions also count from
            // 1.
            Assert.Equal("...|...|x..", Matches(t, So<PositionCondition>(c => c.Positions.Add(new PositionCondition.Position { X = 1, Y = 3 }))));
            Assert.Equal("xx.|.x.|x..", Matches(t, So<IncludesCategoryCondition>(c => c.IncludedCategory = _furry)));
            Assert.Equal("..x|x.x|.xx", Matches(t, So<ExcludesCategoryCondition>(c => c.ExcludedCategory = _furry)));
            // Only cats with a cat directly above, below, left or right match: cr7 touches cr5
            // only diagonally, so diagonal cells are not counted.
            Assert.Equal("xx.|.x.|...", Matches(t, So<NearWithSameCategoryCondition>(c => c.Category = _furry)));
            Assert.Equal("xxx|xxx|.x.", Matches(t, So<NearWithSpecificCategoryCondition>(c => c.NearCategory = _furry)));
            // The non-red cards are numbered 2, 4, 6 and 8, so the lowest, 2 at (1, 0), is marked.
            Assert.Equal(".x.|...|...", Matches(t, So<LowerNumberCondition>(), So<ExcludesColorCondition>(c => c.Color = _red)));
            // The highest blue card; once it is removed, the next highest.
            Assert.Equal("...|...|.x.", Matches(t, So<HigherNumberCondition>(), So<IncludesColorCondition>(c => c.Color = _blue)));
            // Clicking removes db8 at x = 1, y = 2; the highest remaining blue card is db6 at (2,
            // 1).
            Assert.Equal(GameActResult.Success, t.TryAct(PlayerAction.Click, out _, 1, 2));
            Assert.Equal("...|..x|...", Marks(t));
        }

        [Fact]
        public void FiltersTestTheCellsAroundTheCard()
        {
            Table t = Layout();
            // Only dr9 has a number greater than every neighbour: 9 against 6 and 8.
            Assert.Equal("...|...|..x", Matches(t, (So<CompareWithMyNumberCondition>(c => c.MyNumberGreater = true), Filter("NeighbourFiler", CardFilter.CardFilterMode.AllNoneEmpty))));
            Assert.Equal("x.x|.x.|x.x", Matches(t, (So<IncludesColorCondition>(c => c.Color = _blue), Filter("NeighbourFiler", CardFilter.CardFilterMode.OneNotEmpty))));
            Assert.Equal("xxx|x.x|xxx", Matches(t, (So<IncludesColorCondition>(c => c.Color = _red), Filter("NeighbourFiler", CardFilter.CardFilterMode.OneOrEmpty))));
            // Only card 1 is lower than every other card on the board.
            Assert.Equal("x..|...|...", Matches(t, (So<CompareWithMyNumberCondition>(c => c.MyNumberLesser = true), Filter("OthersCardFilter", CardFilter.CardFilterMode.AllOrEmpty))));
            // Or hands its children the card under test and the card the filter looks around.
            Assert.Equal(".x.|x.x|.xx", Matches(t, (So<OrCondition>(c => c.Conditions = new List<Condition>
            {
                So<CompareWithMyNumberCondition>(n => n.MyNumberGreater = true), So<IncludesColorCondition>(n => n.Color = _red)
            }), Filter("NeighbourFiler", CardFilter.CardFilterMode.AllNoneEmpty))));
            Condition redCorners = So<IncludesColorCondition>(c => c.Color = _red);
            // The four corners (cr1, dr3, cr7, dr9) are all red, so every card passes.
            Assert.Equal("xxx|xxx|xxx", Matches(t, (redCorners, Filter("CornerCardFilter", CardFilter.CardFilterMode.AllNoneEmpty))));

            // An empty corner fails "all, none empty" but not "all or empty".
            t.TryAct(PlayerAction.Click, out _, 0, 0, true);
            Assert.Equal("...|...|...", Marks(t));
            Assert.Equal(".xx|xxx|xxx", Matches(t, (redCorners, Filter("CornerCardFilter", CardFilter.CardFilterMode.AllOrEmpty))));
        }

        [Fact]
        public void StatisticsKeepTheLastTheBestGameAndTheGameWithTheBestRound()
        {
            Game game = Start();
            ClearRule(game);
            int firstScore = game.RoundScoreIncrease;
            GameStatistics.EndGame(game.RuleLoseTextKey);
            // Four games are played: game 0 (one round scoring firstScore), game 1 (two rounds of
            // firstScore - 1), game 2 (scoring 1) and game 3 (scoring 2).
            PlayGame(firstScore - 1, firstScore - 1);
            PlayGame(1);
            PlayGame(2);

            // Read back from the prefs.
            FieldInfo gameInfos = typeof(GameStatistics).GetField("_gameInfos", BindingFlags.NonPublic | BindingFlags.Static);
            gameInfos.SetValue(null, null);

            // Game 0 keeps the best single round, game 1 has the best total as long as firstScore
            // is above 2, and game 3 is the last. Game 2 is none of these and is the one not kept,
            // which gives 0, 1, 3.
            Assert.Equal(firstScore, GameStatistics.GetBestRound().Score);
            Assert.Equal(1, GameStatistics.GetBestGame().GameIndex);
            Assert.Equal(3, GameStatistics.GetLastGame().GameIndex);
            Assert.Equal(new[] { 0, 1, 3 }, ((List<GameStatistics.GameInfo>)gameInfos.GetValue(null)).Select(g => g.GameIndex));
        }

        private static void PlayGame(params int[] roundScores)
        {
            GameStatistics.StartGame();
            foreach (int score in roundScores)
            {
                // Only the score varies between calls; the other arguments are the same for every
                // round.
                GameStatistics.RoundComplete(score, 10, false, false, 1, 0, "rule");
            }
            GameStatistics.EndGame("lost");
        }

        /// <summary>
        /// As PreLevelScreen starts a game and its Start button makes the table.
        /// </summary>
        private Game Start()
        {
            Game.Create<NextRoundStatisticsSavedGame>(_config.InitialRounds, _config);
            if (Game.Current.Rules.Count == 0)
            {
                Game.Current.NextRound();
            }
            Game.Current.GenerateTable(Seed);
            return Game.Current;
        }

        /// <summary>
        /// Clicks every card the current rule matches, as the player does.
        /// </summary>
        private static void ClearRule(Game game)
        {
            // The matching cards are copied with ToList before any click, so removing cards does
            // not change the sequence being walked.
            foreach (Card card in game.Table.Cards.Where(c => game.Table.Rule.IsSatisfying(c)).ToList())
            {
                Assert.Equal(GameActResult.Success, game.TryAct(PlayerAction.Click, card.X, card.Y));
            }
        }

        private static string Describe(Game g)
        {
            // The values that a replayed save must reproduce exactly, including the names of the
            // drawn rules.
            return $"{g.Score} {g.TimeRemaining} {g.BonusTime} {g.RoundIndex} {g.MaxErrors} {g.TotalErrorsMade} {g.TotalCorrectActions} {string.Join(",", g.Rules.Select(r => r.name))}";
        }

        private static string Board(Table t)
        {
            // Empty cells print "- "; the others print icon, color and number, so two boards match
            // only if every cell agrees.
            return string.Join("|", Enumerable.Range(0, t.Height).Select(y => string.Concat(Enumerable.Range(0, t.Width).Select(x => t[x, y] == null ? "- " : $"{t[x, y].Icon.name}{t[x, y].Color.name}{t[x, y].Number} "))));
        }

        /// <summary>
        /// A 3 x 3 board, rows from y = 0 (c/d = cat/dog, r/b = red/blue, number):
        /// cr1 cb2 dr3 / db4 cr5 db6 / cr7 db8 dr9.
        /// </summary>
        private Table Layout()
        {
            // The generated cards only supply a 3 x 3 table; every cell is overwritten by the loop
            // below.
            Table table = Table.Generate(0, 3, 3, new List<GenerationIconInfo> { Info(_cat) }, new List<List<Rule.SingleCardSet>>(), 0, 0);
            string[] cells = "cr1 cb2 dr3 db4 cr5 db6 cr7 db8 dr9".Split(' ');
            for (var i = 0; i < cells.Length; i++)
            {
                // i % 3 gives x and i / 3 gives y, so i = 5 sets (2, 1) to db6.
                Card card = table[i % 3, i / 3];
                card.Icon = cells[i][0] == 'c' ? _cat : _dog;
                card.Color = cells[i][1] == 'r' ? _red : _blue;
                // Subtracting '0' turns the digit character into its number.
                card.Number = cells[i][2] - '0';
            }
            return table;
        }

        private string Matches(Table t, params Condition[] conditions)
        {
            // Each condition is paired with a null filter, so only the card itself is tested.
            return Matches(t, conditions.Select(c => (c, (CardFilter)null)).ToArray());
        }

        private string Matches(Table t, params (Condition, CardFilter)[] pairs)
        {
            var index = -1;
            // The rule is set on the table directly, so Marks can evaluate it without a game.
            t.Rule = MakeRule("test", pairs).Instantiate(ref index);
            return Marks(t);
        }

        /// <summary>
        /// Rows of "x" for the cards the table's rule matches.
        /// </summary>
        private static string Marks(Table t)
        {
            // Removed cells are null and are still passed to IsSatisfying; the tests expect them
            // to print ".".
            return string.Join("|", Enumerable.Range(0, t.Height).Select(y => string.Concat(Enumerable.Range(0, t.Width).Select(x => t.Rule.IsSatisfying(t[x, y]) ? "x" : "."))));
        }

        private static Rule MakeRule(string name, Condition condition)
        {
            return MakeRule(name, (condition, null));
        }

        /// <summary>
        /// A click rule with the given conditions and filters, set as its asset would set them.
        /// </summary>
        private static Rule MakeRule(string name, params (Condition Condition, CardFilter Filter)[] pairs)
        {
            Rule rule = Named<Rule>(name);
            // The conditions are written into a private field by reflection; if that field is not
            // found, GetField returns null and this call throws.
            typeof(Rule).GetField("_specialConditions", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(rule, pairs.Select(p => new Rule.ConditionFilterPair { Condition = p.Condition, Filter = p.Filter }).ToList());
            return rule;
        }

        private static CardFilter Filter(string type, CardFilter.CardFilterMode mode)
        {
            // The filter type is looked up by name in CardFilter's assembly; an unknown name makes
            // GetType return null and creating the instance fails.
            var filter = (CardFilter)ScriptableObject.CreateInstance(typeof(CardFilter).Assembly.GetType("LanleLia.Core.Conditions." + type));
            filter.FilterMode = mode;
            return filter;
        }

        private CardIcon Icon(string name, params CardCategory[] categories)
        {
            return So<CardIcon>(i =>
            {
                i.name = name;
                i.Categories.AddRange(categories);
                // Every icon unlocks only red and blue, and Info hands on just these colors for
                // generation.
                i.ColorUnlocks.Add(new CardIcon.ColorUnlock { Color = _red });
                i.ColorUnlocks.Add(new CardIcon.ColorUnlock { Color = _blue });
            });
        }

        private static GenerationIconInfo Info(CardIcon icon)
        {
            // Numbers 1 to 9, the same range the layout's digits use.
            return new GenerationIconInfo { Icon = icon, Colors = icon.ColorUnlocks.Select(u => u.Color).ToList(), Numbers = Enumerable.Range(1, 9).ToList() };
        }

        private static T Named<T>(string name) where T : ScriptableObject
        {
            return So<T>(o => o.name = name);
        }

        private static T So<T>(Action<T> set = null) where T : ScriptableObject
        {
            T instance = ScriptableObject.CreateInstance<T>();
            // Optional setup runs on the new instance before it is returned.
            set?.Invoke(instance);
            return instance;
        }
    }
}
