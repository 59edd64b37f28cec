// Stands in for the Fabric Crashlytics SDK: records each call with Debug.Log.
using UnityEngine;

namespace Fabric.Crashlytics
{
    /// <summary>
    /// Crash and error reports.
    /// </summary>
    public static class Crashlytics
    {
        public static void SetDebugMode(bool debugMode)
        {
            Debug.Log("[Crashlytics] debug mode: " + debugMode);
        }

        public static void RecordCustomException(string name, string reason, string stackTrace)
        {
            Debug.Log("[Crashlytics] custom exception: " + name + ": " + reason + "\n" + stackTrace);
        }
    }
}
