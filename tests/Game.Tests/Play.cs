using System;
using System.IO;
using InControl;

// Runs the program as host/ does, in a data folder of the test's own, with typed commands.
public static class Play
{
	// A new run; pass the folder of an earlier run to see its saves (a second run).
	public static string Start(string dataFolder = null)
	{
		dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("PROGRAM_DATA", dataFolder);
		UnityEngine.Engine.Reset();
		// A new process would start the game's static state anew: run its initializers again.
		foreach (Type type in typeof(GameManager).Assembly.GetTypes())
			if (!type.IsGenericTypeDefinition && type.TypeInitializer != null)
				type.TypeInitializer.Invoke(null, null);
		InputManager.MasterDevice = null;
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
