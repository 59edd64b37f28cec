/*
 * Queues player feedback in encrypted player prefs and delivers it to analytics and the game
 * server. SubmitFeedback builds a subject and a device report, appends it to the stored list and
 * tries to send at once, while the component's coroutine retries every five minutes for as long as
 * it runs. A send pass reads the whole list, forwards each message, then deletes the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LanleLia.Common;
using LanleLia.Core;
using ZentaRia.Localization;
using UnityEngine;

namespace ZentaRia.Utility
{
    internal class FeedbackCollector : MonoBehaviour
    {
        /// <summary>
        /// Key under which the pending message list is stored; SubmitFeedback and TrySend must use
        /// the same one.
        /// </summary>
        private const string SaveKey = "i20nc05b56932jf80nv";

        private void Start()
        {
            StartCoroutine(TrySendCoroutine());
        }

        public static void SubmitFeedback(string issueName, string comment)
        {
            var deviceName = SystemInfo.deviceName + " " + SystemInfo.deviceModel;
            var os = SystemInfo.operatingSystem;
            var graphic = SystemInfo.graphicsDeviceVersion;
            var version = AppVersionProfile.Profile.BundleVersion;
            var language = Localization.Localization.Language;
            var playTime = GameStatistics.TotalGameTime;

            // Subject is the issue name plus bundle version, e.g. issue "Crash" and version "1.2"
            // give "Crash 1.2".
            var header = issueName + " " + version;
            var builder = new StringBuilder();
            builder.AppendLine("Comment: " + comment);
            builder.AppendLine("Device: " + deviceName);
            builder.AppendLine("System: " + os);
            builder.AppendLine("Graphics: " + graphic);
            builder.AppendLine("Language: " + language);
            builder.AppendLine("Play time: " + playTime);
            builder.AppendLine("DeviceID: " + SystemInfo.deviceUniqueIdentifier);
            var body = builder.ToString();

            // The existing queue is loaded or created empty, extended and saved back before
            // sending, so the message is stored even if no send happens now.
            var messageList = EncryptedPlayerPrefs.GetOrCreateList<FeedbackMessage>(SaveKey);
            messageList.Add(new FeedbackMessage {Subject = header, Body = body});
            EncryptedPlayerPrefs.SetObject(SaveKey, messageList);

            TrySend();
        }

        private IEnumerator TrySendCoroutine()
        {
            // retry every 5 minutes
            var wait = new WaitForSeconds(5 * 60);
            // The first attempt happens at once from Start, later ones after each 300-second wait.
            while(true)
            {
                TrySend();
                yield return wait;
            }
        }

        private static void TrySend()
        {
            var messages = EncryptedPlayerPrefs.GetOrCreateList<FeedbackMessage>(SaveKey);
            // An empty queue returns early without touching storage.
            if(messages.Count == 0)
                return;

            foreach(var message in messages)
            {
                AnalyticsHelper.LogFeedback(message.Subject + ". \n" + message.Body);
                ServerController.Instance.SendFeedback(message.Subject, message.Body);
            }

            // Runs after every message was handed over, removing the whole queue in one step.
            EncryptedPlayerPrefs.DeleteKey(SaveKey);
        }

        /// <summary>
        /// Serializable so the list can be stored through EncryptedPlayerPrefs; equality compares
        /// Subject and Body by value.
        /// </summary>
        [Serializable]
        private class FeedbackMessage : IEquatable<FeedbackMessage>
        {
            public string Subject;
            public string Body;
            
            public bool Equals(FeedbackMessage other)
            {
                if(ReferenceEquals(null, other))
                    return false;
            
                if(ReferenceEquals(this, other))
                    return true;

                return string.Equals(Subject, other.Subject) && string.Equals(Body, other.Body);
            }

            public override bool Equals(object obj)
            {
                if(ReferenceEquals(null, obj))
                    return false;
                if(ReferenceEquals(this, obj))
                    return true;
                // Exact runtime type match is required, so a subclass instance never equals a base
                // instance.
                if(obj.GetType() != GetType())
                    return false;
                
                return Equals((FeedbackMessage)obj);
            }

            public override int GetHashCode()
            {
                // Null fields contribute 0, so a message with both fields null hashes to 0;
                // Subject's hash is multiplied by 397 before the XOR with Body's.
                return ((Subject != null ? Subject.GetHashCode() : 0) * 397) ^ (Body != null ? Body.GetHashCode() : 0);
            }

            /// <summary>
            /// Goes through static object.Equals, which treats two nulls as equal and one null as
            /// unequal before calling the typed Equals.
            /// </summary>
            public static bool operator ==(FeedbackMessage left, FeedbackMessage right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(FeedbackMessage left, FeedbackMessage right)
            {
                return !Equals(left, right);
            }
        }
    }
}
