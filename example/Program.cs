// The start: runs the game's scenes with the engine stand-in and takes typed commands on standard
// input, one per line (see Session.Do); after each it prints what the screen shows.
// The save lives in $GAME_SAVE_DIR, or ~/.game-save, so a second start continues the first.
using System;
using System.IO;

public static class Program
{
	public static void Main()
	{
		string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-save");
		Console.WriteLine("save: " + dir);
		using (Session s = new Session(dir, line => Console.WriteLine("log: " + line)))
		{
			Console.WriteLine("web server: " + s.Server.BaseUrl);
			Console.WriteLine(s.Screen());
			string line;
			while (!s.Quit && (line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0) continue;
				Console.WriteLine("> " + line);
				Console.WriteLine(s.Do(line));
			}
		}
	}
}
