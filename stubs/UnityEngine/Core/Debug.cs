// Stands in for the Unity engine: UnityEngine.Debug and LogType.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// The kind of a log message.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    /// <summary>
    /// Logging: messages go to standard output, warnings and errors to standard error, and every
    /// one is raised on Application.logMessageReceivedThreaded.
    /// </summary>
    public class Debug
    {
        private static readonly object _lock = new object();

        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static void Log(object message)
        {
            Write(Convert.ToString(message), LogType.Log, string.Empty);
        }

        public static void LogWarning(object message)
        {
            Write(Convert.ToString(message), LogType.Warning, string.Empty);
        }

        public static void LogError(object message)
        {
            Write(Convert.ToString(message), LogType.Error, new StackTrace(1, true).ToString());
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? string.Empty);
        }

        private static void Write(string condition, LogType type, string stackTrace)
        {
            lock (_lock)
            {
                if (type == LogType.Log)
                {
                    Console.Out.WriteLine(condition);
                }
                else
                {
                    Console.Error.WriteLine(type + ": " + condition);
                    if (type == LogType.Exception)
                    {
                        Console.Error.WriteLine(stackTrace);
                    }
                }
            }
            Application.RaiseLog(condition, stackTrace, type);
        }
    }
}
