using UnityEngine;
using miraTo;

/// <summary>
/// A pod on the shape. Two pods linked by id draw electricity between them, switched on and off
/// on a timer; the electricity kills the player, the pod itself stops the blade like iron.
/// </summary>
public class ElectricPod : MoveableObject
{
	public static float radius = 0.2f;

	[Header("Pod Settings")]
	public GameObject electricityLine;		// shown while the electricity is on
	public Color[] colors;

	private int _id;
	private int _color;
	private int connectId = -1;
	private ElectricPod connectedPod;
	private bool electricityEnabled;
	private bool electricityOn;
	private float durationOn;
	private float durationOff;
	private float electricityTime;
	private bool _isDetached;
	private Vector3[] _electricityPoints = new Vector3[2];

	public int id { get { return _id; } }
	public int color { get { return _color; } }
	public bool isDetached { get { return _isDetached; } }
	public bool isElectricityOn
	{
		get { return electricityOn && connectedPod != null && !_isDetached && !connectedPod.isDetached; }
	}
	// The two ends of the electricity, in the shape's x/y
	public Vector3[] electriciyPoints
	{
		get
		{
			if (connectedPod == null)
			{
				return null;
			}
			_electricityPoints[0] = _position;
			_electricityPoints[1] = connectedPod.position;
			return _electricityPoints;
		}
	}
	// The electricity lies between the pods on the shape, as the pod does
	public MoveableObject electricity { get { return this; } }

	public void Init(int id, int color, GameController controller, BoundaryShape shape, Transform parent, Vector2 position, PathData pathData, bool unbinded)
	{
		_id = id;
		_color = color;
		base.Init(controller, shape, parent, position, 0f, 0f, MoveableRotateType.DoNotRotate, pathData, unbinded);
		_isMoving = path != null;
		if (colors != null && color >= 0 && color < colors.Length && _parts != null && _parts.Length > 0)
		{
			_parts[0].GetComponent<Renderer>().material.color = colors[color];
		}
		ShowElectricity(false);
	}

	/// <summary>
	/// Links this pod to the pod connectId; the electricity starts on or off after delay, then
	/// stays on for durationOn and off for durationOff in turn (a zero duration never switches).
	/// </summary>
	public void SetElectricity(int connectId, bool on, float delay, float durationOn, float durationOff)
	{
		this.connectId = connectId;
		this.durationOn = durationOn;
		this.durationOff = durationOff;
		electricityEnabled = true;
		electricityOn = on;
		electricityTime = delay > 0f ? delay : (on ? durationOn : durationOff);
		ShowElectricity(on);
	}

	protected override void UpdateLogic(float delta)
	{
		if (path != null && _isMoving)
		{
			UpdatePositionByPath(delta, false);
		}
		if (!electricityEnabled || _isDetached)
		{
			return;
		}
		if (connectedPod == null && _gameController != null)
		{
			foreach (ElectricPod pod in _gameController.electricPods)
			{
				if (pod.id == connectId)
				{
					connectedPod = pod;
				}
			}
		}
		if (UpdateOnOffTimer(ref electricityOn, ref electricityTime, delta, durationOn, durationOff))
		{
			ShowElectricity(electricityOn);
		}
		UpdateElectricityLine();
	}

	private void ShowElectricity(bool on)
	{
		if (electricityLine != null)
		{
			electricityLine.SetActive(on);
		}
	}

	private void UpdateElectricityLine()
	{
		if (electricityLine == null || connectedPod == null)
		{
			return;
		}
		ShowElectricity(isElectricityOn);
		Vector3 other = connectedPod.position;
		Transform line = electricityLine.transform;
		line.localPosition = new Vector3((other.x - _position.x) * 0.5f, (other.y - _position.y) * 0.5f, 0f);
		line.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(other.y - _position.y, other.x - _position.x) * Mathf.Rad2Deg);
		Vector3 scale = line.localScale;
		scale.x = Vector2.Distance(other, _position);
		line.localScale = scale;
	}

	public void Kick(Vector3 force, Vector3 torque)
	{
		Detach();
		KickOff(force, torque, mainPart);
	}

	public void Detach()
	{
		if (_isDetached)
		{
			return;
		}
		_isDetached = true;
		_isMoving = false;
		ShowElectricity(false);
		if (_gameController != null)
		{
			_gameController.DetachObject(this);
		}
	}
}
