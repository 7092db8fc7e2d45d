using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// A button that steps through its items on each tap (On/Off, quality presets, languages).
/// The new item is already selected when On_ButtonUp reaches the receivers.
/// </summary>
public class CircleButton : Button
{
	[Header("Circle Button")]
	public List<string> items = new List<string> { Ixtefen.Utils.ConvertToString(true), Ixtefen.Utils.ConvertToString(false) };
	// sprite of each item, in the items' order (optional)
	public List<Sprite> itemSprites = new List<Sprite>();
	public SpriteRenderer iconRenderer;
	public TextMeshPro label;

	private int currentIndex;

	public string currentItemName
	{
		get { return currentIndex < items.Count ? items[currentIndex] : null; }
	}

	public bool isOn
	{
		get { return currentItemName == Ixtefen.Utils.ConvertToString(true); }
		set { SetSelectedItem(Ixtefen.Utils.ConvertToString(value)); }
	}

	public void SetSelectedItem(string itemName)
	{
		int index = items.IndexOf(itemName);

		if (index >= 0)
		{
			currentIndex = index;
			UpdateView();
		}
	}

	private void UpdateView()
	{
		if (iconRenderer != null && currentIndex < itemSprites.Count)
		{
			iconRenderer.sprite = itemSprites[currentIndex];
		}

		if (label != null)
		{
			label.text = currentItemName;
		}
	}

	protected override void OnButtonUp(bool byTouch)
	{
		if (byTouch && items.Count > 0)
		{
			currentIndex = (currentIndex + 1) % items.Count;
			UpdateView();
		}

		base.OnButtonUp(byTouch);
	}
}
