using Xunit;

namespace LanleLia.Tests
{
	/// <summary>
	/// G1: the start, as Player runs it.
	/// </summary>
	[Collection("Engine")]
	public class StartJobTests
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
	}
}
