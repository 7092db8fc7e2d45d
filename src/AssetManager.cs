/*
 * Holds inspector-assigned tables of prefabs, sprites, textures and materials and serves them by
 * name or by enum type through a scene-wide instance. Every lookup scans its list in order and
 * returns the first match, or null when nothing matches. On Awake the instance registers itself
 * and instantiates, then destroys, one copy of each prefab flagged for caching.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetManager : MonoBehaviour
{
    #region Class

	[System.Serializable]
	public class GameObjectAsset
	{
		public string name;
		public GameObject obj;
		/// <summary>
		/// When true, Awake instantiates one copy of obj and immediately destroys it.
		/// </summary>
		public bool cache;
	}

	[System.Serializable]
	public class SpriteAsset
	{
		public string name;
		public Sprite obj;
	}

	[System.Serializable]
	public class Texture2DAsset
	{
		public string name;
		public Texture2D obj;
	}

	[System.Serializable]
	public class MaterialAsset
	{
		public string name;
		public Material obj;
	}

	[System.Serializable]
	public class StarAsset
	{
		public StarType type;
		public GameObject obj;
		/// <summary>
		/// Same as GameObjectAsset.cache, applied to star prefabs during Awake.
		/// </summary>
		public bool cache;
	}

	[System.Serializable]
	public class ObstacleAsset
	{
		public ObstacleType type;
		public GameObject obj;
	}

	[System.Serializable]
	public class BonusAsset
	{
		public BonusType type;
		public GameObject obj;
	}

    [System.Serializable]
    public class BossAsset
    {
        public BossType type;
        public GameObject obj;
    }

    #endregion

	#region Instance

	private static AssetManager _instance;
	public static AssetManager Instance { get { return _instance; } }

	#endregion

	#region Variables

	[SerializeField]
	List<GameObjectAsset> gameObjects;
	[SerializeField]
	List<SpriteAsset> sprites;
	[SerializeField]
	List<Texture2DAsset> textures;
	[SerializeField]
	List<MaterialAsset> materials;
	[SerializeField]
	List<StarAsset> stars;
	[SerializeField]
	List<ObstacleAsset> obstacles;
	[SerializeField]
	List<BonusAsset> bonuses;
    [SerializeField]
    List<BossAsset> bosses;

    #endregion
    
    void Awake()
    {
		// Assigned unconditionally, so a later AssetManager's Awake replaces the earlier one as
		// Instance.
		_instance = this;

		foreach (var asset in gameObjects)
		{
			if (asset.cache)
			{
				CacheGameObject(asset.obj);
			}
		}

		foreach (var asset in stars)
		{
			if (asset.cache)
			{
				CacheGameObject(asset.obj);
			}
		}
    }

	#region GameObject

	public GameObject GetGameObject(string name)
	{
		return FindGameObject(name);
	}

	/// <summary>
	/// Linear scan in which duplicate names resolve to the first entry in the list.
	/// </summary>
	GameObject FindGameObject(string name)
	{
		foreach (var asset in gameObjects)
		{
			if (asset.name == name)
			{
				return asset.obj;
			}
		}
		return null;
	}

	/// <summary>
	/// An unknown name is logged as an error rather than thrown, so the caller continues.
	/// </summary>
	public void CacheGameObject(string name)
	{
		GameObject prefab = FindGameObject(name);
		if (prefab != null)
		{
			CacheGameObject(prefab);
		}
		else
		{
			Debug.LogError("Cache: Object not found - " + name);
		}
	}

	/// <summary>
	/// Unity defers Destroy until the end of the current frame, so the copy exists briefly in the
	/// scene.
	/// </summary>
	void CacheGameObject(GameObject prefab)
	{
		GameObject go = Instantiate(prefab) as GameObject;
		Destroy(go);
	}

	#endregion

	#region Sprite

	public Sprite GetSprite(string name)
	{
		foreach (var asset in sprites)
		{
			if (asset.name == name)
			{
				return asset.obj;
			}
		}
		return null;
	}

	#endregion

	#region Texture2D

	public Texture2D GetTexture2D(string name)
	{
		foreach (var asset in textures)
		{
			if (asset.name == name)
			{
				return asset.obj;
			}
		}
		return null;
	}

	#endregion

	#region Material

	public Material GetMaterial(string name)
	{
		foreach (var asset in materials)
		{
			if (asset.name == name)
			{
				return asset.obj;
			}
		}
		return null;
	}

	#endregion

	#region Star

	public GameObject GetStarPrefab(StarType type)
	{
		return FindStar(type);
	}

	GameObject FindStar(StarType type)
	{
		foreach (var asset in stars)
		{
			if (asset.type == type)
			{
				return asset.obj;
			}
		}
		return null;
	}

	/// <summary>
	/// The type-keyed counterpart of CacheGameObject(string); it also logs rather than throws when
	/// nothing matches.
	/// </summary>
	public void CacheStar(StarType type)
	{
		GameObject go = FindStar(type);
		if (go != null)
		{
			CacheGameObject(go);
		}
		else
		{
			Debug.LogError("Cache: Object not found - " + type);
		}
	}

	#endregion

	#region Obstacle

	public GameObject GetObstaclePrefab(ObstacleType type)
	{
		foreach (var asset in obstacles)
		{
			if (asset.type == type)
			{
				return asset.obj;
			}
		}
		return null;
	}

	#endregion

	#region Bonus

	public GameObject GetBonusPrefab(BonusType type)
	{
		foreach (var asset in bonuses)
		{
			if (asset.type == type)
			{
				return asset.obj;
			}
		}
		return null;
	}

    #endregion

    #region Boss
    /// <summary>
    /// Follows the same first-match-or-null rule as the other typed lookups.
    /// </summary>
    public GameObject GetBossPrefab(BossType type)
    {
        foreach (var asset in bosses)
        {
            if (asset.type == type)
                return asset.obj;
        }
        return null;
    }
    #endregion
}
