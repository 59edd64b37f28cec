// Stands in for the Fabric Answers SDK: records each event with Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric.Answers
{
    /// <summary>
    /// Usage events.
    /// </summary>
    public static class Answers
    {
        public static void LogLevelStart(string level, Dictionary<string, object> customAttributes)
        {
            Record("level start", "level=" + level, customAttributes);
        }

        public static void LogLevelEnd(string level, double? score, bool? success, Dictionary<string, object> customAttributes)
        {
            Record("level end", "level=" + level + " score=" + score + " success=" + success, customAttributes);
        }

        public static void LogContentView(string contentName, string contentType, string contentId, Dictionary<string, object> customAttributes)
        {
            Record("content view", "name=" + contentName + " type=" + contentType + " id=" + contentId, customAttributes);
        }

        public static void LogShare(string method, string contentName, string contentType, string contentId, Dictionary<string, object> customAttributes)
        {
            Record("share", "method=" + method + " name=" + contentName + " type=" + contentType + " id=" + contentId, customAttributes);
        }

        private static void Record(string eventName, string fields, Dictionary<string, object> customAttributes)
        {
            var attributes = customAttributes == null
                ? string.Empty
                : " " + string.Join(", ", customAttributes.Select(pair => pair.Key + "=" + pair.Value));
            // The event is only written to the Unity log and goes nowhere else, unlike the real
            // Answers SDK, which sends events to the Fabric service.
            Debug.Log("[Answers] " + eventName + ": " + fields + attributes);
        }
    }
}
