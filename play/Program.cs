// The start of the program: dotnet run --project play -- [scene] (default home). Reads one command a line
// from standard input and prints what changed on screen. Settings (environment variables): GAME_DATA, the
// data folder (default ./data); FB_USER_ID and the other FB_* of the Facebook stand-in; http_proxy.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		Console.Write(Host.start(args.Length > 0 ? args[0] : "home", Environment.GetEnvironmentVariable("GAME_DATA") ?? "data"));
		string line;
		while (!UnityEngine.Application.quit && (line = Console.ReadLine()) != null) {
			Console.Write(Host.run(line));
		}
		Host.stop();
	}
}
