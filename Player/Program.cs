using System;
using System.IO;

namespace LanleLia.Player
{
	/// <summary>
	/// The start: runs the game from its first scene and reads one command a line from standard input.
	/// Options: --data DIR (where prefs are kept; else ~/.lanlelia), --editor (run as the Unity editor).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".lanlelia");
			bool editor = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
				{
					dataPath = Path.GetFullPath(args[++i]);
				}
				else if (args[i] == "--editor")
				{
					editor = true;
				}
				else
				{
					Console.Error.WriteLine("usage: Player [--data DIR] [--editor]");
					return 2;
				}
			}
			Directory.CreateDirectory(dataPath);
			// The game's log (Debug.Log) goes to standard error, so standard output carries only the commands' output.
			TextWriter output = Console.Out;
			Console.SetOut(Console.Error);
			GamePlayer.Configure(dataPath, editor);

			var player = new GamePlayer();
			output.WriteLine(player.Launch());

			string line;
			while (!player.Quit && (line = Console.ReadLine()) != null)
			{
				if (Console.IsInputRedirected)
				{
					output.WriteLine("> " + line);
				}
				string text = player.Execute(line);
				if (text.Length > 0)
				{
					output.WriteLine(text);
				}
			}
			player.Exit();
			return 0;
		}
	}
}
