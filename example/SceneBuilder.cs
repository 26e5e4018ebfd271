// The game's scene, built in code as Unity would load it from the scene file.
using UnityEngine;

public static partial class SceneBuilder
{
	public static void Build(int index)
	{
	}
}
