/*
 * Reuses instances of effect and projectile prefabs. Objects are pooled per prefab (a Resources
 * path or a live object used as the original); an instance that has gone inactive is handed out
 * again, active, before a new one is made. A reserved instance is made new and left out of the
 * pool, for callers that keep it and show and hide it themselves. Instances of a scene that was
 * left are gone and drop out of their pool.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager
{
	static Dictionary<object, List<GameObject>> pools = new Dictionary<object, List<GameObject>>();

	public static GameObject GetObject(string path, bool isReserved = false)
	{
		return GetObject(path, Resources.Load<GameObject>(path), isReserved);
	}

	public static GameObject GetObject(GameObject original)
	{
		return GetObject(original, original, false);
	}

	static GameObject GetObject(object key, GameObject original, bool isReserved)
	{
		List<GameObject> pool;
		if (!pools.TryGetValue(key, out pool))
		{
			pool = new List<GameObject>();
			pools.Add(key, pool);
		}
		pool.RemoveAll(obj => obj == null);
		if (!isReserved)
		{
			foreach (GameObject obj in pool)
			{
				if (!obj.activeSelf)
				{
					obj.SetActive(true);
					return obj;
				}
			}
		}
		GameObject created = Object.Instantiate(original);
		created.SetActive(true);
		if (!isReserved)
			pool.Add(created);
		return created;
	}
}
