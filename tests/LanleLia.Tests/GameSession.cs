using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using LanleLia.Player;
using UnityEngine;
using Xunit;
using ZentaRia.SocialNetwork;

namespace LanleLia.Tests
{
	/// <summary>
	/// The game as Player/ runs it, for the job tests: a fresh prefs folder, the server stand-in on the local
	/// server's port (started once for the whole run), the loader scene launched and settled on its first screen.
	/// What the game and the server log is kept in Log.
	/// </summary>
	public sealed class GameSession : IDisposable
	{
		private static readonly object ServerLock = new object();
		private static GameServer.Server _server;

		private readonly TextWriter _out = Console.Out;
		private readonly TextWriter _error = Console.Error;
		private readonly StringWriter _log = new StringWriter();

		public GamePlayer Player { get; }
		public string DataPath { get; }

		/// <summary>
		/// Everything the game and the server wrote while this session ran.
		/// </summary>
		public string Log
		{
			get
			{
				lock (_log)
				{
					return _log.ToString();
				}
			}
		}

		/// <summary>
		/// What the first screen showed.
		/// </summary>
		public string FirstScreen { get; }

		public GameSession(bool editor = false, string dataPath = null, bool server = true)
		{
			if (server)
			{
				StartServer();
			}
			else
			{
				StopServer();
			}
			TextWriter log = TextWriter.Synchronized(_log);
			Console.SetOut(log);
			Console.SetError(log);
			EngineHost.Reset();
			ResetStatics();
			// Tables are dealt from the engine's random draws: the same for every run of the tests.
			UnityEngine.Random.InitState(7580);
			DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "lanlelia-jobs-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataPath);
			GamePlayer.Configure(DataPath, editor);
			Player = new GamePlayer();
			FirstScreen = Player.Launch();
		}

		/// <summary>
		/// Carries out the command lines one after another and returns what the last one printed.
		/// </summary>
		public string Run(params string[] commands)
		{
			string text = string.Empty;
			foreach (string command in commands)
			{
				text = Player.Execute(command);
			}
			return text;
		}

		/// <summary>
		/// Carries out the command lines, then returns what show prints.
		/// </summary>
		public string Show(params string[] commands)
		{
			Run(commands);
			return Player.Execute("show");
		}

		/// <summary>
		/// Ends the app as a quit does; the prefs folder stays for a later session when keepData is set.
		/// </summary>
		public void Dispose()
		{
			Dispose(false);
		}

		public void Dispose(bool keepData)
		{
			Player.Exit();
			EngineHost.Reset();
			Console.SetOut(_out);
			Console.SetError(_error);
			if (!keepData)
			{
				Directory.Delete(DataPath, true);
			}
		}

		/// <summary>
		/// The game's static fields as a fresh process has them, taken when the test assembly loads.
		/// </summary>
		private static readonly List<KeyValuePair<FieldInfo, object>> FreshStatics = new List<KeyValuePair<FieldInfo, object>>();

		[ModuleInitializer]
		internal static void TakeFreshStatics()
		{
			foreach (Type type in typeof(LanleLia.Core.Game).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			{
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral))
				{
					FreshStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
				}
			}
		}

		/// <summary>
		/// Each launch of the app is a new process: the game's static state (the current game, the open popup, the
		/// loaded localization, the statistics...) starts as it was, the push SDK has no listener yet, and the sign-in
		/// services are logged out.
		/// </summary>
		private static void ResetStatics()
		{
			foreach (KeyValuePair<FieldInfo, object> pair in FreshStatics)
			{
				if (!pair.Key.IsInitOnly)
				{
					pair.Key.SetValue(null, pair.Value);
				}
				else if (pair.Value is IList list && !list.IsFixedSize)
				{
					list.Clear();
				}
			}
			OneSignal.idsAvailableDelegate = null;
			foreach (ISocialNetwork network in new[] { SocialNetworkManager.FacebookNetwork, SocialNetworkManager.VkNetwork, SocialNetworkManager.PlatformNetwork })
			{
				network.Logout();
			}
		}

		/// <summary>
		/// The game reaches its local server on its fixed port, so no other server may listen there while the tests run.
		/// </summary>
		private static void StartServer()
		{
			lock (ServerLock)
			{
				if (_server != null)
				{
					return;
				}
				_server = new GameServer.Server();
				_server.Start(GameServer.Server.DefaultPort);
			}
		}

		private static void StopServer()
		{
			lock (ServerLock)
			{
				_server?.Stop();
				_server = null;
			}
		}
	}
}
