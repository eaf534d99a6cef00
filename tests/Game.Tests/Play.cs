using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

// Runs the program as host/ does, in a data folder of the test's own, with typed commands.
public static class Play
{
	static List<KeyValuePair<FieldInfo, object>> statics;

	// A new run; pass the folder of an earlier run to see its saves (a second run).
	public static string Start(string dataFolder = null)
	{
		dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"), "Program_Data");
		Environment.SetEnvironmentVariable("PROGRAM_DATA", dataFolder);
		UnityEngine.Engine.Reset();
		NewProcessStatics();
		UnityPlayer.Start();
		return dataFolder;
	}

	// The game's static fields as a new process has them: kept from the first run, put back after.
	static void NewProcessStatics()
	{
		if (statics == null)
		{
			statics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type type in typeof(GameManager).Assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition)
					continue;
				RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!field.IsLiteral && !field.IsInitOnly)
						statics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
			}
		}
		else
			foreach (KeyValuePair<FieldInfo, object> field in statics)
				field.Key.SetValue(null, field.Value);
	}

	public static string Type(params string[] lines)
	{
		foreach (string line in lines)
			UnityPlayer.Run(line);
		return UnityPlayer.Screen();
	}
}
