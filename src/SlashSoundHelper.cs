using UnityEngine;

/// <summary>
/// Turns the finger's moves into slash sounds: a swoosh each time the finger has swept a quarter of
/// the screen's height off the shape, and a slice sound, louder for a longer cut, for each cut.
/// </summary>
public class SlashSoundHelper
{
	private const float SWOOSH_SCREEN_RATIO = 0.25f;

	private GameSoundManager soundManager;
	private Vector2 lastPosition;
	private float distance;
	private bool isTouching;
	private bool isOnShape;
	private bool isInterrupted;

	public SlashSoundHelper(GameSoundManager aSoundManager)
	{
		soundManager = aSoundManager;
	}

	public void OnTouchStart(Vector2 position)
	{
		isTouching = true;
		isInterrupted = false;
		lastPosition = position;
		distance = 0f;
	}

	public void OnTouchMove(Vector2 position)
	{
		if (!isTouching)
		{
			return;
		}
		distance += Vector2.Distance(lastPosition, position);
		lastPosition = position;
		if (distance >= Screen.height * SWOOSH_SCREEN_RATIO)
		{
			distance = 0f;
			if (!isOnShape && !isInterrupted)
			{
				soundManager.PlaySwoosh(1f);
			}
		}
	}

	public void OnTouchEnd(Vector2 position)
	{
		isTouching = false;
		isOnShape = false;
	}

	public void OnShapeIntersectionStart()
	{
		isOnShape = true;
	}

	public void OnShapeIntersectionEnd()
	{
		isOnShape = false;
	}

	public void OnSlashInteruppted()
	{
		isInterrupted = true;
		isOnShape = false;
	}

	public void OnShapeSliced(float length)
	{
		distance = 0f;
		soundManager.PlaySlice(Mathf.Clamp(0.5f + length * 0.1f, 0.5f, 1f));
	}
}
