/*
 * Reports gameplay analytics to Google Analytics and Fabric Answers, and forwards runtime errors
 * to Google Analytics and Crashlytics. Awake creates the Google Analytics instance that every
 * static helper writes through, so the helpers need this component to have woken first. Error,
 * assert and exception log messages can arrive on any thread; they are queued under a lock and
 * drained in Update on the main thread. Screen and button names are kept in static fields.
 * FillMetrics attaches them, together with values read from Game.Current, to each hit as custom
 * dimensions and metrics.
 */
using System;
using System.Collections.Generic;
using LanleLia.Core;
using JetBrains.Annotations;
using ZentaRia.Ads;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Debug = UnityEngine.Debug;


namespace LanleLia.Common
{
    public class AnalyticsHelper : MonoBehaviour
    {
        /// <summary>
        /// Snapshot of one Unity log callback, carried from the logging thread to Update.
        /// </summary>
        struct LogData
        {
            public string Condition;
            public string StackTrace;
            public LogType Type;
        }

        [SerializeField, UsedImplicitly]
        private GameObject _googleAnalyticsPrefab;

        private static string _currentScreen;
        private static string _lastButton;
        private static GoogleAnalyticsV4 _googleAnalytics;


        /// <summary>
        /// Set by the first Exception-type log. After that, Update discards queued logs and OnGUI
        /// shows _firstException.
        /// </summary>
        private bool _anyExceptionsOccured;
        private string _firstException;
        /// <summary>
        /// Shared with the log callback, which can run on other threads, so every access is under a
        /// lock on this queue.
        /// </summary>
        private readonly Queue<LogData> _newLogs = new Queue<LogData>();

        /// <summary>
        /// Default metric set, attached by the three-argument LogEvent and by every exception hit.
        /// </summary>
        private static readonly AnalyticsMetric[] _allMetrics =
        {
            AnalyticsMetric.AccurateRounds,
            AnalyticsMetric.DifficultyIndex,
            AnalyticsMetric.Errors,
            AnalyticsMetric.QuickRounds,
            AnalyticsMetric.RoundIndex,
            AnalyticsMetric.RoundTimeWasted,
            AnalyticsMetric.TotalCorrectActions,
            AnalyticsMetric.TotalErrorsMade
        };

        private static readonly AnalyticsDimension[] _allDimensions =
        {
            AnalyticsDimension.AdWatched,
            AnalyticsDimension.GameState,
            AnalyticsDimension.LastClickedButton,
            AnalyticsDimension.LastClickedCard,
            AnalyticsDimension.RoundName,
            AnalyticsDimension.Screen
        };

        private void Awake()
        {
            Application.logMessageReceivedThreaded += OnLogMessageReceivedThreaded;

            // bundleVersion is written on the prefab's component before Instantiate, so the clone
            // starts with that value.
            var ga = _googleAnalyticsPrefab.GetComponent<GoogleAnalyticsV4>();
            ga.bundleVersion = AppVersionProfile.Profile.BundleVersion;
            _googleAnalytics =
                Instantiate(_googleAnalyticsPrefab).GetComponent<GoogleAnalyticsV4>();
            _googleAnalytics.transform.SetParent(transform, false);
            // dryRun is enabled only when running inside the editor.
            _googleAnalytics.dryRun = Application.isEditor;

            // Crashlytics runs in debug mode for every server type except Production.
            var isCrashlyticsDebug = AppVersionProfile.Profile.ServerType !=
                                     ServerController.ServerType.Production;
            Fabric.Crashlytics.Crashlytics.SetDebugMode(isCrashlyticsDebug);
        }

        private void OnLogMessageReceivedThreaded(string condition, string stackTrace, LogType type)
        {
            // Only Error, Assert and Exception messages go on; plain logs and warnings are dropped
            // here.
            if (type == LogType.Log || type == LogType.Warning)
            {
                return;
            }
            // The lock is needed because this handler is registered through
            // logMessageReceivedThreaded and may run off the main thread.
            lock (_newLogs)
            {
                _newLogs.Enqueue(
                    new LogData
                    {
                        Condition = condition,
                        StackTrace = stackTrace,
                        Type = type
                    });
            }
        }

