/*
 * Builds a special-event map from an event's asset bundle by loading numbered map piece prefabs,
 * then placing a level point or a chest for each entry of the event's map point list. Init returns
 * false before any base map setup when the bundle is missing or has no first piece. Otherwise it
 * runs the base setup, places the points and marks the event's level set as played. The set is
 * marked played only after the points are placed.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventMap: Map {
	public GameObject mapPointPrefab;
	public GameObject mapChestPrefab;
	
	public EventMap()
	{
	}
	
	public bool Init(SpecialEventData eventData, LevelMode levelMode, AssetManager assetManager, MapMenu mapMenu, CC_GradientRamp aGradiandRamp)
	{
		gradientRamp = aGradiandRamp;
		
		mapPieceItems = new List<MapPieceItem>();
		
		AssetBundle bundle = eventData.assetBundle;
		
		if (bundle == null)
		{
			return false;
		}
		
		// Pieces are numbered from 1 and loaded until the first missing name, so a bundle holding
		// pieces 1, 2 and 4 yields only two pieces.
		int pieceIndex = 1;
		while (true)
		{
			GameObject mapPiecePrefab = bundle.LoadAsset<GameObject>("map_piece_" + pieceIndex);
			
			if (mapPiecePrefab != null)
			{
				mapPieceItems.Add(new MapPieceItem(mapPiecePrefab, null));
				pieceIndex++;
			}
			else
			{
				break;
			}
		}
		
		if (mapPieceItems.Count == 0)
		{
			return false;
		}
		
		InitMap(eventData.eventName, levelMode, assetManager, mapMenu);
		
		bool success = InitLevelPoints(eventData);
		
		if (!success)
		{
			return false;
		}
		
		dataManager.userData.SetAsLevelSetPlayed(_levelSetName, _levelMode, true);
		
		return true;
	}
	
	private bool InitLevelPoints(SpecialEventData specialEventData)
	{
		foreach (var mapPoint in specialEventData.mapPoints)
		{
			// Any point type other than LevelPoint is placed as a chest, which also gets its id,
			// its level and a reference to this map.
			if (mapPoint.type == SpecialEventData.MapPointType.LevelPoint)
			{
				MapPoint item = Instantiate(mapPointPrefab).GetComponent<MapPoint>();
				item.transform.parent = pointContainer;
				item.transform.localPosition = mapPoint.position;
				item.SetLevel(mapPoint.level);
				
				points.Add(item);
			}
			else
			{
				MapChest chest = Instantiate(mapChestPrefab).GetComponent<MapChest>();
				chest.transform.parent = pointContainer;
				chest.transform.localPosition = mapPoint.position;
				chest.Init(this, mapPoint.id, mapPoint.level);
				
				chests.Add(chest);
			}
		}
		
		return true;
	}
	
	#region Event
	
	private void OnUserRewardsChanged()
	{
		
	}
	
	#endregion Event
	
	#region Override
	
	protected override void SubscribeEvents()
	{
		base.SubscribeEvents();
		
		EventManager.OnUserRewardsChanged += OnUserRewardsChanged;
	}
	
	protected override void UnsubscribeEvents()
	{
		base.UnsubscribeEvents();
		
		EventManager.OnUserRewardsChanged -= OnUserRewardsChanged;
	}
	
	#endregion Override
}
