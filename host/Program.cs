// The start: does the Unity player's part (scenes and assets registered, scene 1 loaded,
// frames run at 60 per second of game time) and takes typed commands, one a line.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		UnityPlayer.Start();
		string line;
		while (!UnityEngine.Engine.QuitRequested && (line = input.ReadLine()) != null && UnityPlayer.Run(line))
			;
		UnityPlayer.Quit();
		return 0;
	}
}
