/*
 * Shows best-game, last-game or best-level statistics, switched by a toggle group, with animated
 * transitions. A state change fires the hide trigger, refreshes the info panels after a delay and
 * immediately triggers the show animation for game, level or the no-data panel. The first state is
 * set after an initial delay, and a reset button that wipes local and server progress appears only
 * off the production server.
 */
using System.Linq;
using LanleLia.Common;
using LanleLia.Core;
using JetBrains.Annotations;
using RSG;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace LanleLia.UI
{
	internal class StatisticsScreen : ScreenBase
	{
		public override string Name { get { return "Player Stats"; } }

		[SerializeField, UsedImplicitly] private float _initialContentDelay = 0.3f;
		[SerializeField, UsedImplicitly] private float _dataUpdateDelay = 0.3f;

		[SerializeField, UsedImplicitly] private Color _toggleOnColor;
		[SerializeField, UsedImplicitly] private Color _toggleOffColor;
		[SerializeField, UsedImplicitly] private StatsScreenGameInfo _gameInfo;
		[SerializeField, UsedImplicitly] private StatsScreenLevelInfo _levelInfo;
		[SerializeField, UsedImplicitly] private GameObject _noDataPanel;
		[SerializeField, UsedImplicitly] private ToggleGroup _toggleGroup;
		[SerializeField, UsedImplicitly] private Toggle _bestGameToggle;
		[SerializeField, UsedImplicitly] private Toggle _lastGameToggle;
		[SerializeField, UsedImplicitly] private Toggle _bestLevelToggle;
		[SerializeField, UsedImplicitly] private GameObject _resetButtonContainer;
		[SerializeField, UsedImplicitly] private Animator _contentAnimator;

		private State _curState;

		private enum State
		{
			None,
			BestGame,
			LastGame,
			BestLevel,
			NoData
		}

		private void OnEnable()
		{
			_resetButtonContainer.SetActive(AppVersionProfile.Profile.ServerType != ServerController.ServerType.Production);

			// None means nothing is shown yet, so the first SetState does not fire the hide
			// trigger. The best-game toggle is selected with it, whichever was left on.
			_curState = State.None;
			UpdateData();
			PromiseCoroutine.WaitForSeconds(_initialContentDelay).Done(() => { _bestGameToggle.isOn = true; SetState(State.BestGame); });
		}

		public override void Back()
		{
			CloseClick();
		}

		[UsedImplicitly]
		public void CloseClick()
		{
			if (IsBeingHidden)
				return;

			SoundController.PlayMenuSound(MenuSoundType.Close);
			ScreenManager.ShowPreviousScreen();
		}

		[UsedImplicitly]
		public void ResetClick()
		{
			EncryptedPlayerPrefs.DeleteAll();
			GameStatistics.Reset();
			ServerController.Instance.ResetProgress();
		}

		[UsedImplicitly]
		public void ToggleChanged(bool on)
		{
			if (on && !IsBeingHidden)
			{
				var activeToggle = _toggleGroup.ActiveToggles().First();
				var newState = State.None;
				if (activeToggle == _bestGameToggle)
					newState = State.BestGame;
				if (activeToggle == _lastGameToggle)
					newState = State.LastGame;
				if (activeToggle == _bestLevelToggle)
					newState = State.BestLevel;

				SetState(newState);
			}
		}

		private void SetState(State state)
		{
			// Repeating the current state does nothing, so no animation restarts.
			if (state == _curState)
				return;

			if (_curState != State.None)
				_contentAnimator.SetTrigger(HideTrigger);

			// The delayed refresh reads _curState after it is set below, so it fills the panels
			// for the new state, not the old one.
			PromiseCoroutine.WaitForSeconds(_dataUpdateDelay).Done(UpdateData);
			// Whenever the game info has no data, the no-data panel replaces the requested view.
			if (!_gameInfo.DataExists)
			{
				_contentAnimator.SetTrigger(ShowNoData);
				_curState = State.NoData;
			}
			else
			{
				_contentAnimator.SetTrigger(state == State.BestLevel ? ShowLevel : ShowGame);
				_curState = state;
			}
		}

		private void UpdateData()
		{
			// The flag picks best game over last game; the level panel refreshes either way.
			_gameInfo.SetState(_curState == State.BestGame);
			_levelInfo.SetState();
		}

		private const string ShowGame = "show game";
		private const string ShowLevel = "show level";
		private const string ShowNoData = "show no data";
	}
}
