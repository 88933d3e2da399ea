using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour {

	public GameObject PooledObject;
	public int PooledAmount = 20;
	public List<GameObject> PooledObjects;

	void Start () {
		PooledObjects = new List<GameObject>();
		for (int i = 0; i < PooledAmount; i++) {
			createObject();
		}
	}

	public GameObject GetPooledObject () {
		foreach (GameObject obj in PooledObjects) {
			if (!obj.activeSelf) {
				return obj;
			}
		}
		return createObject();
	}

	// Each copy is activated once so that its Awake has run before a caller sets it up.
	private GameObject createObject () {
		GameObject obj = (GameObject)Instantiate(PooledObject);
		obj.SetActive(true);
		obj.SetActive(false);
		PooledObjects.Add(obj);
		return obj;
	}
}
