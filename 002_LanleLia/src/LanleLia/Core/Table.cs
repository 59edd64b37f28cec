/*
 * Holds a Width×Height grid of nullable cards built from a seed, with a Rule that decides which
 * cards match. TryAct applies one player action. A click removes or transforms the clicked card,
 * then lets other cards change icon at random or jump to empty cells. A non-click action equal to
 * the rule's action removes every matching card. _modifiedCells and _turnChangedCards mark what
 * has changed in the current turn, so later steps of that turn skip it. One System.Random, seeded
 * in Generate, drives both the layout and every later random choice, so the same seed and the same
 * actions give the same results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleLia.Common;
using JetBrains.Annotations;
using ZentaRia.Utility;

namespace LanleLia.Core
{
	/// <summary>
	/// One icon the generator may place, with the colors and numbers it may take. RoundsPlayed is
	/// compared against unlock thresholds for replacements, colors and jumps.
	/// </summary>
	public class GenerationIconInfo
	{
		public CardIcon Icon;
		public List<CardColor> Colors;
		public List<int> Numbers;
		public int RoundsPlayed;
	}

	public class Table
	{
		public delegate void CardMovedDelegate(int prevX, int prevY, int newX, int newY, Card card);
		public delegate void CardRemovedDelegate(int x, int y, Card card);
		public delegate void CardReplacedDelegate(int x, int y, Card card, CardIcon prevIcon, CardIcon newIcon);

		private Rule _rule;
		private float _randomReplacementChance;
		private float _jumpChance;

		/// <summary>
		/// Cells touched in the current TryAct. Cleared at the start of each call, then the clicked
		/// cell is marked first.
		/// </summary>
		private bool[,] _modifiedCells;
		private List<Card> _turnChangedCards = new List<Card>();
		/// <summary>
		/// Rounds played per icon. An icon missing from this map counts as 0.
		/// </summary>
		private Dictionary<CardIcon, int> _iconRoundsPlayed;

		public int Width { get; private set; }
		public int Height { get; private set; }

		public event CardMovedDelegate CardMoved;
		public event CardRemovedDelegate CardRemoved;
		public event CardReplacedDelegate CardReplaced;

		public Rule Rule
		{
			get { return _rule; }
			set
			{
				_rule = value;
				// The rule is initialised against this table, so it should be set once the grid
				// exists.
				_rule.Init(this);
			}
		}

		public bool MatchingCardsExist
		{
			get
			{
				foreach (var card in _cards)
				{
					if (Rule.IsSatisfying(card))
					{
						return true;
					}
				}
				return false;
			}
		}

		[ItemCanBeNull]
		private Card[,] _cards;

		[CanBeNull]
		public Card this[int x, int y]
		{
			get { return _cards[x, y]; }
			private set { _cards[x, y] = value; }
		}

		public IEnumerable<Card> Cards
		{
			get
			{
				// Enumerates column by column, x outer and y inner, and skips empty cells.
				for (var x = 0; x < Width; ++x)
				{
					for (var y = 0; y < Height; ++y)
					{
						var card = this[x, y];
						if (card != null)
						{
							yield return card;
						}
					}
				}
			}
		}

		private System.Random _random;

		/// <summary>
		/// Works in two passes. Every cell first gets a uniformly chosen icon with a random color
		/// and number from that icon's lists. Then, for each group in singleCardSets, one set is
		/// picked and written over a random cell not yet used. For example, a 3×3 table with two
		/// groups ends with two distinct overwritten cells.
		/// </summary>
		public static Table Generate(int seed, int width, int height, List<GenerationIconInfo> icons, List<List<Rule.SingleCardSet>> singleCardSets, float randomReplacementChance, float jumpChance)
		{
			var table = new Table();

			var random = table._random = new System.Random(seed);

			table.Width = width;
			table.Height = height;
			table._cards = new Card[width, height];
			table._modifiedCells = new bool[width, height];
			table._randomReplacementChance = randomReplacementChance;
			table._jumpChance = jumpChance;
			table._iconRoundsPlayed = icons.ToDictionary(i => i.Icon, i => i.RoundsPlayed);

			for (var x = 0; x < width; ++x)
			{
				for (var y = 0; y < height; ++y)
				{
					var genInfo = icons[random.Next(0, icons.Count)];
					table._cards[x, y] = new Card
					{
						Icon = genInfo.Icon,
						Color = genInfo.Colors[random.Next(0, genInfo.Colors.Count)],
						Number = genInfo.Numbers[random.Next(0, genInfo.Numbers.Count)],
						X = x,
						Y = y
					};
				}
			}

			var alreadyUsedCells = new List<KeyValuePair<int, int>>();
			foreach (var cardSets in singleCardSets)
			{
				var cardSet = cardSets.Random(random);

				int cardX, cardY;
				do
				{
					cardX = random.Next(0, width);
					cardY = random.Next(0, height);
				} while (alreadyUsedCells.Exists(kv => kv.Key == cardX && kv.Value == cardY) && alreadyUsedCells.Count != width * height);
				alreadyUsedCells.Add(new KeyValuePair<int, int>(cardX, cardY));

				var card = table._cards[cardX, cardY];
				card.Icon = cardSet.Icons.Random(random);
				card.Color = cardSet.Colors.Random(random);
				card.Number = cardSet.Numbers.Random(random);
			}

			return table;
		}

		/// <summary>
		/// For a click on an empty cell, the result is NoAction. Otherwise the card is removed when
		/// it matches or when alwaysRemove is set. The result is Success only if it matched and the
		/// rule's action is Click, and random replacements and jumps follow even on Failure. A
		/// non-click action equal to the rule's action removes all matching cards and succeeds. Any
		/// other action does nothing.
		/// </summary>
		public GameActResult TryAct(PlayerAction action, out int removedCount, int cardX = 0, int cardY = 0, bool alwaysRemove = false)
		{
			Array.Clear(_modifiedCells, 0, _modifiedCells.Length);
			_modifiedCells[cardX, cardY] = true;

			removedCount = 0;
			var ruleAction = Rule.Action;

			GameActResult result;
			if (action == PlayerAction.Click)
			{
				var clickedCard = this[cardX, cardY];
				if (clickedCard == null)
				{
					result = GameActResult.NoAction;
				}
				else
				{
					var hit = Rule.IsSatisfying(clickedCard);
					if (hit || alwaysRemove)
					{
						RemoveCard(clickedCard.X, clickedCard.Y);
						removedCount = 1;
					}
					result = hit && action == ruleAction ? GameActResult.Success : GameActResult.Failure;

					MakeRandomCardReplacements();
					MakeJumps(cardX, cardY);
				}
			}
			else if (action == ruleAction)
			{
				var removing = new List<Card>();
				foreach (var card in _cards)
				{
					if (Rule.IsSatisfying(card))
					{
						removing.Add(card);
					}
				}
				foreach (var card in removing)
				{
					RemoveCard(card.X, card.Y);
				}
				removedCount = removing.Count;

				result = GameActResult.Success;
			}
			else
			{
				result = GameActResult.NoAction;
			}

			// Cleared at the end so the next turn starts with no card marked as changed.
			_turnChangedCards.Clear();

			return result;
		}

		/// <summary>
		/// A card whose icon has an unlocked replacement stays in place with a new icon and color.
		/// Otherwise its cell is emptied. In both cases the caller counts it as removed and
		/// Rule.Condition is told.
		/// </summary>
		private void RemoveCard(int cardX, int cardY)
		{
			var card = this[cardX, cardY];
			if (card == null)
			{
				UnityEngine.Debug.LogError("card == null");
				return;
			}

			var verb = Rule.ClickActionName;
			// A replacement marked OnlySelectedVerbs applies only when the rule's ClickActionName
			// is in its ReplacementVerbs.
			var replacements = card.Icon.IconReplacements.Where(r => r.ReplaceAfterRemove && r.RoundsToUnlock <= GetIconRoundsPlayed(card.Icon) && (!r.OnlySelectedVerbs || r.ReplacementVerbs.Contains(verb))).ToList();
			if (replacements.Count > 0)
			{
				var prevIcon = card.Icon;
				card.Icon = replacements.Random(_random).Replacement;
				card.Color = GetReplacementColor(prevIcon, card.Icon);
				if (CardReplaced != null)
				{
					CardReplaced(cardX, cardY, card, prevIcon, card.Icon);
				}
				_turnChangedCards.Add(card);
			}
			else
			{
				this[cardX, cardY] = null;
				if (CardRemoved != null)
				{
					CardRemoved(cardX, cardY, card);
				}
			}
			Rule.Condition.CardRemoved(card);
		}

		private CardColor GetReplacementColor(CardIcon prevIcon, CardIcon newIcon)
		{
			// Uses at least 1, so for a never-played previous icon the colors unlocking at 0 or 1
			// rounds are still eligible.
			var prevIconRounds = Math.Max(1, GetIconRoundsPlayed(prevIcon));
			return newIcon.ColorUnlocks.Where(u => u.RoundsToUnlock <= prevIconRounds).Random(_random).Color;
		}

		private void MakeRandomCardReplacements()
		{
			for (var x = 0; x < Width; ++x)
			{
				for (var y = 0; y < Height; ++y)
				{
					var card = this[x, y];
					if (_modifiedCells[x, y] || card == null || _turnChangedCards.Contains(card))
					{
						continue;
					}

					// The chance is rolled once per candidate inside the filter, and the first
					// candidate that passes is used. For example, with a chance of 0.1 and two
					// candidates, each gets its own roll.
					var replacements = card.Icon.IconReplacements.Where(r => r.ReplaceAtRandom && r.RoundsToUnlock <= GetIconRoundsPlayed(card.Icon) && _random.NextDouble() < _randomReplacementChance).ToList();
					if (replacements.Count > 0)
					{
						var prevIcon = card.Icon;
						card.Icon = replacements[0].Replacement;
						card.Color = GetReplacementColor(prevIcon, card.Icon);
						_turnChangedCards.Add(card);
						_modifiedCells[x, y] = true;
						if (CardReplaced != null)
						{
							CardReplaced(x, y, card, prevIcon, card.Icon);
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans the grid, and each eligible card rolls _jumpChance to move to a random free cell.
		/// A card that moved is added to _turnChangedCards, so it is skipped again when the scan
		/// reaches its new cell.
		/// </summary>
		private void MakeJumps(int clickX, int clickY)
		{
			for (var x = 0; x < Width; ++x)
			{
				for (var y = 0; y < Height; ++y)
				{
					var card = this[x, y];
					int freeX, freeY;
					if (!_modifiedCells[x, y] && card != null && !_turnChangedCards.Contains(card) &&
					    card.Icon.CanJump && card.Icon.JumpRoundsToUnlock <= GetIconRoundsPlayed(card.Icon) &&
					    _random.NextDouble() < _jumpChance &&
					    GetFreeCell(x, y, clickX, clickY, out freeX, out freeY))
					{
						this[x, y] = null;
						this[freeX, freeY] = card;
						card.X = freeX;
						card.Y = freeY;
						_turnChangedCards.Add(card);
						_modifiedCells[x, y] = true;
						if (CardMoved != null)
						{
							CardMoved(x, y, freeX, freeY, card);
						}
					}
				}
			}
		}

		private int GetIconRoundsPlayed(CardIcon icon)
		{
			return _iconRoundsPlayed.ContainsKey(icon) ? _iconRoundsPlayed[icon] : 0;
		}

		/// <summary>
		/// Collects every empty cell except the card's own cell and the clicked cell. It returns
		/// false, with -1 coordinates, when none remain.
		/// </summary>
		private bool GetFreeCell(int prevX, int prevY, int clickX, int clickY, out int freeX, out int freeY)
		{
			var freeCells = new List<KeyValuePair<int, int>>();

			for (var x = 0; x < Width; ++x)
			{
				for (var y = 0; y < Height; ++y)
				{
					var card = this[x, y];
					if (card == null)
					{
						if (x != prevX || y != prevY) // Not return exactly to same cell
						{
							if (x != clickX || y != clickY) // Not remain same cell
							{
								freeCells.Add(new KeyValuePair<int, int>(x, y));
							}
						}
					}
				}
			}

			if (freeCells.Count == 0)
			{
				freeX = -1;
				freeY = -1;
				return false;
			}

			var cell = freeCells.Random(_random);
			freeX = cell.Key;
			freeY = cell.Value;
			return true;
		}

		public IEnumerable<Card> GetNearCards(Card card)
		{
			// Checks the four neighbours sharing an edge, at x-1, x+1, y-1 and y+1, and yields
			// only non-empty cells.
			var nearCard = TryGetCard(card.X - 1, card.Y);
			if (nearCard != null)
			{
				yield return nearCard;
			}

			nearCard = TryGetCard(card.X + 1, card.Y);
			if (nearCard != null)
			{
				yield return nearCard;
			}

			nearCard = TryGetCard(card.X, card.Y - 1);
			if (nearCard != null)
			{
				yield return nearCard;
			}

			nearCard = TryGetCard(card.X, card.Y + 1);
			if (nearCard != null)
			{
				yield return nearCard;
			}
		}

		[CanBeNull]
		private Card TryGetCard(int x, int y)
		{
			// Out-of-range coordinates give null instead of an index error.
			return (x < 0 || x >= Width || y < 0 || y >= Height) ? null : this[x, y];
		}
	}
}
