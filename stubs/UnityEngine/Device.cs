// Stands in for Unity's device and platform services: SystemInfo, Handheld, WWW, Profiler, SocialPlatforms.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Facts about the machine the game runs on.
    /// </summary>
    public static class SystemInfo
    {
        private static string _deviceUniqueIdentifier;

        public static string deviceName => Environment.MachineName;

        public static string deviceModel => "PC (" + RuntimeInformation.OSArchitecture + ")";

        public static string operatingSystem => RuntimeInformation.OSDescription;

        public static string graphicsDeviceVersion => "Null Device";

        /// <summary>
        /// A hex id that stays the same on this machine: a hash of /etc/machine-id when present,
        /// else of the machine and user names.
        /// </summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_deviceUniqueIdentifier == null)
                {
                    string seed = File.Exists("/etc/machine-id")
                        ? File.ReadAllText("/etc/machine-id").Trim()
                        : Environment.MachineName + "/" + Environment.UserName;
                    _deviceUniqueIdentifier = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
                }

                return _deviceUniqueIdentifier;
            }
        }
    }

    /// <summary>
    /// Handheld device features; vibration is logged.
    /// </summary>
    public static class Handheld
    {
        public static void Vibrate()
        {
            Debug.Log("Vibrate");
        }
    }

    /// <summary>
    /// A web download. No network is available here, so every download fails at once: error is
    /// set and texture is null.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url)
        {
            Debug.Log("WWW: no network, not loaded: " + url);
        }

        public string error => "No network in the stand-in";

        public Texture2D texture => null;

        public override bool keepWaiting => false;

        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.Profiling
{
    /// <summary>
    /// The profiler; settings are kept and nothing is measured.
    /// </summary>
    public static class Profiler
    {
        public static int maxNumberOfSamplesPerFrame { get; set; }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Unity's social-platform API. The game only imports the namespace, so it holds just this
    /// marker.
    /// </summary>
    public interface ISocialPlatform
    {
    }
}
