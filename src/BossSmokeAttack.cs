/*
 * Flies one smoke projectile from the boss to a target point, then spawns the smoke bomb there and
 * hands it the duration, scale and finish callback received in Init. Init starts a linear position
 * tween. The tween's start callback plays the particle systems. Its completion callback
 * instantiates the bomb, shakes the camera through the controller, stops the particles and enables
 * the ParticleDestroyer. A dragon-breath event that arrives while the projectile is still flying
 * is remembered and applied to the bomb as soon as the bomb exists. A game reset destroys the
 * projectile.
 */
using UnityEngine;
using Holoville.HOTween;

public class BossSmokeAttack : MonoBehaviour {
	#region private properties
	private GameController gameController;

	/// <summary>
	/// Passed through unchanged to the bomb, which calls it when its smoke has finished.
	/// </summary>
	private BossSmokeBomb.AnimActionMethod OnAnimFinish;
	private float smokeBombScale = 1;
	private float smokeBombDuration;

	/// <summary>
	/// Set by the event while the projectile is in flight. The bomb does not exist yet at that
	/// point, so this flag carries the wind direction to it on landing.
	/// </summary>
	private bool isDragonBreathUsed;
	private miraTo.Direction dragonBreathDirection;
	#endregion	// private properties



	#region Linked Objects
	[Header("Linked Objects")]
	public GameObject smokePrefab;
	#endregion	// linked objects



	#region public methods
	public void Init (Vector3 startPos, Vector3 endPos, float smokeDuration, float smokeScale, float attackDelay, GameController controller, BossSmokeBomb.AnimActionMethod onAnimFinishMethod) {
		gameController = controller;
		smokeBombDuration = smokeDuration;
		smokeBombScale = smokeScale;
		OnAnimFinish = onAnimFinishMethod;

		transform.position = startPos;
		float distance = Vector3.Distance(startPos, endPos);
		// Speed is 13 units per second with a 0.4 s floor. A 6.5-unit flight lasts 0.5 s, while a
		// 2-unit flight would take about 0.15 s and is raised to 0.4 s.
		float duration = Mathf.Max(distance/13, 0.4f);
		HOTween.To(transform, duration, new TweenParms()
							   .Delay(attackDelay)
							   .Prop("position", endPos)
							   .Ease(EaseType.Linear)
							   .OnStart(OnAnimationStart)
							   .OnComplete(OnAnimationDidFinish));
	}
	#endregion



	#region private methods
	private void OnAnimationStart () {
		transform.GetComponent<ParticleSystem>().Play();
		
		foreach(Transform childTransform in transform)
			childTransform.GetComponent<ParticleSystem>().Play();
	}
	private void OnAnimationDidFinish () {
		GameObject bomb = (GameObject)Instantiate(smokePrefab);
		bomb.transform.position = transform.position;

		BossSmokeBomb bombAction = bomb.GetComponent<BossSmokeBomb>();
		bombAction.Init(gameController, smokeBombDuration, smokeBombScale, OnAnimFinish);

		if(isDragonBreathUsed)
			bombAction.Dissipate(dragonBreathDirection);

		gameController.Shake(0.1f, 0.15f, false, 0f, false);

		transform.GetComponent<ParticleSystem>().Stop();
		
		foreach(Transform childTransform in transform)
			childTransform.GetComponent<ParticleSystem>().Stop();


		GetComponent<ParticleDestroyer>().enabled = true;
	}
	#endregion private methods



	#region event receiver methods
	private void OnDragonBreathPowerUpUsed (miraTo.Direction windDirection) {
		isDragonBreathUsed = true;
		dragonBreathDirection = windDirection;
	}
	private void DestroyGameObject () {
		Destroy(gameObject);
	}
	#endregion event receiver methods



	#region Event Manager methods
	private void OnEnable () {
		RegisterEvents();
	}
	private void OnDisable () {
		UnregisterEvents();
	}
	private void OnDestroy () {
		UnregisterEvents();
	}
	protected virtual void RegisterEvents () {
		EventManager.OnDragonBreathPowerUpUsed += OnDragonBreathPowerUpUsed;
		EventManager.OnGameReset += DestroyGameObject;
	}
	protected virtual void UnregisterEvents () {
		EventManager.OnDragonBreathPowerUpUsed -= OnDragonBreathPowerUpUsed;
		EventManager.OnGameReset -= DestroyGameObject;
	}
	#endregion event manager methods
}
