/*
 * Runs a landed smoke cloud. Init sizes the particle system and starts the looping smoke sound.
 * When a callback is given, Init also points the ParticleDestroyer's completion message at
 * OnAnimationDidFinish, which forwards to that callback. Update has two modes: a countdown that
 * ends the smoke when its duration runs out or when the bomb lies outside the boundary shape, and
 * a dissipation mode, entered through Dissipate, that blows the particles sideways and winds
 * emission down. Both modes end by stopping emission and enabling the destroyer.
 */
using UnityEngine;

public class BossSmokeBomb : MonoBehaviour {
	public delegate void AnimActionMethod ();



	#region private properties
	private BoundaryShape boundaryShape;
	private ParticleSystem ps;
	private ParticleDestroyer destroyer;
	private GameSoundPlayer soundPlayer;
	private float duration;
	private float shapeCheckTime;

	private bool isTimerRunning;
	private bool isDissipating;
	private bool isDissipated;
	private miraTo.Direction dragonBreathDirection;

	private AnimActionMethod OnAnimationFinish;
	#endregion	// private properties



	#region Sound
	[Header("Sound")]
	public AudioClip smokeSound;
	#endregion	// Sound



	#region overriden loop methods
	private void Awake () {
		ps = GetComponent<ParticleSystem>();
		destroyer = GetComponent<ParticleDestroyer>();
		soundPlayer = GetComponent<GameSoundPlayer>();
	}
	#endregion	// overriden loop methods



	#region public methods
	public void Init (GameController controller, float time, float scale, AnimActionMethod onCompleteMethod) {
		boundaryShape = controller.boundaryShape;
		duration = time;
		isTimerRunning = true;

		ps.transform.localScale = new Vector3(scale, scale, scale);
		// Emission grows with scale: scale 1 gives 35 × 1.2 = 42 particles per second.
		ps.emissionRate = 35 * (scale + 0.2f);

		// Without a callback the destroyer's completion receiver is left unset here, and
		// OnAnimationFinish stays null.
		if(onCompleteMethod != null) {
			destroyer.onCompleteReceiver = gameObject;
			destroyer.onCompleteMethod = "OnAnimationDidFinish";
			OnAnimationFinish = onCompleteMethod;
		}

		soundPlayer.Play(smokeSound, 0.1f, 0.5f, 0f, true);
	}
	#endregion	// public methods



	#region private methods
	private void OnAnimationDidFinish () {
		if(OnAnimationFinish != null)
			OnAnimationFinish();
	}
	#endregion	// private methods



	private void Update () {
		if(isTimerRunning) {
			float dt = Time.deltaTime;
			shapeCheckTime += dt;

			// only check if the bomb in the boundary shape in every second to save performance
			if(shapeCheckTime >= 1) {
				shapeCheckTime = 0;

				// A bomb outside the shape has its remaining time zeroed, so its smoke ends on
				// this frame.
				if(!boundaryShape.PointIsInside(transform.position))
					duration = 0;
			}
		
			duration -= dt;

			if(duration <= 0) {
				isTimerRunning = false;
				destroyer.enabled = true;
				ps.Stop();
				soundPlayer.Stop(0.5f);
			}
		
		}
		else if(isDissipating) {
			// GetParticles copies the particle structs into this array, so velocity changes take
			// effect only through the SetParticles call below.
			ParticleSystem.Particle[] particles = new ParticleSystem.Particle[ps.particleCount];
			int count = ps.GetParticles(particles);
			// Adds 2 units per second of horizontal velocity each second: rightward for Normal,
			// leftward otherwise.
			float dx = (dragonBreathDirection == miraTo.Direction.Normal ? 2f : -2f) * Time.deltaTime;

			for(int i = 0; i < count; i++) {
				Vector3 v = particles[i].velocity;
				v.x += dx;
				particles[i].velocity = v;
			}

			ps.SetParticles(particles, count);// don't forget to re-apply this back

			if(!isDissipated) {
				// Emission falls by one per frame, so a rate of 42 stops after 42 frames.
				ps.emissionRate -= 1;

				if(ps.emissionRate <= 0) {
					isDissipated = true;
					destroyer.enabled = true;
					ps.Stop();
				}
			}
		}
	}



	#region event handler methods
	public void Dissipate (miraTo.Direction windDirection) {
		isDissipating = true;
		isTimerRunning = false;
		dragonBreathDirection = windDirection;
		soundPlayer.Stop(0.5f);
	}
	#endregion	// event handler methods



	#region event receiver methods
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
		EventManager.OnDragonBreathPowerUpUsed += Dissipate;
		EventManager.OnGameReset += DestroyGameObject;
	}
	protected virtual void UnregisterEvents () {
		EventManager.OnDragonBreathPowerUpUsed -= Dissipate;
		EventManager.OnGameReset -= DestroyGameObject;
	}
	#endregion event manager methods
}
