using SignIn;

namespace ZentaRia.SocialNetwork
{
	/// <summary>
	/// The social networks the game offers: Facebook and VK for friends and sharing, and the
	/// platform's games service for its leaderboard.
	/// </summary>
	public static class SocialNetworkManager
	{
		public static ISocialNetwork FacebookNetwork { get; } = new SignInSocialNetwork(new SignInService("Facebook"));

		public static ISocialNetwork VkNetwork { get; } = new SignInSocialNetwork(new SignInService("VK"));

		public static ISocialNetwork PlatformNetwork { get; } = new SignInSocialNetwork(new SignInService("GooglePlayGames"));
	}
}
