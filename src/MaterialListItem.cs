/*
 * Serializable name-to-Material pair; GetMaterial returns the material of the first entry whose
 * name matches exactly, or null if none does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MaterialListItem
{
	public string name;
	public Material material;

	public MaterialListItem()
	{
	}
	
	public static Material GetMaterial(List<MaterialListItem> items, string name)
	{
		foreach (MaterialListItem item in items)
		{
			if (item.name == name)
			{
				return item.material;
			}
		}
		
		return null;
	}
}
