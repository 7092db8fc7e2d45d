/*
 * Destroys scenery once it has been seen and has then left the view, or when the game is reset.
 * When a model is set, the position test runs from the start.
 */
using UnityEngine;

public class Remover : MonoBehaviour {

    public GameObject model;

    private Vector3 position;
	private bool hasBecomeVisible;
    private bool checkPosition;

    /// <summary>
    /// The camera is read from GameController when the component is constructed.
    /// </summary>
    private Camera cam = GameController.cameraPerspective;
    private Renderer renderer;

    void Start() {
        if (model == null) {
            renderer = GetComponent<Renderer>();
        }
        else {
            renderer = model.GetComponent<Renderer>();
            checkPosition = true;
        }

        if (renderer == null) {
            Debug.LogWarning("Remover: Renderer not found!");
        }
    }

    void Update() {
        if (checkPosition) {
	        position = transform.position;
	        position.y += renderer.bounds.size.y;
	        // The point is raised by the renderer's height, so removal happens only once the top
	        // drops below the screen bottom or the object is at or behind the camera's z.
	        if (cam.WorldToScreenPoint(position).y < 0 || position.z <= cam.transform.position.z) {
		        Destroy(gameObject);
            }
        }
	}

    void OnBecameVisible() {
        hasBecomeVisible = true;
    }

    void OnBecameInvisible() {
        if (hasBecomeVisible) {
            checkPosition = true;
        }
    }

    void DestroyGameObject() {
        Destroy(gameObject);
    }

    #region Suscripción a eventos

    void OnEnable() {
        EventManager.OnGameReset += DestroyGameObject;
	}

	void OnDisable() {
        UnregisterEvents();
	}

	void OnDestroy() {
        UnregisterEvents();
	}

	private void UnregisterEvents() {
        EventManager.OnGameReset -= DestroyGameObject;
    }

	#endregion
}
