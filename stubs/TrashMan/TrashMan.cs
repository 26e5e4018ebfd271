// Stand-in for the TrashMan pooling plugin: spawn reuses an inactive clone the prefab's pool
// holds (reactivated with SetActive(true)) or instantiates a new one; despawn deactivates a clone
// and puts it back in its prefab's pool.
using System.Collections.Generic;
using UnityEngine;

public class TrashMan : MonoBehaviour
{
	// Keyed by reference: two destroyed objects compare equal under Unity's null rule.
	static readonly Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>(ReferenceEqualityComparer.Instance);
	static readonly Dictionary<GameObject, GameObject> prefabOfClone = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

	public static GameObject spawn(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab == null)
			return null;
		Stack<GameObject> pool;
		if (pools.TryGetValue(prefab, out pool))
		{
			while (pool.Count > 0)
			{
				GameObject reused = pool.Pop();
				// A clone destroyed since it was despawned (e.g. by a scene load) is dropped.
				if (reused == null)
				{
					prefabOfClone.Remove(reused);
					continue;
				}
				reused.transform.position = position;
				reused.transform.rotation = rotation;
				reused.SetActive(true);
				return reused;
			}
		}
		GameObject clone = Object.Instantiate(prefab, position, rotation);
		prefabOfClone[clone] = prefab;
		clone.SetActive(true);
		return clone;
	}

	/// <summary>Deactivates the object; a clone TrashMan spawned goes back into its prefab's pool.</summary>
	public static void despawn(GameObject go)
	{
		if (go == null)
			return;
		go.SetActive(false);
		GameObject prefab;
		if (!prefabOfClone.TryGetValue(go, out prefab))
			return;
		Stack<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool))
			pools[prefab] = pool = new Stack<GameObject>();
		foreach (GameObject pooled in pool)
			if (ReferenceEquals(pooled, go))
				return;
		pool.Push(go);
	}
}
