// Stands in for the Google Analytics v4 Unity plugin's tracker component: records every hit with Debug.Log.
using UnityEngine;

/// <summary>
/// The analytics tracker. Hits are not sent anywhere; each is written to the log, marked when dryRun
/// is set.
/// </summary>
public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion;

    public bool dryRun;

    public void LogEvent(EventHitBuilder builder)
    {
        Record("event", builder.Describe());
    }

    public void LogException(ExceptionHitBuilder builder)
    {
        Record("exception", builder.Describe());
    }

    public void StopSession()
    {
        Record("session stop", string.Empty);
    }

    public void DispatchHits()
    {
        Record("dispatch", string.Empty);
    }

    private void Record(string hitType, string fields)
    {
        Debug.Log("[GoogleAnalytics" + (dryRun ? ", dry run" : string.Empty) + "] " + hitType + " " + bundleVersion + ": " + fields);
    }
}
