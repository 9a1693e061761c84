using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps one instance of each prefab asked for by its Resources path: the first request instantiates it, every later
/// request gets the same instance back (a new one only if that one was destroyed).
/// </summary>
public class SimplePool
{
	Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

	public GameObject GetObject(string path)
	{
		GameObject obj;
		if (!objects.TryGetValue(path, out obj) || obj == null)
		{
			obj = Object.Instantiate(Resources.Load<GameObject>(path));
			objects[path] = obj;
		}
		return obj;
	}
}
