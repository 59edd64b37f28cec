/*
 * Hub screen linking to player statistics and to the platform leaderboard, which is skipped in the
 * editor; Back returns to the previous screen.
 */
using LanleLia.Common;
using JetBrains.Annotations;
using ZentaRia.SocialNetwork;
using ZentaRia.Utility;
using UnityEngine;

namespace LanleLia.UI
{
	internal class StatusScreen : ScreenBase
	{
		public override string Name { get { return "Status"; } }

		public override void Back()
		{
			ScreenManager.ShowPreviousScreen();
		}

		[UsedImplicitly]
		public void ShowLeaderboard()
		{
			if (IsBeingHidden || Application.isEditor)
				return;

			SocialNetworkManager.PlatformNetwork.ShowLeaderBoardUI();
		}

		[UsedImplicitly]
		public void ShowStatistics()
		{
			ScreenManager.ShowScreen(ScreenType.PlayerStatistics);
		}
	}
}
