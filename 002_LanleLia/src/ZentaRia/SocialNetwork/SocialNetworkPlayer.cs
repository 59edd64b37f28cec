using System.Collections.Generic;

namespace ZentaRia.SocialNetwork
{
	/// <summary>
	/// A player as a social network knows them: their id there and their friends.
	/// </summary>
	public class SocialNetworkPlayer
	{
		public SocialNetworkPlayer(string socialNetworkId, IList<SocialNetworkPlayer> friends)
		{
			SocialNetworkId = socialNetworkId;
			Friends = friends;
		}

		public string SocialNetworkId { get; private set; }

		public IList<SocialNetworkPlayer> Friends { get; private set; }
	}
}
