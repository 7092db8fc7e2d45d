using UnityEngine;

/// <summary>
/// A touchable object: EasyTouch's touches on its collider press and release it.
/// A press sends "On_ButtonDown" and a release over the button "On_ButtonUp", with the button as
/// argument, upwards to the button's parents, or to the receiver it is given (with its children
/// when useBroadcast), under the given method names when useSpecificalMethod.
/// </summary>
public class Button : MonoBehaviour
{
	[Header("Button")]
	[SerializeField]
	private string _buttonName;
	public float pressScale = 0.92f;
	public string clickSoundName = "Button Click";

	[Header("Receiver")]
	public GameObject receiverGameObject;
	public bool useBroadcast;
	public bool useSpecificalMethod;
	public string downMethodName = "On_ButtonDown";
	public string upMethodName = "On_ButtonUp";

	private bool _isActive = true;
	private bool isPressed;

	// a disabled button ignores touches (map points that are locked, unlocked roadblocks)
	protected bool isDisabled;
	// the scale the button returns to after a press
	protected Vector3 oScale;
	protected SoundManager soundManager { get { return SoundManager.Instance; } }

	/// <summary>
	/// Name the receivers tell buttons apart by; the object's name when none is set.
	/// </summary>
	public string buttonName
	{
		get { return string.IsNullOrEmpty(_buttonName) ? name : _buttonName; }
		set { _buttonName = value; }
	}

	/// <summary>
	/// Whether the button accepts touches.
	/// </summary>
	public bool isActive
	{
		get { return _isActive; }
		set { SetActive(value); }
	}

	/// <summary>
	/// Size of the button's touch area, in its parent's units.
	/// </summary>
	public Vector2 size
	{
		get
		{
			Vector2 area = Vector2.zero;
			BoxCollider2D box = GetComponent<BoxCollider2D>();
			if (box != null)
			{
				area = box.size;
			}
			else
			{
				SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
				if (spriteRenderer != null && spriteRenderer.sprite != null)
				{
					area = spriteRenderer.sprite.bounds.size;
				}
			}
			Vector3 scale = transform.localScale;
			return new Vector2(area.x * scale.x, area.y * scale.y);
		}
	}

	public void SetActive(bool active)
	{
		if (_isActive == active)
		{
			return;
		}

		_isActive = active;

		if (!active)
		{
			CancelPress();
		}
	}

	protected virtual void Awake()
	{
		oScale = transform.localScale;
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnEnable()
	{
		SubscribeEvent();
	}

	protected virtual void OnDisable()
	{
		CancelPress();
		UnsubscribeEvent();
	}

	protected virtual void OnDestroy()
	{
		UnsubscribeEvent();
	}

	protected virtual void SubscribeEvent()
	{
		EasyTouch.On_TouchStart += OnTouchStart;
		EasyTouch.On_TouchDown += OnTouchDown;
		EasyTouch.On_TouchUp += OnTouchUp;
		EasyTouch.On_DragStart += OnMoveStart;
		EasyTouch.On_SwipeStart += OnMoveStart;
	}

	protected virtual void UnsubscribeEvent()
	{
		EasyTouch.On_TouchStart -= OnTouchStart;
		EasyTouch.On_TouchDown -= OnTouchDown;
		EasyTouch.On_TouchUp -= OnTouchUp;
		EasyTouch.On_DragStart -= OnMoveStart;
		EasyTouch.On_SwipeStart -= OnMoveStart;
	}

	/// <summary>
	/// Called when a finger presses the button.
	/// </summary>
	protected virtual void OnButtonDown()
	{
		transform.localScale = oScale * pressScale;
		Send(useSpecificalMethod ? downMethodName : "On_ButtonDown");
	}

	/// <summary>
	/// Called when the press ends: byTouch is true only when the finger was lifted on the button,
	/// false when the press was cancelled (the finger left it, dragged, or the button went off).
	/// </summary>
	protected virtual void OnButtonUp(bool byTouch)
	{
		transform.localScale = oScale;

		if (byTouch)
		{
			if (soundManager != null && !string.IsNullOrEmpty(clickSoundName))
			{
				soundManager.Play(clickSoundName);
			}

			Send(useSpecificalMethod ? upMethodName : "On_ButtonUp");
		}
	}

	private void Send(string methodName)
	{
		if (string.IsNullOrEmpty(methodName))
		{
			return;
		}

		if (receiverGameObject == null)
		{
			SendMessageUpwards(methodName, this, SendMessageOptions.DontRequireReceiver);
		}
		else if (useBroadcast)
		{
			receiverGameObject.BroadcastMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			receiverGameObject.SendMessage(methodName, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private bool AcceptsTouch()
	{
		return _isActive && !isDisabled && enabled && gameObject.activeInHierarchy;
	}

	private void CancelPress()
	{
		if (isPressed)
		{
			isPressed = false;
			OnButtonUp(false);
		}
	}

	// EasyTouch events

	private void OnTouchStart(Gesture gesture)
	{
		if (!isPressed && AcceptsTouch() && gesture.GetCurrentPickedObject() == gameObject)
		{
			isPressed = true;
			OnButtonDown();
		}
	}

	private void OnTouchDown(Gesture gesture)
	{
		if (isPressed && gesture.GetCurrentPickedObject() != gameObject)
		{
			CancelPress();
		}
	}

	private void OnMoveStart(Gesture gesture)
	{
		CancelPress();
	}

	private void OnTouchUp(Gesture gesture)
	{
		if (!isPressed)
		{
			return;
		}

		isPressed = false;
		OnButtonUp(AcceptsTouch() && gesture.GetCurrentPickedObject() == gameObject);
	}
}
