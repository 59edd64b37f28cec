/*
 * Singleton Unity component that sends game requests to a remote server through an RpcClient.
 * Awake picks the server URL from the app's version profile and builds the client; Update flushes
 * the client's buffer every frame, and the public methods only add calls to it. Results come back
 * through callbacks or RSG promises, with fallback values when a call fails. A static, throttled
 * internet reachability check is also exposed.
 */
using System;
using System.Collections.Generic;
using LanleLia.Common;
using LanleLia.Core;
using JetBrains.Annotations;
using RSG;
using ZentaRia.SocialNetwork;
using UnityEngine;
using UniversalLib;

namespace ZentaRia.Utility
{
    public class ServerController : MonoBehaviour
    {
        public enum ServerType
        {
            Production,
            Development,
            Local,
        }

        public const string LocalServerUrl = "http://localhost:7580/";
        public const string DevelopmentServerUrl = "http://203.0.113.10:7580/";
        public const string FirstProductionServerUrl = "http://203.0.113.10:7590/";
        public const string SecondProductionServerUrl = "http://203.0.113.10:7591/";
        public const string ThirdProductionServerUrl = "http://203.0.113.10:7592/";

        private const string RpcCallsKey = "RpcClient.RpcCalls";
        /// <summary>
        /// How long a cached reachability result is reused before InternetReachable asks Unity
        /// again.
        /// </summary>
        private static readonly TimeSpan _internetTestInterval = TimeSpan.FromSeconds(15);
        
        private RpcClient _rpcClient;
        private static DateTime _lastInternetTestTime;
        private static bool _internetReachable;

        public string ServerUrl { get; private set; }

        public static ServerController Instance { get; private set; }
        public static bool InternetReachable
        {
            get
            {
                // The first read always tests, since _lastInternetTestTime starts at
                // DateTime.MinValue; later reads within 15 seconds return the cached flag.
                if(DateTime.Now - _lastInternetTestTime > _internetTestInterval)
                {
                    _internetReachable = Application.internetReachability != NetworkReachability.NotReachable;
                    _lastInternetTestTime = DateTime.Now;
                }

                return _internetReachable;
            }
        }

        /// <summary>
        /// Sets Instance unconditionally, so the most recently awakened component wins; public
        /// methods need Awake to have run, since _rpcClient is created here.
        /// </summary>
        void Awake()
        {
            Instance = this;
			switch (AppVersionProfile.Profile.ServerType)
            {
                case ServerType.Production:
                    switch (AppVersionProfile.Profile.ServerIndex)
                    {
                        // Don't reorder items below
                        case 0:
							ServerUrl = FirstProductionServerUrl;
                            break;
                        case 1:
							ServerUrl = SecondProductionServerUrl;
                            break;
                        // Any server index other than 0 or 1 selects the third production URL,
                        // e.g. index 5.
                        default:
							ServerUrl = ThirdProductionServerUrl;
                            break;
                    }
                    break;
                case ServerType.Development:
					ServerUrl = DevelopmentServerUrl;
                    break;
                case ServerType.Local:
	            	ServerUrl = LocalServerUrl;
                    break;
            }
            _rpcClient = new RpcClient(ServerUrl, RpcCallsKey);
        }

        /// <summary>
        /// Flushes queued RPC calls once per frame.
        /// </summary>
        void Update()
        {
            _rpcClient.FlushRpcBuffer();
        }

        public void GetFriendProgress(Action<Dictionary<int,string[]>> callback)
        {
            _rpcClient.AddRpcCall("GetFriendProgress", false, null, (conn, res) =>
            {
                // The callback fires whatever the connection flag, and gets null when the result
                // isn't a Dictionary<int, string[]>.
                var friendProgress = res as Dictionary<int, string[]>;
                callback(friendProgress);
            });
        }

        public void SetOneSignalID(string id)
        {
            _rpcClient.AddRpcCall("SetOneSignalID", false, new object[] { id });
        }

        public void GetUtcTime(Action<DateTime> callback)
        {
            var requestTime = DateTime.Now;
            _rpcClient.AddRpcCall("GetUtcTimeTicks", false, null, (conn, res) =>
            {
                if(!conn)
                    return;
                
                // Adds half the round trip to the server's tick value, e.g. a 400 ms round trip
                // adds 200 ms; nothing is reported when the connection fails.
                var inTime = DateTime.Now - requestTime;
                var served = new DateTime((long)res);
                callback.SafeInvoke(served + new TimeSpan(inTime.Ticks / 2));
            });
        }

