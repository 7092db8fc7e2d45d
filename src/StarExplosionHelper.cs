using System.Collections;
using UnityEngine;

/// <summary>
/// The explosion of a star: the star (already detached from the game) goes at once, the explosion
/// itself after lifeTime.
/// </summary>
public class StarExplosionHelper : MonoBehaviour
{
	public float lifeTime = 2f;

	[System.NonSerialized]
	public Star star;

	private IEnumerator Start()
	{
		if (star != null)
		{
			Destroy(star.gameObject);
			star = null;
		}
		yield return new WaitForSeconds(lifeTime);
		Destroy(gameObject);
	}

	private void OnGameReset()
	{
		Destroy(gameObject);
	}

	private void OnEnable()
	{
		EventManager.OnGameReset += OnGameReset;
	}

	private void OnDisable()
	{
		EventManager.OnGameReset -= OnGameReset;
	}
}
