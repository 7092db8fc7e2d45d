/*
 * Editor shape for an obstacle that maps its ObstacleType to a material name and reloads the
 * material when the type changes.
 */
using UnityEngine;

public class LevelEditorObstacleShape : LevelEditorShape {
	private ObstacleType _type;
	
	public ObstacleType type {
		get {
			return _type;
		}
		set {
			// The material is reloaded only when the assigned type differs from the current one.
			if (_type != value){
				_type = value;

				ChangeMaterial(GetMaterialName(value));
			}
		}
	}

	public void Init(ObstacleType type, int sortingOrder) {
		_type = type;

		Init(sortingOrder, GetMaterialName(type));
	}	

	private string GetMaterialName(ObstacleType aType) {
		string materialName = null;
		if (_type == ObstacleType.Iron) {
			materialName = "Obstacle_Iron";
		}
		else if (_type == ObstacleType.FlatIron) {
			materialName = "Obstacle_FlatIron";
		}
		else if (_type == ObstacleType.Wood) {
			materialName = "Obstacle_Wood";
		}
		// ObstacleType.None matches no branch and yields a null name.
		return materialName;
	}
}
