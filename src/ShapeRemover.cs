/*
 * Destroys an object once it has been seen by a camera and then drops below the bottom of the
 * screen, or when the game resets. Becoming invisible after being visible arms a per-frame screen
 * check. The reset handler is added on enable and removed on disable and destroy.
 */
using UnityEngine;

public class ShapeRemover : MonoBehaviour {
	//PUBLIC VARIABLES
	public GameObject gameObjectWillDestroy;

	//PRIVATE VARIABLES
	private Camera cam = GameController.cameraPerspective;
	private Renderer renderer;
	private Vector3 position;
	private bool hasBecomeVisible;
	private bool checkPosition;


	//==============================
	// PROTECTED FUNCTIONS
	//==============================
	void Awake() {
		renderer = GetComponent<Renderer>();
	}

	void Update() {
		if(checkPosition) {
			position = transform.position;
			position.y += renderer.bounds.size.y; //If use up, side camera so the spine can't destroy
			// A screen y below 0 means the point is under the bottom edge; leaving by the top or
			// sides destroys nothing.
			if(cam.WorldToScreenPoint(position).y < 0f) {
				DestroyGameObject();
			}
		}
	}

	//Called when sprite is visiable by a camera
	void OnBecameVisible() {
		hasBecomeVisible = true;
	}

	//Called when sprite isn't visiable
	void OnBecameInvisible() {
		if(hasBecomeVisible) {
			checkPosition = true;
		}
	}

	void DestroyGameObject() {
		if(gameObjectWillDestroy != null) {
			Destroy(gameObjectWillDestroy);
		} else {
			Destroy(gameObject);
		}
	}

	void OnEnable() {
		EventManager.OnGameReset += DestroyGameObject;
	}

	void OnDisable() {
		UnregisterEvents();
	}

	void OnDestroy() {
		UnregisterEvents();
	}

	void UnregisterEvents() {
		EventManager.OnGameReset -= DestroyGameObject;
	}
}
