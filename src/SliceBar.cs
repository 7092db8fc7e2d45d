using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The HUD bar of what is left (the shape, or the boss's life): its fill runs from the bar's left
/// end over percentage of its width, moving faster for a stronger slice; full again when the game resets.
/// </summary>
public class SliceBar : MonoBehaviour
{
	public Transform background;
	public Transform fill;
	public float height = 0.3f;
	public float margin = 0.6f;

	protected Vector2 _size;
	private float _percentage = 1f;
	private float _shownPercentage = 1f;
	private Tweener fillTween;

	public Vector2 size { get { return _size; } }
	private float shownPercentage
	{
		get { return _shownPercentage; }
		set { SetFill(value); }
	}

	public virtual void Init(float width)
	{
		_size = new Vector2(width - margin * 2f, height);
		background.localScale = new Vector3(_size.x, _size.y, 1f);
		SetFill(1f);
	}

	public void SetPercentage(float percentage, float power)
	{
		_percentage = Mathf.Clamp01(percentage);
		if (fillTween != null)
		{
			HOTween.Kill(fillTween);
			fillTween = null;
		}
		if (power <= 0f)
		{
			SetFill(_percentage);
			return;
		}
		fillTween = HOTween.To(this, Mathf.Lerp(1f, 0.25f, Mathf.Clamp01(power)), new TweenParms().Prop("shownPercentage", _percentage).Ease(EaseType.EaseOutQuad));
	}

	private void OnGameReset()
	{
		SetPercentage(1f, 0f);
	}

	private void OnEnable()
	{
		EventManager.OnGameReset += OnGameReset;
	}

	private void OnDisable()
	{
		EventManager.OnGameReset -= OnGameReset;
	}

	private void SetFill(float value)
	{
		_shownPercentage = value;
		fill.localScale = new Vector3(_size.x * value, _size.y, 1f);
		fill.localPosition = new Vector3(-_size.x * 0.5f * (1f - value), 0f, fill.localPosition.z);
	}
}
