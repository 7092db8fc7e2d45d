/*
 * Map avatar that remembers a level and level mode, and keeps its frame and picture hidden until a
 * profile picture has been set.
 */
using UnityEngine;

public class MapPlayerAvatar : PlayerAvatar 
{
	private int _level;
	private LevelMode _levelMode;

	public SpriteRenderer frameRenderer;

	public int level
	{
		get { return _level; }
	}

	public LevelMode levelMode
	{
		get { return _levelMode; }
	}

	protected override void Awake()
	{
		base.Awake();
	}

	public void Init(int level, LevelMode levelMode, string facebookId)
	{
		_level = level;
		_levelMode = levelMode;

		SetVisible(false);
		base.Init(facebookId, 40, 40);
	}

	/// <summary>
	/// The first picture to arrive reveals the frame and picture that Init hid.
	/// </summary>
	protected override void SetProfilePicture(Sprite sprite)
	{
		SetVisible(true);
		base.SetProfilePicture(sprite);
	}

	private void SetVisible(bool visible)
	{
		frameRenderer.gameObject.SetActive(visible);
		picRenderer.gameObject.SetActive(visible);
	}
}
