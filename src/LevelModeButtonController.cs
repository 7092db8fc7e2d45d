/*
 * Creates and owns a stack of level mode tabs keyed by level set name and mode, and passes show,
 * hide, select, unlock and active changes on to them. Tabs stack downward in list order, and
 * removing one makes the rest re-run their move to their recomputed positions with animation. A
 * press on any tab is forwarded to the map menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelModeButtonController : MonoBehaviour {
	#region Linked Objects
	[Header("Linked Objects")]
	public MapMenu mapMenu;
	#endregion
	
	#region Prefabs
	[Header("Prefabs")]
	public GameObject levelModeButtonPrefab;
	#endregion
	
	private List<LevelModeButton> _buttons = new List<LevelModeButton>();
	
	public List<LevelModeButton> buttons{
		get{ return _buttons; }
	}
	
	public void ShowButtons(bool withAnimation = true)
	{
		for (int i = 0; i < _buttons.Count; i++)
		{
			// Delays are staggered by 0.1 seconds per tab, so the first starts after 0.1 seconds
			// and the third after 0.3.
			_buttons[i].Show(withAnimation, 0.1f + i * 0.1f);
		}
	}
	
	public void HideButtons(bool withAnimation = true)
	{
		for (int i = 0; i < _buttons.Count; i++)
		{
			_buttons[i].Hide(withAnimation, 0.1f + i * 0.1f);
		}
	}
	
	public LevelModeButton AddButton(string levelSetName, LevelMode levelMode, bool unlocked, bool visible, Sprite iconOn, Sprite iconOff)
	{
		LevelModeButton existingButton = GetButton(levelSetName, levelMode);
		if (existingButton != null)
		{
			// Returns null and leaves the list unchanged when a tab for the same set and mode
			// already exists.
			return null;
		}
		
		LevelModeButton button = (Instantiate(levelModeButtonPrefab) as GameObject).GetComponent<LevelModeButton>();
		button.transform.parent = this.transform;
		button.transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
		// The position is computed from the tabs already added, so the new tab goes below the last
		// one.
		button.Init(levelSetName, levelMode, GetButtonPosition(_buttons.Count), iconOn, iconOff, this);
		
		button.Unlocked(unlocked);
		if (!visible)
		{
			// Hidden tabs are moved off instantly rather than slid.
			button.Hide(false);
		}
		
		_buttons.Add(button);
		
		return button;
	}
	
	public void RemoveButton(string levelSetName, LevelMode levelMode)
	{
		LevelModeButton button = GetButton(levelSetName, levelMode);
		if (button == null)
		{
			return;
		}
		
		_buttons.Remove(button);
		Destroy(button.gameObject);
		
		int index = 0;
		foreach (var b in _buttons)
		{
			// Positions are recomputed in the remaining order, so every tab below the removed one
			// moves up.
			b.ChangePosition(GetButtonPosition(index++));
		}
	}
	
	private Vector3 GetButtonPosition(int index)
	{
		float height = 0.0f;
		
		for (int i = 0; i < index; i++)
		{
			// A tab with a running countdown takes 1.4 units instead of 1.25, so index 2 after one
			// timed tab and one plain tab sits at y -2.65.
			height -= _buttons[i].isTimerRunning ? 1.4f : 1.25f;
		}
		
		return new Vector3(LevelModeButton.onX, height, 0.0f);
	}
	
	public void RemoveAllButtons()
	{
		foreach (var button in _buttons)
		{
			Destroy(button.gameObject);
		}
		
		_buttons.Clear();
	}
	
	public void UnlockButton(string levelSetName, LevelMode levelMode)
	{
		// Uses the lookup result directly, so the pair must already have a tab.
		GetButton(levelSetName, levelMode).UnlockWithAnimation();
	}
	
	public void SetButtonSelected(string levelSetName, LevelMode levelMode, bool withAnimation = true, bool showPositionAnimation = true)
	{
		foreach (var button in _buttons)
		{
			// Every tab is given its state, so selecting one deselects all the others; locked tabs
			// ignore the call.
			button.Selected(button.levelSetName == levelSetName && button.levelMode == levelMode, withAnimation, showPositionAnimation);
		}
	}
	
	public void SetButtonActive(string levelSetName, LevelMode levelMode, bool active)
	{
		LevelModeButton button = GetButton(levelSetName, levelMode);
		if (button != null)
		{
			button.SetActive(active);
		}
	}
	
	public void SetAllButtonsActive(bool active)
	{
		foreach (var button in _buttons)
		{
			button.SetActive(active);
		}
	}
	
	/// <summary>
	/// Returns the first tab that matches both set name and mode, or null.
	/// </summary>
	public LevelModeButton GetButton(string levelSetName, LevelMode levelMode)
	{
		foreach (var button in _buttons)
		{
			if (button.levelSetName == levelSetName && button.levelMode == levelMode)
			{
				return button;
			}
		}
		
		return null;
	}
	
	#region Events
	
	public void OnButtonUp(string levelSetName, LevelMode levelMode)
	{
		if (mapMenu != null)
		{
			mapMenu.OnLevelModeButtonUp(levelSetName, levelMode);
		}
	}
	
	#endregion Events
}
