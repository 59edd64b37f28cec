/*
 * Builds and owns the 2D array of cells for the current game's table and routes table change
 * events to the cell at the affected position. On enable it reuses the existing cells if the game
 * and round are unchanged, showing each card again. Otherwise it destroys the old cells, creates
 * one per table slot from a prefab and subscribes to the new table's events. Each frame it
 * refreshes the help markers. Once no successful action has happened for a delay, clickable cells
 * jump at a fixed interval. Clicks come back through TryAct, which passes them on to the game
 * screen only while the game is playing.
 */
using LanleLia.Core;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace LanleLia.UI
{
    public class CellGrid : MonoBehaviour
    {
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)] private GameObject _cellPrefab;
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)] private GridLayoutGroup _cellGrid;
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)] private float _jumpDelay = 7;
        [SerializeField, UsedImplicitly(ImplicitUseKindFlags.Assign)] private float _jumpInterval = 2f;
        
        private int _prevGameRound;
        [CanBeNull] private Game _prevGame;
        [CanBeNull] private Table _subscribedTable;

        /// <summary>
        /// Indexed [x, y] and sized to the width and height of the table it was built for.
        /// </summary>
        [ItemCanBeNull] public Cell[,] Cells;

        private bool _jumping;
        private float _lastJumpTime;

        public void TryAct(Cell cell)
        {
            Table table = Game.Current.Table;
            if (table[cell.X, cell.Y] == null)
                return;

            if (Game.Current.State != GameState.Playing)
                return;

            GameScreen.TryAct(PlayerAction.Click, cell.X, cell.Y);
        }

        private void OnEnable()
        {
            Game game = Game.Current;
            // Same game object and round index as the last build, so the existing cells are
            // refilled in place instead of rebuilt.
            if (_prevGame == Game.Current && _prevGameRound == Game.Current.RoundIndex)
            {
                for (int j = 0; j < game.Table.Height; j++)
                {
                    for (int i = 0; i < game.Table.Width; i++)
                    {
                        Card card = game.Table[i, j];

                        Cells[i, j].OnShow(card, game.Table);
                    }
                }

                return;
            }

            _jumping = false;
            _prevGame = Game.Current;
            _prevGameRound = Game.Current.RoundIndex;

            if (Cells != null)
            {
                foreach (Cell cell in Cells)
                {
                    Destroy(cell.gameObject);
                }
            }

            // The prefab is deactivated first so its clones start inactive. Their Awake then runs
            // only on SetActive(true) below, after parenting, when GetComponentInParent can find
            // this grid.
            _cellPrefab.SetActive(false);
            Cells = new Cell[game.Table.Width, game.Table.Height];
            // The column count equals the table width, and cells are created row by row with x as
            // the inner loop.
            _cellGrid.constraintCount = game.Table.Width;

            for (int j = 0; j < game.Table.Height; j++)
            {
                for (int i = 0; i < game.Table.Width; i++)
                {
                    GameObject cellObject = Instantiate(_cellPrefab);
                    cellObject.transform.SetParent(_cellGrid.transform, false);

                    Cell cell = Cells[i, j] = cellObject.GetComponent<Cell>();
                    Card card = game.Table[i, j];
                    cellObject.SetActive(true);

                    cell.OnShow(card, game.Table);
                }
            }

            Subscribe(game.Table);
        }

        private void Update()
        {
            foreach (Cell cell in Cells)
            {
                if (cell != null)
                    cell.RefreshHelp();
            }

            // For example, with a delay of 7, hinting starts once round time is more than 7
            // seconds past the last successful action.
            if (Game.Current != null && Game.Current.RoundTimeWasted - Game.Current.LastSuccessfullActionTime > _jumpDelay)
            {
                if (!_jumping)
                {
                    _jumping = true;
                    // Setting the last jump to -delay makes the interval check below pass on this
                    // same frame, so the first jump comes at once.
                    _lastJumpTime = -_jumpDelay;
                }

                if (Game.Current.RoundTimeWasted - _lastJumpTime > _jumpInterval)
                {
                    _lastJumpTime = Game.Current.RoundTimeWasted;
                    foreach (Cell cell in Cells)
                    {
                        if (cell != null && _subscribedTable != null && cell.IsActive && cell.CanBeClicked(_subscribedTable.Rule))
                        {
                            cell.Jump();
                        }
                    }
                }
            }
            else
            {
                _jumping = false;   
            }
        }
        
        private void Subscribe(Table table)
        {
            if (_subscribedTable != null)
            {
                // Unsubscribing from the previous table keeps its events from reaching cells after
                // a rebuild.
                _subscribedTable.CardRemoved -= OnCardRemoved;
                _subscribedTable.CardReplaced -= OnCardReplaced;
                _subscribedTable.CardMoved -= OnCardMoved;
            }

            _subscribedTable = table;

            table.CardRemoved += OnCardRemoved;
            table.CardReplaced += OnCardReplaced;
            table.CardMoved += OnCardMoved;
        }

        private void OnCardMoved(int prevX, int prevY, int newX, int newY, Card card)
        {
            // Both ends are notified, and each cell checks its own coordinates to decide whether
            // it is the source or the destination.
            Cells[prevX, prevY].OnCardMoved(prevX, prevY, newX, newY, card);
            Cells[newX, newY].OnCardMoved(prevX, prevY, newX, newY, card);
        }

        private void OnCardReplaced(int repX, int repY, Card card, CardIcon prevIcon, CardIcon newIcon)
        {
            Cells[repX, repY].OnCardReplaced(repX, repY, card, prevIcon, newIcon);
        }

        private void OnCardRemoved(int remX, int remY, Card card)
        {
            Cells[remX, remY].OnCardRemoved(remX, remY, card);
        }
    }
}
