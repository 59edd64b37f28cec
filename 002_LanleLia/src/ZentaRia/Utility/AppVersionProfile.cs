using UnityEngine;
using UniversalLib.Messages;

namespace ZentaRia.Utility
{
	/// <summary>
	/// Build settings of this version of the app: which server it talks to and its version number.
	/// Kept as the asset "AppVersionProfile" in Resources.
	/// </summary>
	[CreateAssetMenu(menuName = "ZentaRia.Utility/AppVersionProfile")]
	public class AppVersionProfile : ScriptableObject
	{
		private const string ResourceName = "AppVersionProfile";

		private static AppVersionProfile _profile;

		public ServerController.ServerType ServerType;
		/// <summary>
		/// Picks one of the production servers (see ServerController).
		/// </summary>
		public int ServerIndex;
		public string BundleVersion;

		/// <summary>
		/// The profile asset, loaded on first use.
		/// </summary>
		public static AppVersionProfile Profile
		{
			get
			{
				if (_profile == null)
				{
					_profile = Resources.Load<AppVersionProfile>(ResourceName);
				}
				return _profile;
			}
		}

		/// <summary>
		/// This is the free version; the paid one is a separate app.
		/// </summary>
		public static bool PaidVersion
		{
			get { return false; }
		}

		/// <summary>
		/// The game is built for Android; in the editor it reports the editor.
		/// </summary>
		public static RpcMessage.Platform Platform
		{
			get { return Application.isEditor ? RpcMessage.Platform.Editor : RpcMessage.Platform.Android; }
		}
	}
}
