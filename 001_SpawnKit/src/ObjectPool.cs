/*
 * Spawn and Recycle for UI copies (rank tiles, hero tiles, coin effects). Spawn hands out a recycled
 * copy of the prefab when one is kept, else a new instance, parented and active. Recycle
 * deactivates a spawned copy and keeps it in its prefab's list; an object that Spawn did not make
 * is destroyed. Copies destroyed with their scene compare equal to null and are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
	private static readonly Dictionary<GameObject, List<GameObject>> recycled = new Dictionary<GameObject, List<GameObject>>();
	private static readonly Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

	public static GameObject Spawn(this GameObject prefab, Transform parent)
	{
		GameObject go = null;
		List<GameObject> list;
		if (recycled.TryGetValue(prefab, out list))
		{
			while (go == null && list.Count > 0)
			{
				go = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
				if (go == null)
					prefabOf.Remove(go);
			}
		}
		if (go == null)
		{
			go = (GameObject)Object.Instantiate(prefab);
			prefabOf[go] = prefab;
		}

		Transform tf = go.transform;
		tf.parent = parent;
		tf.localPosition = prefab.transform.localPosition;
		tf.localRotation = prefab.transform.localRotation;
		tf.localScale = prefab.transform.localScale;
		go.SetActive(true);
		return go;
	}

	public static void Recycle(this GameObject obj)
	{
		GameObject prefab;
		if (!prefabOf.TryGetValue(obj, out prefab))
		{
			Object.Destroy(obj);
			return;
		}

		obj.SetActive(false);
		obj.transform.parent = null;
		List<GameObject> list;
		if (!recycled.TryGetValue(prefab, out list))
		{
			list = new List<GameObject>();
			recycled[prefab] = list;
		}
		list.Add(obj);
	}
}
