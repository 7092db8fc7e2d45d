// The level editor's host (the Unity editor's part, no more): loads the level data as the game does, selects the
// level and mode given on the command line, draws the editor's gizmos and prints each line with its colour, then
// builds the level's shape and its first obstacle as meshes and prints their counts and materials.
// Usage: dotnet run --project examples/level-editor -- LEVEL [Casual|Ninja] [LEVEL_SET]
using System;
using System.Globalization;
using UnityEngine;

public static class LevelEditorExample
{
	public static int Main(string[] args)
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		int levelNumber = args.Length > 0 ? int.Parse(args[0]) : 1;
		LevelMode mode = args.Length > 1 ? (LevelMode)Enum.Parse(typeof(LevelMode), args[1]) : LevelMode.Casual;
		string levelSetName = args.Length > 2 ? args[2] : Level.mainLevelSetName;
		EngineHost.RegisterScene("Level Editor", () => new GameObject("Main Timer").AddComponent<MainTimer>());
		EngineHost.Start("Level Editor");

		LevelData[] levels = DataManager.Instance.GetLevels(levelSetName);
		if (levels == null || levelNumber < 1 || levelNumber > levels.Length)
		{
			Console.WriteLine("no level " + levelNumber + " in the level set " + levelSetName);
			return 1;
		}
		LevelEditor editor = new GameObject("Level Editor").AddComponent<LevelEditor>();
		editor.levels.AddRange(levels);
		editor.selectedLevel = levelNumber - 1;
		editor.levelModeIndex = (int)mode;
		editor.SendMessage("OnDrawGizmosSelected");
		Console.WriteLine("level " + levelNumber + " (" + levelSetName + ", " + mode + "): " + Gizmos.lines.Count + " gizmo lines");
		foreach (var line in Gizmos.lines)
			Console.WriteLine("  " + line.from + " -> " + line.to + " " + line.color);

		LevelData level = levels[levelNumber - 1];
		LevelEditorShape shape = NewShape<LevelEditorShape>("Shape");
		shape.DrawShape(level.shape.points);
		Print("shape", shape);
		if (level.obstacles.Count == 0)
		{
			Console.WriteLine("obstacle: none");
			return 0;
		}
		LevelObstacleData obstacleData = level.obstacles[0];
		LevelEditorObstacleShape obstacle = NewShape<LevelEditorObstacleShape>("Obstacle");
		obstacle.Init(obstacleData.type, 1);
		obstacle.DrawShape(obstacleData.drawPoints);
		Print("obstacle " + obstacleData.type, obstacle);
		return 0;
	}

	static T NewShape<T>(string name) where T : LevelEditorShape
	{
		GameObject shapeObject = new GameObject(name);
		shapeObject.AddComponent<MeshFilter>();
		shapeObject.AddComponent<MeshRenderer>();
		return shapeObject.AddComponent<T>();
	}

	static void Print(string what, LevelEditorShape shape)
	{
		Mesh mesh = shape.GetComponent<MeshFilter>().sharedMesh;
		Material material = shape.GetComponent<MeshRenderer>().sharedMaterial;
		Console.WriteLine(what + ": " + mesh.vertices.Length + " vertices, " + mesh.triangles.Length / 3 + " triangles, material "
			+ (material != null ? material.name : "none"));
	}
}
