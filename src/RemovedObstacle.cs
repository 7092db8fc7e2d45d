using UnityEngine;

/// <summary>
/// A piece cut off an obstacle or iron edge; it flies off when kicked and goes once off-screen.
/// </summary>
public class RemovedObstacle : MonoBehaviour
{
	public void Kick(Vector3 force, Vector3 torque)
	{
		transform.parent = null;
		Rigidbody rigid = GetComponent<Rigidbody>();
		if (rigid == null)
		{
			rigid = gameObject.AddComponent<Rigidbody>();
		}
		rigid.AddForce(force, ForceMode.Impulse);
		rigid.AddTorque(torque, ForceMode.Impulse);
		gameObject.AddComponent<Remover>();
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
