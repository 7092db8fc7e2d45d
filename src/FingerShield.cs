/*
 * Shows, moves and hides a marker object at a world position, and breaking it just deactivates it.
 */
using UnityEngine;

public class FingerShield : MonoBehaviour {

	public void Show(Vector3 position) {
		gameObject.SetActive(true);
		transform.position = position;
	}

	public void Move(Vector3 position) {
		transform.position = position;
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public void Collided() {

	}

	public void Broke() {
		gameObject.SetActive(false);
	}
}
