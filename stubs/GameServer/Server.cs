// Stands in for the game's server: decodes RpcMessages, runs their calls on data kept in memory and answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UniversalLib;
using UniversalLib.Messages;

namespace GameServer
{
    /// <summary>
    /// Answers the RPC calls of the game's ServerController over HTTP. Each POST body is an
    /// RpcMessage, binary serialized, gzipped and AES encrypted with RpcMessage.EncryptionKey; the
    /// reply is one RpcMessage holding an RpcResponse per call, encoded the same way. The player is
    /// the message's DeviceId. Requests are served one at a time on one thread.
    /// </summary>
    public class Server
    {
        public const int DefaultPort = 7580;

        /// <summary>
        /// Fullscreen ads are shown every this many chances.
        /// </summary>
        private const int AdInterval = 3;

        private static readonly BinarySerializer _serializer = new BinarySerializer();

        private readonly Dictionary<string, PlayerRecord> _players = new Dictionary<string, PlayerRecord>();
        private HttpListener _listener;
        private Thread _thread;

        public void Start(int port)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add("http://localhost:" + port + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
            _thread.Join();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }

                try
                {
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    var reply = Encode(Answer(Decode(body.ToArray())));
                    context.Response.ContentType = "application/octet-stream";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Bad request: " + e.Message);
                    context.Response.StatusCode = 400;
                }

                context.Response.Close();
            }
        }

        public static byte[] Encode(RpcMessage message)
        {
            return AesEncryptor.EncryptBytes(Utils.CompressGzip(_serializer.SerializeToBytes(message)), RpcMessage.EncryptionKey);
        }

        public static RpcMessage Decode(byte[] data)
        {
            return _serializer.DeserializeBytes<RpcMessage>(Utils.DecompressGzip(AesEncryptor.DecryptBytes(data, RpcMessage.EncryptionKey)));
        }

        private RpcMessage Answer(RpcMessage message)
        {
            PlayerRecord player;
            if (!_players.TryGetValue(message.DeviceId ?? "", out player))
                _players[message.DeviceId ?? ""] = player = new PlayerRecord { Id = _players.Count + 1, DeviceId = message.DeviceId };

            var reply = new RpcMessage { CurrentTimeUtc = DateTime.UtcNow, CurrentLocalTime = DateTime.Now };
            foreach (var call in message.RpcCalls)
            {
                object result = null;
                try
                {
                    result = Run(player, call.FunctionName, call.Args.Select(a => a.Arg).ToArray());
                    Console.WriteLine(player.Id + " " + call);
                }
                catch (Exception e)
                {
                    Console.WriteLine(player.Id + " " + call.FunctionName + " failed: " + e.Message);
                }

                reply.RpcResponses.Add(new RpcMessage.RpcResponse(call.ID, result));
            }

            return reply;
        }

        /// <summary>
        /// Runs one call with the arguments ServerController sends and returns the result its
        /// callback reads.
        /// </summary>
        private object Run(PlayerRecord player, string functionName, object[] args)
        {
            switch (functionName)
            {
                case "SetMyScore":
                    // (long score, int level)
                    player.Score = Math.Max(player.Score ?? 0, Convert.ToInt64(args[0]));
                    return null;
                case "GetLeaderboardSlice":
                    // (type, friends, level, startPosition, count): the places in
                    // [startPosition, startPosition + count); a count of 0 or less reaches the end.
                    var start = Convert.ToInt32(args[3]);
                    var count = Convert.ToInt32(args[4]);
                    return Board(player, args).Where(p => p.Position >= start && (count <= 0 || p.Position < start + count)).ToArray();
                case "GetMyLeaderboardData":
                    // (type, friends, level, long bestLocalScore)
                    return MyData(player, Board(player, args), Convert.ToInt64(args[3]));
                case "GetMaxLeaderboardPlace":
                    // (type, friends, level)
                    return Board(player, args).Length;
                case "GetAdInterval":
                    return AdInterval;
                case "SetOneSignalID":
                    player.OneSignalId = (string)args[0];
                    return null;
                case "SetNameAndIcon":
                    player.Name = (string)args[0];
                    player.Icon = (string)args[1];
                    return null;
                case "SendFeedback":
                    var feedback = "Feedback from " + player.Id + ": " + args[0] + Environment.NewLine + args[1];
                    Console.WriteLine(feedback);
                    return null;
                case "ResetProgress":
                    player.Score = null;
                    return null;
                default:
                    Console.WriteLine("Unknown call " + functionName);
                    return null;
            }
        }

        /// <summary>
        /// The players with a score, best first (ties by who came first), with 1-based places.
        /// FriendAllTime holds only the player and the friend ids of args[1].
        /// </summary>
        private LeaderboardPlayerData[] Board(PlayerRecord player, object[] args)
        {
            var friends = (LeaderboardType)args[0] == LeaderboardType.FriendAllTime ? (string[])args[1] ?? new string[0] : null;
            return _players.Values
                .Where(p => p.Score != null && (friends == null || p == player || friends.Contains(p.DeviceId)))
                .OrderByDescending(p => p.Score).ThenBy(p => p.Id)
                .Select((p, i) => p.ToData(p.Score.Value, i + 1, i + 1))
                .ToArray();
        }

        /// <summary>
        /// RealPosition is the player's place on the board (after the last one when absent);
        /// Position is the place the better of the stored and the local best score earns.
        /// </summary>
        private static LeaderboardPlayerData MyData(PlayerRecord player, LeaderboardPlayerData[] board, long bestLocalScore)
        {
            var score = Math.Max(player.Score ?? 0, bestLocalScore);
            var mine = board.FirstOrDefault(p => p.Id == player.Id);
            var position = 1 + board.Count(p => p.Id != player.Id && p.Score > score);
            return player.ToData(score, position, mine == null ? board.Length + 1 : mine.Position);
        }

        /// <summary>
        /// What the server keeps of a player. Id counts the players in order of their first call.
        /// </summary>
        private class PlayerRecord
        {
            public long Id;
            public string DeviceId;
            public long? Score;
            public string Name;
            public string Icon;
            public string OneSignalId;

            /// <summary>
            /// A player without a name is shown by its number.
            /// </summary>
            public LeaderboardPlayerData ToData(long score, int position, int realPosition)
            {
                return new LeaderboardPlayerData
                {
                    Id = Id,
                    Name = Name ?? Id.ToString(),
                    PictureURL = Icon,
                    Score = score,
                    Position = position,
                    RealPosition = realPosition
                };
            }
        }
    }
}
