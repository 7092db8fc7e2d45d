using UnityEngine;

/// <summary>
/// Once switched on (enabled by its owner), waits until the particle systems of its object have
/// stopped and shown their last particle, then tells onCompleteReceiver (onCompleteMethod) and
/// destroys the object.
/// </summary>
public class ParticleDestroyer : MonoBehaviour
{
	[System.NonSerialized]
	public GameObject onCompleteReceiver;
	[System.NonSerialized]
	public string onCompleteMethod;

	private ParticleSystem[] particleSystems;

	private void Awake()
	{
		particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>(true);
		enabled = false;
	}

	private void Update()
	{
		foreach (ParticleSystem ps in particleSystems)
		{
			if (ps.isPlaying || ps.particleCount > 0)
			{
				return;
			}
		}
		if (onCompleteReceiver != null && onCompleteMethod != null)
		{
			onCompleteReceiver.SendMessage(onCompleteMethod);
		}
		Destroy(gameObject);
		enabled = false;
	}
}
