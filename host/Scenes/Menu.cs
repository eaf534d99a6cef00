// Scene 2 (Menu): NewMenuManager and its views.
using UnityEngine;

public static partial class Scenes
{
	static void Menu()
	{
	}
}
