/*
 * Builds the small level preview shown in the level start popup. Standard levels show a
 * scaled-down copy of the level shape with its static obstacles and iron edges, drawn on the GUI
 * sorting layer and swinging between -15 and 15 degrees. Every other mode shows the boss avatar
 * sprite instead and hides the shape and its shadow.
 */
using System.Collections.Generic;

using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Core;

using Ixtefen;

using miraTo;

using P2T;

/// <summary>
/// Level start showcase.
/// </summary>
public class LevelStartShowcase : MonoBehaviour
{
	// Linked Objets
	[Header("Linked Objects")]
	public BoundaryShape shape;
	public SpriteRenderer avatar;
	public GameObject shadow;

	/// <summary>
	/// Init the specified levelData and assetManager.
	/// </summary>
	/// <param name="levelData">Level data.</param>
	/// <param name="assetManager">Asset manager.</param>
	public void Init (LevelData levelData, AssetManager assetManager)
	{
		if (levelData.settings.gameMode == GameMode.Standard) {
			this.avatar.gameObject.SetActive (false);
			this.shape.gameObject.SetActive (true);

			// Init Shape
			this.shape.Init (null, assetManager, levelData, true);
			// Moves the shape mesh to the GUI sorting layer so it draws with the popup's own
			// elements.
			this.shape.shape.GetComponent<MeshRenderer> ().sortingLayerName = Config.sortingLayerNameGUI;

			// Init Obstacles
			List<LevelObstacleData> obstacles = levelData.obstacles;

			if (obstacles != null) {
				int count = obstacles.Count;

				for (int i = 0; i < count; i++) {
					LevelObstacleData obstacleData = obstacles [i];

					// Only bound obstacles with no movement path are shown, and obstacles whose
					// prefab lookup returns null are skipped.
					if (!obstacleData.unbinded) {
						if ((obstacleData.pathData == null) || (obstacleData.pathData.points == null) || (obstacleData.pathData.points.Count == 0)) {
							GameObject prefab = assetManager.GetObstaclePrefab (obstacleData.type);

							if (prefab == null) {
								continue;
							}

							GameObject obstacleObj = (GameObject)Instantiate (prefab);
							Obstacle obstacle = obstacleObj.GetComponent<Obstacle> ();

							obstacle.Init (null, shape, this.shape.obstacleContainer, obstacleData.points.ToArray (), obstacleData.position, obstacleData.angle, MoveableRotateType.DoNotRotate, null, -1f, -1f, false);
							obstacle.shape.shape.GetComponent<MeshRenderer> ().sortingLayerName = Config.sortingLayerNameGUI;
						}
					}
				}
			}

			// Iron Edge
			List<LevelShapePointData> shapePoints = levelData.shape.points;
			int pointCount = shapePoints.Count;
			
			// One iron edge is created for each Iron shape point, passing that point's index.
			for (int i = 0; i < pointCount; i++) {
				if (shapePoints [i].type == ShapePointType.Iron) {
					GameObject prefab = assetManager.GetGameObject ("Iron Edge");
					GameObject edgeObj = (GameObject) Instantiate (prefab);
					IronEdge edge = edgeObj.GetComponent<IronEdge> ();
					edge.Init (null, this.shape, this.shape.ironEdgeContainer, i);
				}
			}

			// Rotate
			this.shape.transform.localScale *= 0.2f;
			this.shape.transform.localRotation = Quaternion.Euler (0f, -15f, 0f);

			HOTween.To (this.shape.transform, 3f, new TweenParms().Prop ("localRotation", Quaternion.Euler (0f, 15f, 0f)).Ease (EaseType.Linear).Loops (-1, LoopType.Yoyo));
			this.shadow.SetActive (true);
		} else {
			this.avatar.gameObject.SetActive (true);
			// The sprite is looked up by the text "Boss Avatar - " followed by the boss type.
			this.avatar.sprite = assetManager.GetSprite ("Boss Avatar - " + levelData.boss.type);

			this.shape.gameObject.SetActive (false);
			this.shadow.SetActive (false);
		}
	}
}
