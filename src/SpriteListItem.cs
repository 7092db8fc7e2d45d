/*
 * Serializable name-to-Sprite pair; GetSprite returns the sprite of the first exact name match,
 * otherwise null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpriteListItem
{
	public string name;
	public Sprite sprite;

	public SpriteListItem()
	{
	}
	
	public static Sprite GetSprite(List<SpriteListItem> items, string name)
	{
		foreach (SpriteListItem item in items)
		{
			if (item.name == name)
			{
				return item.sprite;
			}
		}
		
		return null;
	}
}
