using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the host's part. Reads commands, one a line, from standard input and prints
/// what the screen would show. Settings: GAME_DATA_DIR (the phone's data folder, default data/
/// beside the program), GAME_RESOURCES_DIR (default Resources/ beside the program), GAME_SEED
/// (repeats the game's random choices).
/// </summary>
public static class Program
{
	public static int Main()
	{
		string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(AppContext.BaseDirectory, "data");
		string resources = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
		string seedText = Environment.GetEnvironmentVariable("GAME_SEED");
		int seed;
		EngineHost.LogWriter = (level, message) => Console.WriteLine("[" + level + "] " + message);
		Session session = Session.Start(data, resources, int.TryParse(seedText, out seed) ? seed : (int?)null);
		Console.WriteLine("main menu loaded; type commands (an unknown one prints help)");
		string line;
		while (!session.Finished && (line = Console.ReadLine()) != null)
		{
			string output = session.Execute(line);
			if (output.Length > 0) Console.WriteLine(output);
		}
		if (EngineHost.QuitRequested) Console.WriteLine("the app quit");
		return 0;
	}
}
