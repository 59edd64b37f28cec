// Stands in for the Unity engine: UnityEngine.Application.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// The languages the game reads from Application.systemLanguage.
    /// </summary>
    public enum SystemLanguage
    {
        Belarusian = 3,
        English = 10,
        Russian = 30,
        Ukrainian = 38
    }

    /// <summary>
    /// How the device reaches the internet.
    /// </summary>
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    /// <summary>
    /// The running application: settings from EngineHost, the log event, URLs and quitting.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// Receives every message logged through Debug.
        /// </summary>
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static string _persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LanleLia");
        private static bool _isEditor;

        /// <summary>
        /// Raised for every Debug log, from whatever thread logged it.
        /// </summary>
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>
        /// Set by EngineHost.SetPersistentDataPath.
        /// </summary>
        public static string persistentDataPath
        {
            get { return _persistentDataPath; }
        }

        /// <summary>
        /// Set by EngineHost.SetEditor.
        /// </summary>
        public static bool isEditor
        {
            get { return _isEditor; }
        }

        public static bool runInBackground { get; set; }

        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        /// <summary>
        /// Always reachable: the server stand-in runs on this machine.
        /// </summary>
        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>
        /// Logs "OpenURL: url" instead of opening a browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>
        /// Logs the request and sets EngineHost.QuitRequested; the start ends then.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineHost.QuitRequested = true;
        }

        internal static void SetPersistentDataPath(string path)
        {
            _persistentDataPath = path;
        }

        internal static void SetEditor(bool isEditor)
        {
            _isEditor = isEditor;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        internal static void ResetLogHandlers()
        {
            logMessageReceivedThreaded = null;
        }
    }
}