        private void Update()
        {
            lock (_newLogs)
            {
                while (_newLogs.Count > 0)
                {
                    LogData log = _newLogs.Dequeue();
                    // Once the first exception is recorded, logs are still dequeued so the queue
                    // empties, but nothing more is reported.
                    if (_anyExceptionsOccured)
                    {
                        continue;
                    }

                    // Every surviving entry becomes a Google Analytics exception hit. Only Error
                    // and Assert also go to Crashlytics, so an Exception entry reaches Google
                    // Analytics but not this Crashlytics call.
                    LogException(log.Type + ": " + log.Condition + "\n" + log.StackTrace);
                    if (log.Type == LogType.Error || log.Type == LogType.Assert)
                    {
                        Fabric.Crashlytics.Crashlytics.RecordCustomException(
                            log.Type.ToString(),
                            log.Condition,
                            log.StackTrace);
                    }

                    if (log.Type == LogType.Exception)
                    {
                        // Keeps the message of the exception that stopped reporting, for the
                        // on-screen label.
                        _firstException = log.Condition + "\n" + log.StackTrace;
                        _anyExceptionsOccured = true;
                    }
                }
            }
        }

        private void StopAnalytics()
        {
            // The field is cleared after stopping and dispatching, so a repeat call does nothing.
            if (_googleAnalytics != null)
            {
                _googleAnalytics.StopSession();
                _googleAnalytics.DispatchHits();
                _googleAnalytics = null;
            }
        }

        private void OnGUI()
        {
            // The label shows in debug builds or on any server type other than Production.
            if (!(Debug.isDebugBuild || AppVersionProfile.Profile.ServerType != ServerController.ServerType.Production))
            {
                return;
            }

            // Nothing is drawn until an Exception-type log has been captured.
            if (_firstException != null)
            {
                GUI.Label(new Rect(10, 10, 300, 500), _firstException);
            }
        }

        private void OnApplicationQuit()
        {
            StopAnalytics();
        }

        public static void GameStarted()
        {
            Fabric.Answers.Answers.LogLevelStart(null, null);
        }

        public static void LevelFinished()
        {
            // Reads Game.Current directly, so a current game is required. A missing rule or round
            // is reported as the string "null".
            double? score = Game.Current.Score;
            var parameters = new Dictionary<string, object>
            {
                {
                    "Failed Rule",
                    Game.Current.Rule == null ? "null" : Game.Current.Rule.name
                },
                {
                    "Failed Round",
                    Game.Current.Round == null ? "null" : Game.Current.Round.name
                }
            };
            Fabric.Answers.Answers.LogLevelEnd(null, score, null, parameters);
            LogEvent("Game", "Game", "Level Finished");
        }

        public static void GameFinished()
        {
            LogEvent("Game", "Game", "Game Finished");
        }

        public static void LogAd(string adType, AdShowResult showResult)
        {
            var parameters = new Dictionary<string, object>
            {
                {"Show Result", showResult.ToString()},
                {"Screen", _currentScreen}
            };
            Fabric.Answers.Answers.LogContentView(adType, "ad", null, parameters);
            // Ad events carry only the round-name and ad dimensions and four round metrics,
            // instead of the full default sets.
            LogEvent("Ad", "Ad", adType + " " + showResult,
                new[]
                {
                    AnalyticsDimension.RoundName,
                    AnalyticsDimension.AdWatched
                },
                new[]
                {
                    AnalyticsMetric.RoundIndex,
                    AnalyticsMetric.Errors,
                    AnalyticsMetric.DifficultyIndex,
                    AnalyticsMetric.RoundTimeWasted
                });
        }

        public static void ButtonClick(string buttonName)
        {
            // The name is only stored here. It is attached as LastClickedButton to later hits
            // rather than being sent now.
            _lastButton = buttonName;
        }

        public static void ScreenShown(string screenName)
        {
            // Stored before logging, so this screen's own event already carries it as the Screen
            // dimension.
            _currentScreen = screenName;
            Fabric.Answers.Answers.LogContentView(screenName, "screen", null, null);
            LogEvent("Screen Shown", "Screen Shown", screenName);
        }

        public static void LogFeedback(string feedback)
        {
            Fabric.Answers.Answers.LogShare("Feedback", feedback, "feedback", null, null);
            LogEvent("Feedback", "feedback", feedback);
        }

