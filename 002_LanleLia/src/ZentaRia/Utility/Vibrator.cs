using UnityEngine;

namespace ZentaRia.Utility
{
	/// <summary>
	/// Vibrates the device when the player has vibration switched on; the switch is kept in
	/// PlayerPrefs and is on by default.
	/// </summary>
	public static class Vibrator
	{
		private const string EnabledKey = "ZentaRia.Utility.Vibrator.Enabled";

		public static bool Enabled
		{
			get { return PlayerPrefs.GetInt(EnabledKey, 1) == 1; }
			set
			{
				PlayerPrefs.SetInt(EnabledKey, value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}

		/// <summary>
		/// The device has a single vibration, so both types vibrate the same way.
		/// </summary>
		public static void Vibrate(VibrationType type)
		{
			if (Enabled)
			{
				Handheld.Vibrate();
			}
		}
	}
}
