/*
 * A reward chest on an event map, standing after a level (or a timed reward's chest on a map). It is
 * locked until that level is finished, can then be tapped to open the Collect Reward popup for its
 * level reward or timed level reward, and stays open once collected. The map decides when it shows
 * unlocked (it plays the unlock once).
 */
using UnityEngine;

public class MapChest : Button
{
	private Map map;
	private string rewardId;
	private int _level;
	private bool isUnlocked;

	[Header("Linked Objects")]
	public SpriteRenderer chestRenderer;

	[Header("Sprites")]
	public Sprite lockedSprite;
	public Sprite unlockedSprite;
	public Sprite openedSprite;

	public int level
	{
		get { return _level; }
	}

	public bool isCollected
	{
		get { return DataManager.Instance.rewardManager.IsRewardCollected(rewardId); }
	}

	public void Init(Map aMap, string id, int aLevel)
	{
		map = aMap;
		rewardId = id;
		_level = aLevel;
		name = "Chest - " + id;
	}

	public void SetUnlocked(bool unlocked)
	{
		isUnlocked = unlocked;

		bool collected = isCollected;
		chestRenderer.sprite = collected ? openedSprite : (unlocked ? unlockedSprite : lockedSprite);
		isDisabled = collected || !unlocked;
	}

	public void Unlock()
	{
		var unlockPrefab = (GameObject)Instantiate(map.assetManager.GetGameObject("Map Point Unlock"));
		Vector3 unlockPos = transform.position;
		unlockPos.z -= 0.25f;
		unlockPrefab.transform.position = unlockPos;

		SetUnlocked(true);

		soundManager.Play("New Level Unlock");
	}

	protected override void OnButtonUp(bool byTouch)
	{
		base.OnButtonUp(byTouch);

		if (!byTouch || !isUnlocked || isCollected)
			return;

		RewardData reward = DataManager.Instance.rewardManager.GetLevelReward(rewardId) ?? DataManager.Instance.rewardManager.GetTimedLevelReward(rewardId);
		if (reward == null)
			return;

		Popup popup = PopupManager.CreateCollectReward(reward, OnRewardCollected);
		popup.Show(true, true);
	}

	private void OnRewardCollected(string id)
	{
		SetUnlocked(isUnlocked);
	}
}
