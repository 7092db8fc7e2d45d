/*
 * Advances a particle system by real elapsed time each frame, so it keeps running whatever the
 * game's time scale is. It stops while the game's pause event is in effect and continues on the
 * resume event. The start delay is counted down by hand before any simulation happens. Optionally,
 * the object is destroyed once every emitted particle has died.
 */
using UnityEngine;

public class ParticleUnscaledUpdater : MonoBehaviour {

    /// <summary>ParticleSystem</summary>
	private ParticleSystem particleSystem;
	/// <summary>Tiempo del ultimo frame</summary>
	private double lastTime;
	/// <summary>Cantidad de tiempo antes de comenzar a usar las particulas</summary>
	private float delayTime;

	/// <summary>Destruye el objeto cuando finaliza la reproducion de las particulas</summary>
    public bool autoDestruct;
	/// <summary>Indica si ya se comenzaron a reproducir las partículas</summary>
    private bool emitionStarted;

    /// <summary>Si es true el efecto está puesto en pausa</summary>
    private bool paused;
    /// <summary>Indica si se debe poner el efecto en pausa cunado se pausa el juego</summary>
    public bool pauseWhenGamePaused = true;

	void Awake() {
        particleSystem = GetComponent<ParticleSystem>();
	}

    // Use this for initialization
    void Start() {
        lastTime = Time.realtimeSinceStartup;
        delayTime = particleSystem.startDelay;
    }
	
	// Update is called once per frame
    void Update() {
        float currentTime = Time.realtimeSinceStartup;
        // The clock is read and stored even while paused, so resuming does not add the whole
        // paused span as one large step.
        float deltaTime = currentTime - (float) lastTime;
        lastTime = currentTime;

        if (paused) {
            return;
        }

        if (delayTime <= 0) {
            // Child systems are included, and with restart false the step continues from the
            // current state instead of starting over.
            particleSystem.Simulate(deltaTime, true, false);
        }
        else {
            delayTime -= deltaTime;
        }
    }

    void LateUpdate() {
        if (autoDestruct && delayTime <= 0) {
            int particleCount = particleSystem.particleCount;
            // Removal waits until at least one particle has been seen, so a system that has not
            // emitted yet right after the delay is not destroyed.
            if (particleCount > 0) {
                emitionStarted = true;
            }
            else if (emitionStarted && particleCount == 0) {
                Destroy(gameObject);
            }
        }
    }

    private void OnGamePause() {
        if (pauseWhenGamePaused) {
            paused = true;
        }
    }

    private void OnGameResume() {
        paused = false;
    }

	#region Suscripción a eventos

	void OnEnable() {
        EventManager.OnGamePause += OnGamePause;
        EventManager.OnGameResume += OnGameResume;
	}

	void OnDisable() {
        UnregisterEvents();
	}

	void OnDestroy() {
        UnregisterEvents();
	}

	private void UnregisterEvents() {
        EventManager.OnGamePause -= OnGamePause;
        EventManager.OnGameResume -= OnGameResume;
    }

	#endregion
}
