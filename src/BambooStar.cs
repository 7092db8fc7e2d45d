using UnityEngine;

/// <summary>
/// The bamboo star: the blade does not hurt on it, it cuts it in two when the slice passes through
/// its middle part (radiusForSlice); the halves fly off along the slice plane.
/// </summary>
public class BambooStar : Star
{
	public float sliceRadiusRatio = 0.75f;
	public float splitForce = 2f;

	public override float radiusForSlice { get { return _radius * sliceRadiusRatio; } }

	protected override void Awake()
	{
		base.Awake();
		_type = StarType.Bamboo;
		_sliceable = true;
	}

	public void Slice(Plane[] planes, Vector3 force, Vector3 torque)
	{
		Detach();
		Vector3 normal = planes != null && planes.Length > 0 ? planes[0].normal : Vector3.right;
		GameObject model = _parts[0];
		for (int side = -1; side <= 1; side += 2)
		{
			GameObject half = Instantiate(model) as GameObject;
			half.transform.position = model.transform.position + normal * (side * _radius * 0.25f);
			half.transform.localScale = model.transform.localScale;
			Rigidbody rigid = half.AddComponent<Rigidbody>();
			rigid.AddForce(force + normal * (side * splitForce), ForceMode.Impulse);
			rigid.AddTorque(torque * side, ForceMode.Impulse);
			half.AddComponent<Remover>();
		}
		Destroy(gameObject);
	}
}
