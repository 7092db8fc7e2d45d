using System.Reflection;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using miraTo;
using Xunit;

// Moving things and hazards on the shape, through the game's own classes.
[Collection("Engine")]
public class GameplayTests
{
	// A 4x4 square around the origin, clockwise as the level data gives shapes.
	static BoundaryShape SquareShape()
	{
		return TestWorld.Shape(new Vector2(-2, -2), new Vector2(-2, 2), new Vector2(2, 2), new Vector2(2, -2));
	}

	// A serialized field the code keeps private, as a prefab would hold it.
	static void Set(object target, string name, object value)
	{
		for (System.Type type = target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null)
			{
				field.SetValue(target, value);
				return;
			}
		}
		throw new System.MissingFieldException(name);
	}

	// A game controller that is not started: only its object lists, empty.
	static GameController IdleController()
	{
		GameObject obj = new GameObject("Game Controller");
		obj.SetActive(false);
		GameController controller = obj.AddComponent<GameController>();
		Set(controller, "_ironEdges", new List<IronEdge>());
		Set(controller, "_obstacles", new List<Obstacle>());
		return controller;
	}

	// A star prefab whose model is a 0.5 x 0.5 quad, so its radius is 0.25.
	static Star StarPrefab()
	{
		GameObject root = new GameObject("Star Prefab");
		PlainStar star = root.AddComponent<PlainStar>();
		GameObject model = new GameObject("Model");
		model.transform.SetParent(root.transform, false);
		MeshBuilder builder = new MeshBuilder();
		MeshTools.BuildQuad(builder, new Vector3(-0.25f, -0.25f, 0f), new Vector3(-0.25f, 0.25f, 0f), new Vector3(0.25f, 0.25f, 0f),
			new Vector3(0.25f, -0.25f, 0f), Vector2.zero, new Vector2(0f, 1f), Vector2.one, new Vector2(1f, 0f));
		model.AddComponent<MeshFilter>().mesh = builder.CreateMesh();
		model.AddComponent<MeshRenderer>();
		Set(star, "_parts", new GameObject[] { model });
		EngineHost.MakePrefab(root);
		return star;
	}

	[Fact]
	public void StarBouncesOffTheShapeEdgeAndStaysInside()
	{
		BoundaryShape shape = SquareShape();
		Star star = Object.Instantiate(StarPrefab());
		star.Init(IdleController(), shape, shape.starContainer, new Vector2(1.5f, 0f), 0f, null, false, 1f);
		float maxX = star.position.x;
		for (int i = 0; i < 60; i++)
		{
			EngineHost.Frame();
			maxX = Mathf.Max(maxX, star.position.x);
		}

		Assert.Equal(0.25f, star.radius, 3);
		Assert.True(maxX <= 2f - star.radius + 0.01f, "went through the edge: " + maxX);
		Assert.True(star.position.x < 1.5f, "did not come back: " + star.position.x);
		Assert.Equal(0f, star.position.y, 3);
	}

	[Fact]
	public void IronEdgeLiesAcrossItsEdgeAndACutThroughItLeavesThePartOnTheKeptPiece()
	{
		BoundaryShape shape = SquareShape();
		IronEdge edge = new GameObject("Iron Edge").AddComponent<IronEdge>();
		edge.Init(null, shape, shape.ironEdgeContainer, 1);	// the top edge, (-2,2) to (2,2)

		IntersectionPoint hit;
		bool blocks = edge.shape.GetSegmentIntersectionPoint(new Vector2(0f, 3f), new Vector2(0f, 0f), out hit);
		RemovedObstacle removed;
		ShapePoint[] rightPiece = {
			new ShapePoint(1f, 2f, ShapePointType.Normal, 0), new ShapePoint(2f, 2f, ShapePointType.Normal, 1),
			new ShapePoint(2f, -2f, ShapePointType.Normal, 2), new ShapePoint(1f, -2f, ShapePointType.Normal, 3) };
		bool sliced = edge.Slice(new Vector2(1f, 3f), new Vector2(1f, -3f), rightPiece, true, out removed);

		Assert.True(blocks);
		Assert.InRange(hit.y, 2f, 2.1f);
		Assert.True(sliced);
		Assert.NotNull(removed);
		Assert.Equal(0.75f, edge.shapeAreaPercentage, 3);
		Assert.InRange(edge.position.x + edge.center.x, -0.55f, -0.45f);
	}
}
