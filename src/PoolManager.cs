using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
	public static PoolManager instance;

	public GameObject[] prefabs;
	public int count = 20;
	private List<GameObject> pool = new List<GameObject>();

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		// Each prefab is copied count times, inactive and named after the prefab.
		foreach (GameObject prefab in prefabs)
		{
			for (int i = 0; i < count; i++)
			{
				GameObject obj = Instantiate(prefab, transform.position, Quaternion.identity, transform);
				obj.name = prefab.name;
				obj.SetActive(false);
				pool.Add(obj);
			}
		}
	}

	// Returns a free copy moved there and activated, or null when all are in use.
	public Transform ActivateObject(string name, Vector3 position, Transform parent)
	{
		GameObject obj = pool.Find(o => o.name == name && !o.activeSelf);
		if (obj == null)
		{
			return null;
		}
		obj.transform.parent = parent;
		obj.transform.position = position;
		obj.SetActive(true);
		return obj.transform;
	}

	public void DeactivateAllObjects(string name)
	{
		foreach (GameObject obj in pool.FindAll(o => o.name == name))
		{
			obj.SetActive(false);
		}
	}
}
