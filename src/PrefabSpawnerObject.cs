/*
 * Serializable description of a prefab to spawn, with a name, position, scale and parent
 * transform.
 */
using UnityEngine;

[System.Serializable]
public struct PrefabSpawnerObject {
	public string name;
	public GameObject prefab;
	public Vector3 position;
	public Vector3 scale;
	public Transform parent;
}
