/*
 * Delegate signature for reporting an ID's progress value, with a bool callback.
 */
namespace GooglePlayGames
{
    using System;

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
