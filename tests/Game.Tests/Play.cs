using System;
using System.IO;

// Runs the program as host/ does, in a data folder of the test's own, with typed commands.
public static class Play
{
	// A new run; pass the folder of an earlier run to see its saves (a second run).
	public static string Start(string dataFolder = null)
	{
		dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PROGRAM_DATA", dataFolder);
		UnityPlayer.Start();
		return dataFolder;
	}

	public static string Type(params string[] lines)
	{
		foreach (string line in lines)
			UnityPlayer.Run(line);
		return UnityPlayer.Screen();
	}
}
