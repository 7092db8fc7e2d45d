/*
 * Serializable name-to-GameObject pair; GetGameObject scans the list in order and returns the
 * first exact name match, or null when none matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameObjectListItem
{
	public string name;
	public GameObject gameObject;

	public GameObjectListItem()
	{
	}
	
	public static GameObject GetGameObject(List<GameObjectListItem> items, string name)
	{
		foreach (GameObjectListItem item in items)
		{
			if (item.name == name)
			{
				return item.gameObject;
			}
		}
		
		return null;
	}
}
