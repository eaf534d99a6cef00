/*
 * On enable, instantiates every GameObject prefab found under the Resources folder "MovementPaths"
 * as a child, then caches all MovementPath components in its children. Name lookups search that
 * cache. GetPathNames first rebuilds the cache from the whole scene when it is empty or holds a
 * null entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class MovementPathManager : Singleton<MovementPathManager>
{
	private List<MovementPath> availablePaths = new List<MovementPath>();
	public MovementPath[] AvailablePaths
	{
		// Returns a new array, so callers cannot change the cached list through it; the setter
		// replaces the list's contents.
		get { return availablePaths.ToArray(); }
		set
		{
			availablePaths.Clear();
			availablePaths.AddRange(value);
		}
	}

	private void OnEnable()
	{
		GameObject[] paths = Resources.LoadAll<GameObject>("MovementPaths");
		for (int i = 0; i < paths.Length; i++)
		{
			GameObject pathObject = (GameObject)Instantiate(paths[i]);
			pathObject.transform.parent = transform;
		}
		AvailablePaths = GetComponentsInChildren<MovementPath>();
	}

	public bool TryGetMovementPath(string name, out MovementPath path)
	{
		// Find returns the first match, so among paths sharing a pathName the earliest in the list
		// wins.
		path = availablePaths.Find(p => p.pathName == name);
		return path != null;
	}

	public string[] GetPathNames()
	{
		if (availablePaths == null || availablePaths.Count == 0 || availablePaths.Contains(null))
			AvailablePaths = FindObjectsOfType<MovementPath>();

		string[] names = new string[availablePaths.Count];
		for (int i = 0; i < names.Length; i++)
		{
			names[i] = availablePaths[i].pathName;
		}
		
		return names;
	}
	
	public List<string> GetPathNamesList()
	{
		List<string> names = new List<string>();
		
		foreach(MovementPath path in availablePaths)
		{
			names.Add(path.pathName);	
		}
		
		return names;
	}
}
