using System.Xml;
using UnityEngine;

// The one engine world the in-process tests share: objects wake once a first scene is loaded, and
// DataManager's loading needs the main timer.
public static class TestWorld
{
	public static void Start()
	{
		if (EngineHost.ActiveScene == "")
		{
			EngineHost.RegisterScene("Tests", () => { });
			EngineHost.Start("Tests");
		}
		if (MainTimer.Instance == null)
		{
			new GameObject("Main Timer").AddComponent<MainTimer>();
		}
	}

	// A playfield shape with these points, as a level's <shape> gives them.
	public static BoundaryShape Shape(params Vector2[] points)
	{
		Start();
		string xml = "<level><shape>";
		foreach (Vector2 p in points) xml += "<p><v>" + p.x + "," + p.y + "</v></p>";
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(xml + "</shape></level>");
		BoundaryShape shape = new GameObject("Shape").AddComponent<BoundaryShape>();
		shape.Init(null, new GameObject("Assets").AddComponent<AssetManager>(), new LevelData(doc.DocumentElement.ChildNodes), false);
		return shape;
	}
}
