/*
 * Instantiates prefabs from their spawn settings, then renames, parents and places each copy. Each
 * copy is returned along with the name it ended up with. The list overload spawns the entries in
 * order.
 */
using System.Collections.Generic;
using Object = UnityEngine.Object;

[System.Serializable]
public struct PrefabSpawnerResult {
    public string name;
    public UnityEngine.GameObject gameObject;

    public PrefabSpawnerResult(string name, UnityEngine.GameObject gameObject) {
        this.name = name;
        this.gameObject = gameObject;
    }
}

public class PrefabSpawner {

	/// <summary>Instancia el prefab y retorna el nombre instanciado</summary>
    public static PrefabSpawnerResult Spawn(PrefabSpawnerObject spawnObject) {
        UnityEngine.GameObject go = Object.Instantiate(spawnObject.prefab);
        UnityEngine.Transform transform = go.transform;

        string name = spawnObject.name;
        // A null or empty name keeps the name Unity gave the copy, and that name is the one
        // returned.
        if (!string.IsNullOrEmpty(name)) {
            go.name = name;
        }
        else {
            name = go.name;
        }

        if (spawnObject.parent != null) {
            transform.parent = spawnObject.parent;
        }

        // These are set after parenting, so with a parent they are relative to it.
        transform.localPosition = spawnObject.position;
        transform.localScale = spawnObject.scale;

        return new PrefabSpawnerResult(name, go);
    }

    /// <summary>Instancia los prefabs y retorna los nombres instanciados</summary>
    /// <param name="objects">Lista de objetos con los datos de los prefabs a instanciar</param>
    public static List<PrefabSpawnerResult> Spawn(List<PrefabSpawnerObject> objects) {
        // Capacity is preset to the input count, and results keep the input order.
        List<PrefabSpawnerResult> result = new List<PrefabSpawnerResult>(objects.Count);
        foreach (PrefabSpawnerObject item in objects) {
            result.Add(Spawn(item));
        }

        return result;
    }
}
