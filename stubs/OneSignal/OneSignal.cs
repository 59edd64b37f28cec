// Stands in for the OneSignal push SDK (Unity SDK 2.x API): hands out a push id once initialised.
using System;
using GoogleMobileAds.Common;
using UnityEngine;

/// <summary>
/// Push notifications. After StartInit(...).EndInit() the next frame hands this install's push id
/// (a Guid string) to idsAvailableDelegate.
/// </summary>
public static class OneSignal
{
    private static string _playerId;

    /// <summary>
    /// Log levels of the SDK.
    /// </summary>
    public enum LOG_LEVEL
    {
        NONE,
        FATAL,
        ERROR,
        WARN,
        INFO,
        DEBUG,
        VERBOSE
    }

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    /// <summary>
    /// Called with the push id (and a push token, null here) once the SDK is initialised.
    /// </summary>
    public static IdsAvailableCallback idsAvailableDelegate;

    public static UnityBuilder StartInit(string appId, string googleProjectNumber)
    {
        return new UnityBuilder();
    }

    /// <summary>
    /// Collects the init settings; EndInit starts the SDK.
    /// </summary>
    public class UnityBuilder
    {
        public void EndInit()
        {
            MobileAdsEventExecutor.ExecuteInUpdate(() =>
            {
                if (_playerId == null)
                {
                    _playerId = Guid.NewGuid().ToString();
                }
                Debug.Log("[OneSignal] push id: " + _playerId);
                if (idsAvailableDelegate != null)
                {
                    idsAvailableDelegate(_playerId, null);
                }
            });
        }
    }
}
