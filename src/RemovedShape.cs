using System.Collections;
using UnityEngine;

/// <summary>
/// A piece cut off the boundary shape, flying away under its Rigidbody. Objects that were on the
/// piece are parented to it; its mesh child carries the ShapeRemover that destroys it off-screen.
/// </summary>
public class RemovedShape : MonoBehaviour
{
	private Collider _collider;

	public void EnableCollider(bool enabled, float duration)
	{
		if(_collider == null) {
			_collider = GetComponentInChildren<Collider>();
			if(_collider == null) {
				return;
			}
		}
		_collider.enabled = enabled;
		if(duration > 0f) {
			StartCoroutine(SetColliderEnabled(!enabled, duration));
		}
	}

	private IEnumerator SetColliderEnabled(bool enabled, float delay)
	{
		yield return new WaitForSeconds(delay);
		_collider.enabled = enabled;
	}
}
