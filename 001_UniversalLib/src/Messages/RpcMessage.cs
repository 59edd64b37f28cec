/*
 * Envelope for one exchange. It carries the sender's account and device identifiers, bundle
 * version, platform and developer key, a list of calls, a list of responses, and the sender's
 * clock in UTC and in local time.
 */
namespace UniversalLib.Messages
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class RpcMessage
    {
        #region Constants

        public const string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

        #endregion

        #region Enums

        public enum Platform
        {
            Editor, 

            Android, 

            IOS, 

            Steam, 

            WindowsPhone
        }

        #endregion

        #region Fields

        public string AppleId;

        public string GoogleId;

        public string DeviceId;

        public string FacebookId;

        public string BundleVersion;

        public Platform DevicePlatform;

        public string DeveloperKey;

        /// <summary>
        /// Both lists start empty, so callers can add to them without creating them first.
        /// </summary>
        public List<RpcCall> RpcCalls = new List<RpcCall>();

        public List<RpcResponse> RpcResponses = new List<RpcResponse>();

        public DateTime CurrentTimeUtc;

        public DateTime CurrentLocalTime;

        #endregion

        #region Nested Types

        /// <summary>
        /// Pairs a call ID string with a result. The constructor wraps the result in RpcArgument,
        /// so a null result becomes an argument with null fields, while a default struct has a null
        /// Result.
        /// </summary>
        [Serializable]
        public struct RpcResponse
        {
            #region Constructors and Destructors

            public RpcResponse(string callId, object result)
            {
                this.CallID = callId;
                this.Result = new RpcArgument(result);
            }

            #endregion

            #region Public Methods and Operators

            public override string ToString()
            {
                return "{ Result: " + this.Result + " }";
            }

            #endregion

            #region Fields

            public string CallID;

            public RpcArgument Result;

            #endregion
        }

        #endregion
    }
}
