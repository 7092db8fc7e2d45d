/*
 * Builds one map background piece from a prefab, optionally loading its sprites first. Init stores
 * the prefab and a comma-separated list of sprite names. Load either fetches those sprites one by
 * one from Resources under "Map/" in a coroutine chain and then instantiates the prefab, or
 * instantiates it at once. Unload destroys the instance and releases the loaded sprites; while a
 * load is in flight it only sets willUnload, which the coroutine checks after each sprite. After
 * instantiation, SetFx collects daylight and darkness effects by child name and applies darkness
 * mode from the current level mode.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public struct MapPieceItem
{
    public GameObject prefab;
    public string spriteNames;

    public MapPieceItem(GameObject prefab, string spriteNames)
    {
        this.prefab = prefab;
        this.spriteNames = spriteNames;
    }
}

public class MapPiece : MonoBehaviour 
{
	private GameObject container;

	private string[] spritesToLoad;
	private GameObject prefab;
	private int loadIndex;
	private Sprite[] loadedSprites;

	private MapLight[] darknessLights;
	private ParticleSystem[] darknessParticles;
	private ParticleSystem[] daylightParticles;

	private bool _init;
	private bool _isReady;
	private bool _isLoading;
	private bool willUnload;

	public bool isReady
	{
		get { return _isReady; }
	}

	public bool isLoading
	{
		get { return _isLoading; }
	}

	/// <summary>
	/// Must run before Load does anything. A null or empty name list leaves spritesToLoad null, so
	/// Load then instantiates at once even when asyncLoad is true.
	/// </summary>
	public void Init(string bgSpritesToLoad, GameObject bgPrefab)
	{
		prefab = bgPrefab;

		if(!string.IsNullOrEmpty(bgSpritesToLoad))
		{
			spritesToLoad = bgSpritesToLoad.Split(',');
			loadedSprites = new Sprite[bgSpritesToLoad.Length];
		}

		_init = true;
	}

	public void Load(bool asyncLoad = true)
	{
		// Load is a no-op until Init has run, and also while a piece is already built or still
		// loading, so repeated calls never start a second coroutine chain.
		if(!_init || _isReady || _isLoading)
			return;

		_isLoading = true;
		willUnload = false;

		if(asyncLoad && spritesToLoad != null)
		{
			loadIndex = 0;
			StartCoroutine(LoadSprite(0));
		}
		else
			SetPiece();
	}

	public void Unload(bool force = false)
	{
		// With nothing built or loading there is nothing to release unless the caller forces it.
		if(!force && !_isReady && !_isLoading)
			return;

		// During an unforced load the teardown is postponed: willUnload is set instead, and
		// LoadSprite calls Unload(true) once its current request completes, so the instance is
		// never created.
		if(force || !_isLoading)
		{
			Destroy(container);
			container = null;

			_isReady = false;
			_isLoading = false;
			OnUnload();

			if(loadedSprites != null)
			{
				for(var i = 0; i < loadedSprites.Length; i++)
				{
					Sprite sprite = loadedSprites[i];
					if(sprite != null)
					{
						Resources.UnloadAsset(sprite);
						loadedSprites[i] = null;
					}
				}
			}

			willUnload = false;
		}
		else
			willUnload = true;
	}

	/// <summary>
	/// Loads one sprite, stores it at its index and then either chains to the next name or, if an
	/// unload was requested meanwhile, tears down.
	/// </summary>
	private IEnumerator LoadSprite(int index)
	{
		string spriteName = spritesToLoad[index];
		ResourceRequest request = Resources.LoadAsync("Map/" + spriteName);
		yield return request;

		loadedSprites[index] = request.asset as Sprite;

		if(!willUnload)
			LoadNextSprite();
		else
			Unload(true);
	}

	/// <summary>
	/// Walks the names in order. With three names, indices 0, 1 and 2 load in turn; once loadIndex
	/// reaches 2 (Length - 1), the prefab is instantiated.
	/// </summary>
	private void LoadNextSprite()
	{
		if(loadIndex < spritesToLoad.Length - 1)
			StartCoroutine(LoadSprite(++loadIndex));
		else
			SetPiece();
	}

	private void SetPiece()
	{
		SetBg();
		SetFx();
	}

	private void SetBg()
	{
		container = (GameObject)Instantiate(prefab);
		Transform trans = container.transform;

		// Parents the instance under this piece and resets its local position and scale, so it
		// sits at the piece's origin.
		trans.parent = transform;
		trans.localPosition = Vector3.zero;
		trans.localScale = Vector3.one;

		_isReady = true;
		_isLoading = false;
	}

	/// <summary>
	/// Effects are found by fixed child names ("Daylight/Particles", "Darkness/Lights",
	/// "Darkness/Particles"). A missing child leaves that array as it was.
	/// </summary>
	private void SetFx()
	{
		var daylightTrans = container.transform.Find("Daylight");

		if(daylightTrans != null)
		{
			Transform trans = daylightTrans.Find("Particles");
			if(trans != null)
			{
				daylightParticles = new ParticleSystem[trans.childCount];
				for(var i = 0; i < trans.childCount; i++)
					daylightParticles[i] = trans.GetChild(i).GetComponent<ParticleSystem>();
			}
		}

		var darknessTrans = container.transform.Find("Darkness");

		if(darknessTrans != null)
		{
			Transform trans = darknessTrans.Find("Lights");
			if(trans != null)
			{
				darknessLights = new MapLight[trans.childCount];
				for(var i = 0; i < trans.childCount; i++)
					darknessLights[i] = trans.GetChild(i).GetComponent<MapLight>();
			}

			trans = darknessTrans.Find("Particles");
			if(trans != null)
			{
				darknessParticles = new ParticleSystem[trans.childCount];
				for(var i = 0; i < trans.childCount; i++)
					darknessParticles[i] = trans.GetChild(i).GetComponent<ParticleSystem>();
			}
		}

		bool darknessMode = DataManager.Instance.currentLevelMode == LevelMode.Ninja;
		SetDarknessMode(darknessMode, false);
	}

	/// <summary>
	/// Returns early until the piece is built. When disabling with animation, particle objects stay
	/// active so Stop lets live particles finish rather than vanishing; enabling always activates
	/// them immediately.
	/// </summary>
	public void SetDarknessMode(bool enabled, bool withAnimation = true, float time = 1f, float delay = 0f)
	{
		if(!_isReady)
			return;

		if(darknessLights != null)
		{
			if(enabled)
			{
				foreach(MapLight mapLight in darknessLights)
					mapLight.Show(withAnimation, delay);
			}
			else
			{
				foreach(MapLight mapLight in darknessLights)
					mapLight.Hide(withAnimation, delay);
			}
		}

		if(darknessParticles != null)
		{
			foreach(ParticleSystem particle in darknessParticles)
			{
				if(enabled || !withAnimation)
					particle.gameObject.SetActive(enabled);

				if(enabled)
					particle.Play();
				else
					particle.Stop();
			}
		}

		if(daylightParticles != null)
		{
			foreach(ParticleSystem particle in daylightParticles)
			{
				if(!enabled || !withAnimation)
					particle.gameObject.SetActive(!enabled);

				if(!enabled)
					particle.Play();
				else
					particle.Stop();
			}
		}
	}

	private void OnUnload()
	{
		darknessLights = null;
		darknessParticles = null;
	}

	/// <summary>
	/// A forced unload here destroys the instance and releases the sprites when the component goes
	/// away, even mid-load.
	/// </summary>
	private void OnDestroy()
	{
		Unload(true);
	}
}
