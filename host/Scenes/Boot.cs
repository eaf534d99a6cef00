// Scene 1 (Bootstrapper): the persistent managers and the title prompt.
using UnityEngine;

public static partial class Scenes
{
	static void Bootstrapper()
	{
	}
}
