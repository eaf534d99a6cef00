using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A named path of world positions that enemies follow with iTween (easing and looping by iTween's names).
/// </summary>
public class MovementPath : MonoBehaviour
{
	public string pathName;
	public List<Vector3> nodes = new List<Vector3>();
	public float duration = 1f;
	public bool useMovementSpeed;
	public bool orientToPath;
	public string pathEasingType = "linear";
	public string pathLoopingType = "none";

	public static Vector3[] GetPath(string pathName)
	{
		MovementPath path;
		Singleton<MovementPathManager>.Instance.TryGetMovementPath(pathName, out path);
		return path.nodes.ToArray();
	}
}
