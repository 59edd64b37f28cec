using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UniversalLib;
using UniversalLib.Messages;
using Xunit;
using ZentaRia.Utility;

namespace LanleLia.Tests
{
    /// <summary>
    /// The game's server calls, made through ServerController and RpcClient while frames run,
    /// against the server stand-in started on a free loopback port.
    /// </summary>
    [Collection("Engine")]
    public class ServerTests : IDisposable
    {
        private const string RpcCallsKey = "RpcClient.RpcCalls";

        private readonly string _url;
        private readonly string _dataPath = Path.Combine(Path.GetTempPath(), "lanlelia-server-" + Guid.NewGuid().ToString("N"));
        private readonly ServerController _controller;
        private readonly RpcClient _rpcClient;
        private GameServer.Server _server;

        public ServerTests()
        {
            EngineHost.Reset();
            Directory.CreateDirectory(_dataPath);
            EngineHost.SetPersistentDataPath(_dataPath);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _url = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();

            // Awake aims the controller at the local server's fixed port; the test points its client
            // at the test's own port instead.
            _controller = new GameObject("ServerController").AddComponent<ServerController>();
            _rpcClient = new RpcClient(_url, RpcCallsKey);
            typeof(ServerController).GetField("_rpcClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_controller, _rpcClient);
        }

        public void Dispose()
        {
            _server?.Stop();
            EngineHost.Reset();
            Directory.Delete(_dataPath, true);
        }

        [Fact]
        public void LeaderboardIsBuiltFromTheStoredScores()
        {
            StartServer();
            PostAsAnotherPlayer(new RpcCall("SetNameAndIcon", null, new object[] { "Rival", "icon_2" }),
                new RpcCall("SetMyScore", null, new object[] { 900L, 0 }));

            _controller.SetNameAndIcon("Me", "icon_1");
            _controller.SetMyScore(700);
            LeaderboardPlayerData[] slice = null;
            LeaderboardPlayerData me = null;
            int maxPlace = 0, friendsMaxPlace = 0;
            _controller.GetLeaderboardSlice(LeaderboardType.AllTime, 0, 10).Done(s => slice = s);
            // A local best above the stored score places the player higher than the server has it.
            _controller.GetMyLeaderboardData(1000, LeaderboardType.AllTime).Done(m => me = m);
            _controller.GetMaxLeaderboardPlace(LeaderboardType.AllTime).Done(p => maxPlace = p);
            _controller.GetMaxLeaderboardPlace(LeaderboardType.FriendAllTime).Done(p => friendsMaxPlace = p);
            RunFramesUntil(() => slice != null && me != null && maxPlace != 0 && friendsMaxPlace != 0);

            Assert.Equal(new[] { "Rival", "Me" }, slice.Select(p => p.Name));
            Assert.Equal(new[] { 900L, 700L }, slice.Select(p => p.Score));
            Assert.Equal(new[] { 1, 2 }, slice.Select(p => p.Position));
            Assert.Equal(new[] { "icon_2", "icon_1" }, slice.Select(p => p.PictureURL));
            Assert.Equal(slice[1].Id, me.Id);
            Assert.Equal((1, 2, 1000L, "Me"), (me.Position, me.RealPosition, me.Score, me.Name));
            Assert.Equal(2, maxPlace);
            // Without social friends the friends board holds only the player.
            Assert.Equal(1, friendsMaxPlace);
        }

        [Fact]
        public void WithoutServerCallsFailAndImportantOnesAreDeliveredLater()
        {
            bool? delivered = null;
            object result = "none";
            _rpcClient.AddRpcCall("GetUtcTimeTicks", false, null, (d, r) =>
            {
                delivered = d;
                result = r;
            });
            LeaderboardPlayerData[] slice = null;
            _controller.GetLeaderboardSlice(LeaderboardType.AllTime).Done(s => slice = s);
            _controller.SetMyScore(700);
            RunFramesUntil(() => delivered != null && slice != null);

            Assert.False(delivered.Value);
            Assert.Null(result);
            Assert.Empty(slice);
            Assert.True(EncryptedPlayerPrefs.HasKey(RpcCallsKey));

            StartServer();
            RunFramesUntil(() => !EncryptedPlayerPrefs.HasKey(RpcCallsKey));
            LeaderboardPlayerData me = null;
            _controller.GetMyLeaderboardData(0, LeaderboardType.AllTime).Done(m => me = m);
            RunFramesUntil(() => me != null);

            Assert.Equal((700L, 1), (me.Score, me.RealPosition));
        }

        private void StartServer()
        {
            _server = new GameServer.Server();
            _server.Start(new Uri(_url).Port);
        }

        /// <summary>
        /// Sends calls as a second device, encoded as the game encodes them.
        /// </summary>
        private void PostAsAnotherPlayer(params RpcCall[] calls)
        {
            var message = new RpcMessage { DeviceId = "another-device" };
            message.RpcCalls.AddRange(calls);
            using (var http = new HttpClient())
            {
                var reply = http.PostAsync(_url, new ByteArrayContent(GameServer.Server.Encode(message))).Result;
                Assert.Equal(calls.Length, GameServer.Server.Decode(reply.Content.ReadAsByteArrayAsync().Result).RpcResponses.Count);
            }
        }

        /// <summary>
        /// Runs frames (ServerController flushes its calls in Update) until the condition holds.
        /// </summary>
        private static void RunFramesUntil(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "no answer in time");
                EngineHost.Step();
                Thread.Sleep(5);
            }
        }
    }
}
