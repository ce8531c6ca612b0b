using System;

namespace Host
{
	static class Program
	{
		// dotnet run --project Host [-- SceneName]: loads Title, or the scene named, then reads commands.
		static int Main(string[] args)
		{
			var shell = new Shell(Environment.GetEnvironmentVariable("GAME_DATA_DIR"));
			shell.Start(args.Length > 0 ? args[0] : "Title");
			string line;
			while (!shell.Quit && (line = Console.ReadLine()) != null)
			{
				if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				shell.Run(line);
			}
			UnityEngine.PlayerPrefs.Save();	// as the engine does when the application closes
			return 0;
		}
	}
}
