using UnityEngine;

/// <summary>
/// A piece cut off an obstacle or iron edge; it flies off when kicked and goes once off-screen.
/// </summary>
public class RemovedObstacle : MonoBehaviour
{
	public void Kick(Vector3 force, Vector3 torque)
	{
		MoveableObject.Throw(gameObject, force, torque, null);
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