        /// <param name="category">
        /// Typically the object that was interacted with (e.g. button)
        /// </param>
        /// <param name="action">
        /// The type of interaction (e.g. button press)
        /// </param>
        /// <param name="label">
        /// Useful for categorizing events (e.g. nav buttons)
        /// </param>
        private static void LogEvent(string category, 
            string action, 
            string label)
        {
            // Uses the full default dimension and metric sets.
            LogEvent(category, action, label, _allDimensions, _allMetrics);
        }

        private static void LogEvent(string category,
            string action,
            string label,
            AnalyticsDimension[] dimensions,
            AnalyticsMetric[] metrics)
        {

            var builder = new EventHitBuilder()
                .SetEventCategory(category)
                .SetEventAction(action)
                .SetEventLabel(label);
            builder = FillMetrics(builder, metrics, dimensions);
            _googleAnalytics.LogEvent(builder);

        }

        private static void LogException(string exception)
        {
            var builder = new ExceptionHitBuilder()
                .SetExceptionDescription(exception);
            builder = FillMetrics(builder, _allMetrics, _allDimensions);
            _googleAnalytics.LogException(builder);
        }

        /// <summary>
        /// Each enum value cast to int is used as the custom metric or dimension index. Null values
        /// are skipped, so with no current game only LastClickedButton and Screen are set. The
        /// final cast returns the caller's concrete builder type, which the constraint ties to
        /// HitBuilder&lt;T&gt;.
        /// </summary>
        [Pure]
        private static T FillMetrics<T>(
            HitBuilder<T> builder, 
            AnalyticsMetric[] metrics,
            AnalyticsDimension[] dimensions)
            where T : HitBuilder<T>
        {
            foreach (var metric in metrics)
            {
                string metricValue = GetMetric(metric);
                if (metricValue != null)
                {
                    builder = builder.SetCustomMetric((int) metric, metricValue);
                }
            }
            foreach (var dimension in dimensions)
            {
                string dimensionValue = GetDimension(dimension);
                if (dimensionValue != null)
                {
                    builder = builder.SetCustomDimension((int) dimension, dimensionValue);
                }
            }
            return (T) builder;
        }

        private static string GetDimension(AnalyticsDimension dimension)
        {
            // Screen and last button come from static fields, so they are available even with no
            // game running; the rest need Game.Current.
            switch (dimension)
            {
                case AnalyticsDimension.LastClickedButton:
                    return _lastButton;
                case AnalyticsDimension.Screen:
                    return _currentScreen;
            }

            Game game = Game.Current;
            if (game == null)
            {
                return null;
            }
            switch (dimension)
            {
                case AnalyticsDimension.RoundName:
                    return game.RoundBox == null ? null : game.RoundBox.name;
                case AnalyticsDimension.AdWatched:
                    // The bool is sent as "True" or "False".
                    return game.CanWatchAd.ToString();
                case AnalyticsDimension.GameState:
                    return game.State.ToString();
                case AnalyticsDimension.LastClickedCard:
                    // A null card is sent as "None" instead of being skipped.
                    return game.LastClickedCard == null ? "None" : game.LastClickedCard.ToString();
                default:
                    // This error log is itself caught by the log handler and sent as an exception
                    // hit on the next Update.
                    Debug.LogError("Dimension not found " + dimension);
                    return null;
            }
        }

        private static string GetMetric(AnalyticsMetric metric)
        {
            // Every metric returns null when no game is current.
            Game game = Game.Current;
            if (game == null)
            {
                return null;
            }
            switch (metric)
            {
                case AnalyticsMetric.RoundIndex:
                    return game.RoundIndex.ToString();
                case AnalyticsMetric.DifficultyIndex:
                    return game.DifficulityIndex.ToString();
                case AnalyticsMetric.Errors:
                    return game.RoundErrorsMade.ToString();
                case AnalyticsMetric.RoundTimeWasted:
                    // Two decimals; for example, 3.14159 becomes "3.14", with the separator
                    // depending on culture.
                    return game.RoundTimeWasted.ToString("0.00");
                case AnalyticsMetric.AccurateRounds:
                    return game.AccurateRounds.ToString();
                case AnalyticsMetric.QuickRounds:
                    return game.QuickRounds.ToString();
                case AnalyticsMetric.TotalErrorsMade:
                    return game.TotalErrorsMade.ToString();
                case AnalyticsMetric.TotalCorrectActions:
                    return game.TotalCorrectActions.ToString();
                default:
                    Debug.LogError("Metric not found " + metric);
                    return null;
            }
        }
    }
}
