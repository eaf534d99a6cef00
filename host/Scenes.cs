// The scene builders: what each scene of the game holds, as Unity's scene files would.
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene((int)Scene.Bootstrapper, Bootstrapper);
	}

	static void Bootstrapper()
	{
	}
}
