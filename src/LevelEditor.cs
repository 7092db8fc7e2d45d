/*
 * Edit-mode component that holds the loaded levels and the current selection indices. When its
 * GameObject is selected, it draws gizmos for the selected level: the shape outline, colored by
 * point type, then the movement paths of stars for the current mode, obstacles, flamethrowers,
 * wind blades and electric pods, and lines between linked pods. The selected item of each kind
 * draws its path in cyan and the others in translucent white.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class LevelEditor : MonoBehaviour {

	public static readonly string levelDataSuffix = "led";

	/// <summary>
	/// NonSerialized stops Unity from saving these fields with the component, so they hold editor
	/// session state that the loading code has to fill.
	/// </summary>
	[System.NonSerialized]
	public int version;
	[System.NonSerialized]
	public int levelModeIndex;
	[System.NonSerialized]
	public string levelFilePath;
	[System.NonSerialized]
	public List<LevelData> levels = new List<LevelData>();
	/// <summary>
	/// -1 means nothing is selected. Otherwise each index refers into the matching list of the
	/// selected level.
	/// </summary>
	[System.NonSerialized]
	public int selectedLevel = -1;
	[System.NonSerialized]
	public int selectedStar = -1;
	[System.NonSerialized]
	public int selectedPod = -1;
	[System.NonSerialized]
	public int selectedObstacle = -1;
	[System.NonSerialized]
	public int selectedFlamethrower = -1;
	[System.NonSerialized]
	public int selectedWindBlade = -1;

	private Color defaultPathColorActive = Color.cyan;
	private Color defaultPathColorPassive = new Color(1f, 1f, 1f, .5f);
	private Color electricityColor = new Color(0.38f, 0.77f, 1f);

	void OnDrawGizmosSelected() {
		if (selectedLevel != -1) {
			LevelData level = levels[selectedLevel];
			LevelShapeData shapeData = levels[selectedLevel].shape;
			List<LevelShapePointData> points = shapeData.points;
			int p1 = 0;
			int p2 = points.Count;
			int edgeIndex = 0;
			for (int i = 0; i < p2; ++i) {
				// Wraps to 0 after the last point so the outline closes; for example, with 4
				// points the last segment runs from 3 to 0.
				p1 = (i + 1) % p2;
				if (points[i].type == ShapePointType.Normal) {
					Gizmos.color = Color.green;
				}
				else {
					// Each non-normal point uses the next iron edge setting in order, so
					// ironEdgeSettings needs one entry per non-normal point. It draws magenta when
					// fire mode is enabled and red otherwise.
					Gizmos.color = shapeData.ironEdgeSettings[edgeIndex++].fireModeEnabled ? Color.magenta : Color.red;
				}
                Gizmos.DrawLine(points[i].point, points[p1].point);
			}

			// Stars are stored per level mode, and levelModeIndex picks which list is drawn.
			List<LevelStarData> stars = level.stars[levelModeIndex];
			if (stars != null) {
				for (int i = 0; i < stars.Count; ++i) {
					DrawPathPoints(stars[i].pathData, i == selectedStar);
				}
			}

			List<LevelObstacleData> obstacles = level.obstacles;
			if (obstacles != null) {
				for (int i = 0; i < obstacles.Count; ++i) {
					DrawPathPoints(obstacles[i].pathData, i == selectedObstacle);
				}
			}

			List<LevelFlamethrowerData> flamethorwers = level.flamethrowers;
			if (flamethorwers != null) {
				for (int i = 0; i < flamethorwers.Count; ++i) {
					var flamethorwerData = flamethorwers[i];
					DrawPathPoints(flamethorwerData.pathData, i == selectedFlamethrower);
				}
			}


			List<LevelWindBladeData> windBlades = level.windBlades;
			if (windBlades != null) {
				for (int i = 0; i < windBlades.Count; ++i) {
					var bladeData = windBlades[i];
					DrawPathPoints(bladeData.pathData, i == selectedWindBlade);
				}
			}

			List<LevelElectricPodData> pods = level.electricPods;
			if (pods != null) {
				for (int i = 0; i < pods.Count; ++i) {
					LevelElectricPodData podData = pods[i];
					DrawPathPoints(podData.pathData, i == selectedPod);

					// A negative connectId means no link. A line is drawn only when Find returns a
					// pod from the same list.
					if (podData.connectId >= 0) {
						Gizmos.color = electricityColor;
						LevelElectricPodData linkedPod = LevelElectricPodData.Find(pods, podData.connectId);
						if (linkedPod != null) {
							Gizmos.DrawLine(podData.position, linkedPod.position);
						}
					}
				}
			}
		}
    }

	void DrawPathPoints(PathData path, bool drawWithActiveColor) {
		if (path != null) {
			List<Vector3> points = path.points;
			Color pathColor = (drawWithActiveColor)? defaultPathColorActive : defaultPathColorPassive;
			// Paths with fewer than two points are skipped. Spline paths are drawn as curves with
			// iTween.DrawPath and the others as straight segments.
			if (points.Count > 1) {
				if (path.spline) {
					iTween.DrawPath(points.ToArray(), pathColor);
				} else {
					iTween.DrawLine(points.ToArray(), pathColor);
				}
			}
		}
	}
}