        void OnDestroy()
        {
            // Clears Instance only if it still points here, so destroying an older component
            // doesn't null out a newer one.
            if(Instance == this)
                Instance = null;
        }

        public void SetMyScore(long score)
        {
			// The score is sent with a fixed second argument of 0.
			_rpcClient.AddRpcCall("SetMyScore", true, new object[]
			{
				score, 0
			});
        }

        /// <summary>
        /// Server arguments are ordered type, friend IDs, level, start, count, unlike the parameter
        /// order; a failed call resolves with an empty array instead of rejecting.
        /// </summary>
        public IPromise<LeaderboardPlayerData[]> GetLeaderboardSlice(LeaderboardType type, int startPosition = -1, int count = 0, int level = 0)
        {
            var promise = new Promise<LeaderboardPlayerData[]>();
            _rpcClient.AddRpcCall("GetLeaderboardSlice", false, new object[]
            {
                type, GetSocialFriends(), level, startPosition, count
            }, (succ, res) => promise.Resolve(succ ? (LeaderboardPlayerData[])res : new LeaderboardPlayerData[0]));
            return promise;
        }

        /// <summary>
        /// Same arguments and empty-array fallback as GetLeaderboardSlice, but under a separate RPC
        /// name and delivered through SafeInvoke on a callback.
        /// </summary>
        public void GetLeaderboardSliceTest(Action<LeaderboardPlayerData[]> callback, LeaderboardType type, int startPosition = -1, int count = 0, int level = 0)
        {
            _rpcClient.AddRpcCall("GetLeaderboardSliceTest", false, new object[]
            {
                type, GetSocialFriends(), level, startPosition, count
            }, (succ, res) => callback.SafeInvoke(succ ? (LeaderboardPlayerData[])res : new LeaderboardPlayerData[0]));
        }

        /// <summary>
        /// Resolves with null whenever the result isn't a LeaderboardPlayerData; the success flag
        /// isn't checked.
        /// </summary>
        public IPromise<LeaderboardPlayerData> GetMyLeaderboardData(long bestLocalScore, LeaderboardType leaderboardType, int level = 0)
        {
            var promise = new Promise<LeaderboardPlayerData>();
            _rpcClient.AddRpcCall("GetMyLeaderboardData", false, new object[]
            {
                leaderboardType, GetSocialFriends(), level, bestLocalScore
            }, (succ, res) => promise.Resolve(res as LeaderboardPlayerData));
            return promise;
        }

        /// <summary>
        /// A failed call resolves with place 1.
        /// </summary>
        public IPromise<int> GetMaxLeaderboardPlace(LeaderboardType type, int level = 0)
        {
            var promise = new Promise<int>();
            _rpcClient.AddRpcCall("GetMaxLeaderboardPlace", false, new object[]
            {
                type, GetSocialFriends(), level
            }, (succ, res) => promise.Resolve(succ ? (int)res : 1));
            return promise;
        }

        /// <summary>
        /// Gathers friend IDs from Facebook, VK and the platform network in that order into one
        /// array; duplicates across networks are kept.
        /// </summary>
        private string[] GetSocialFriends()
        {
            var friendIds = new List<string>();
            GetSocialFriends(SocialNetworkManager.FacebookNetwork, friendIds);
            GetSocialFriends(SocialNetworkManager.VkNetwork, friendIds);
            GetSocialFriends(SocialNetworkManager.PlatformNetwork, friendIds);
            return friendIds.ToArray();
        }

        private void GetSocialFriends([CanBeNull] ISocialNetwork network, List<string> friendIds)
        {
            // Networks that are null or have no Player add nothing.
            if(network == null || network.Player == null)
                return;
            
            foreach(var friend in network.Player.Friends)
            {
                friendIds.Add(friend.SocialNetworkId);
            }
        }

        public void RateGame()
        {
        }

        public void ResetProgress()
        {
            _rpcClient.AddRpcCall("ResetProgress", true, null);
        }

        public void GetAdInterval(Action<int> callback)
        {
            // ignoreConnectionProblems lets a connection failure still reach the callback, which
            // then gets 3.
            _rpcClient.AddRpcCall("GetAdInterval", false, null, (conn, res) =>
            {
                if(conn)
                    callback((int) res);
                else
                    callback(3);
            }, ignoreConnectionProblems: true);
        }

        public void SetNameAndIcon(string playerName, string iconName)
        {
            _rpcClient.AddRpcCall("SetNameAndIcon", true, new object[] { playerName, iconName });
        }

        public void SendFeedback(string subject, string body)
        {
            _rpcClient.AddRpcCall("SendFeedback", true, new object[] { subject, body });
        }
    }
}
