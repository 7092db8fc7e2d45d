using System.Collections.Generic;
using UnityEngine;
using miraTo;

/// <summary>
/// The playfield: the level's polygon (shapePoints, in the shape's local x/y; the point type tells
/// whether the edge starting at it is iron) and its 3D mesh built by MeshCreator. A slice splits
/// the polygon at two intersection points; the kept part stays, the other flies off as a RemovedShape.
/// </summary>
public class BoundaryShape : MonoBehaviour
{
	private const float MAX_ROTATION = 15f;

	public static ShapeColliderType shapeColliderType = ShapeColliderType.None;
	public static ShapeColliderType removedShapeColliderType = ShapeColliderType.BoxCollider;

	public bool isDebugMode;
	public GameObject shape;
	public float frontZ;
	public float distanceFromCamera;
	public Bounds bounds;
	public ShapePoint[] shapePoints;
	public float originalArea;
	public float currentArea;
	public float areaPercentage = 1f;

	public Transform fxContainer;
	public Transform starContainer;
	public Transform obstacleContainer;
	public Transform othersContainer;
	public Transform ironEdgeContainer;

	private class HistoryStep
	{
		public ShapePoint[] shapePoints;
		public float area;
		public MeshCreator.MeshSnapShot mesh;
		public Vector2 pieceCenter;
	}

	private AssetManager _assetManager;
	private MeshCreator _meshCreator;
	private Material[] _materials;
	private Vector2 _textureOffset;
	private ShapePoint[] _originalShapePoints;
	private MeshCreator.MeshSnapShot _originalMesh;
	private List<HistoryStep> _history;
	private Shake _shake;

	/// <summary>
	/// Builds the polygon and the mesh of the level's shape. The showcase (no game controller) uses
	/// the menu material.
	/// </summary>
	public void Init(GameController gameController, AssetManager assetManager, LevelData levelData, bool showcase)
	{
		_assetManager = assetManager;
		LevelShapeData shapeData = levelData.shape;
		// Polygon
		int count = shapeData.points.Count;
		shapePoints = new ShapePoint[count];
		Vector3[] vertices = new Vector3[count];
		for(int i = 0; i < count; i++) {
			Vector3 point = shapeData.points[i].point;
			shapePoints[i] = new ShapePoint(point.x, point.y, shapeData.points[i].type, i);
			vertices[i] = new Vector3(point.x, point.y, 0f);
		}
		_originalShapePoints = (ShapePoint[])shapePoints.Clone();
		originalArea = currentArea = Math.ShapeArea(shapePoints);
		areaPercentage = 1f;
		// MeshCreator turns the points around and needs them counter-clockwise
		if(SignedArea(shapePoints) < 0f) {
			MCShape.MCHelper.Reverse(vertices);
		}
		// Materials: outside, inside (cut faces), back
		ShapeSettingsData settings = DataManager.Instance.GetShapeSettings(shapeData.presetId);
		Material material = null;
		Material insideMaterial = null;
		if(settings != null) {
			material = assetManager.GetMaterial(showcase ? settings.menuMaterialName : settings.materialName);
			insideMaterial = assetManager.GetMaterial(settings.insideMaterialName);
		}
		_materials = new Material[] { material, insideMaterial, material };
		// Mesh
		shape = CreateMeshObject("Mesh", transform);
		_meshCreator = shape.GetComponent<MeshCreator>();
		if(shapeData.meshSettings != null) {
			_meshCreator.settings = MeshCreatorSettings.Merge(shapeData.meshSettings, _meshCreator.settings);
		}
		_meshCreator.Create(vertices);
		_textureOffset = new Vector2(Random.Range(_meshCreator.minTextureOffset.x, _meshCreator.maxTextureOffset.x),
			Random.Range(_meshCreator.minTextureOffset.y, _meshCreator.maxTextureOffset.y));
		_meshCreator.InitMainShapeExtraTextureOffset(_textureOffset);
		_originalMesh = _meshCreator.GetSnapShot();
		AddCollider(shape, shapeColliderType);
		// Depth: the mesh rises from z 0 towards the camera
		MeshCreatorSettings meshSettings = _meshCreator.settings;
		frontZ = transform.position.z - (meshSettings.baseHeight + meshSettings.upperHeight + meshSettings.bevelHeight);
		Camera cam = GameController.cameraPerspective;
		if(cam != null) {
			distanceFromCamera = frontZ - cam.transform.position.z;
		}
		UpdateBounds();
		// Containers
		fxContainer = CreateContainer("Fx Container");
		starContainer = CreateContainer("Star Container");
		obstacleContainer = CreateContainer("Obstacle Container");
		othersContainer = CreateContainer("Others Container");
		ironEdgeContainer = CreateContainer("Iron Edge Container");
	}

	void OnEnable()
	{
		EventManager.OnGameReset += OnGameReset;
	}

	void OnDisable()
	{
		EventManager.OnGameReset -= OnGameReset;
	}

	public bool PointIsInside(Vector2 point)
	{
		return Math.PointInPolygon(point, shapePoints);
	}

	/// <summary>
	/// The crossings of segment a-b with the polygon's edges, nearest to a first. Each carries the
	/// index and start (ox, oy) of its edge.
	/// </summary>
	public void GetSegmentIntersectionPoints(Vector2 a, Vector2 b, ref List<IntersectionPoint> intersections)
	{
		if(intersections == null) {
			intersections = new List<IntersectionPoint>(4);
		}
		intersections.Clear();
		int count = shapePoints.Length;
		IntersectionPoint intersection;
		for(int i = 0; i < count; i++) {
			if(Math.SegmentsIntersection(a, b, shapePoints[i], shapePoints[(i + 1) % count], out intersection)) {
				float distance = Math.DistanceSquared(a, intersection.ToVector2());
				int index = 0;
				while(index < intersections.Count && Math.DistanceSquared(a, intersections[index].ToVector2()) <= distance) {
					index++;
				}
				intersections.Insert(index, intersection);
			}
		}
	}

	/// <summary>
	/// Splits the polygon along point1-point2. The default piece holds the polygon's first point, the
	/// removed one the points between the two crossed edges. firstShapeIsToTheRightOfCut tells on
	/// which side of the direction point1 to point2 the default piece lies.
	/// </summary>
	public bool GetSlices(IntersectionPoint point1, IntersectionPoint point2, out ShapePoint[] defaultShapePoints, out ShapePoint[] removedShapePoints, out bool firstShapeIsToTheRightOfCut)
	{
		defaultShapePoints = removedShapePoints = null;
		firstShapeIsToTheRightOfCut = false;
		point1.index = GetRealPointIndex(point1);
		point2.index = GetRealPointIndex(point2);
		if(point1.index == -1 || point2.index == -1 || point1.index == point2.index) {
			return false;
		}
		bool inOrder = point1.index < point2.index;
		IntersectionPoint first = inOrder ? point1 : point2;
		IntersectionPoint second = inOrder ? point2 : point1;
		// A new point on an edge made by an earlier cut borders a removed part
		int firstCut = shapePoints[first.index].cut;
		int secondCut = shapePoints[second.index].cut;
		bool firstBordersRemoved = firstCut == 1 || firstCut == 2;
		bool secondBordersRemoved = secondCut == 1 || secondCut == 2;
		int count = shapePoints.Length;
		List<ShapePoint> slice = new List<ShapePoint>(count + 2);
		for(int i = 0; i <= first.index; i++) {
			slice.Add(shapePoints[i]);
		}
		slice.Add(new ShapePoint(first.x, first.y, ShapePointType.Normal, 0, firstBordersRemoved ? 2 : 1));
		slice.Add(new ShapePoint(second.x, second.y, second.type, 0, secondBordersRemoved ? 2 : -1));
		for(int i = second.index + 1; i < count; i++) {
			slice.Add(shapePoints[i]);
		}
		defaultShapePoints = Indexed(slice);
		slice.Clear();
		slice.Add(new ShapePoint(first.x, first.y, first.type, 0, firstBordersRemoved ? 2 : -1));
		for(int i = first.index + 1; i <= second.index; i++) {
			slice.Add(shapePoints[i]);
		}
		slice.Add(new ShapePoint(second.x, second.y, ShapePointType.Normal, 0, secondBordersRemoved ? 2 : 1));
		removedShapePoints = Indexed(slice);
		// The default piece runs along the cut from first to second; its winding gives its side
		firstShapeIsToTheRightOfCut = (SignedArea(defaultShapePoints) < 0f) == inOrder;
		return true;
	}

	public bool MeshDoesAllowCut(Vector2 point1, Vector2 point2, bool usingFirstShape, bool firstShapeIsToTheRightOfCut)
	{
		return _meshCreator.DoesAllowCut(point1, point2, usingFirstShape, firstShapeIsToTheRightOfCut);
	}

	/// <summary>
	/// Keeps remainingShapePoints as the polygon, cuts the mesh the same way (usingFirstShape: the
	/// default piece of GetSlices stays) and throws the removed piece with the force and torque.
	/// GameController also hands over the slice planes and keepDefault (the same as usingFirstShape);
	/// the polygon and the mesh need neither.
	/// </summary>
	public RemovedShape CreateSlice(Vector2 point1, Vector2 point2, ref ShapePoint[] remainingShapePoints, ref ShapePoint[] removedShapePoints,
		bool usingFirstShape, Vector3 force, Vector3 torque, Vector3 positionOffset, Plane[] slicePlanes, bool keepDefault, bool firstShapeIsToTheRightOfCut)
	{
		if(_history != null) {
			HistoryStep step = new HistoryStep();
			step.shapePoints = shapePoints;
			step.area = currentArea;
			step.mesh = _meshCreator.GetSnapShot();
			step.pieceCenter = Math.GetShapeCenter(removedShapePoints);
			_history.Add(step);
		}
		_meshCreator.Cut(ToVertices(remainingShapePoints), removedShapePoints, point1, point2, usingFirstShape, firstShapeIsToTheRightOfCut);
		shapePoints = remainingShapePoints;
		currentArea = Math.ShapeArea(shapePoints);
		areaPercentage = currentArea / originalArea;
		UpdateBounds();
		return CreateRemovedShape(removedShapePoints, force, torque, positionOffset);
	}

	/// <summary>
	/// Tilts the shape around the vertical axis, ratio -1 to 1.
	/// </summary>
	public void Rotate(float ratio)
	{
		transform.localRotation = Quaternion.Euler(0f, MAX_ROTATION * ratio, 0f);
	}

	public void Shake(float magnitude, float time, float maxMagnitudeTime = 0f, bool useUnscaledTime = false)
	{
		if(_shake == null) {
			_shake = gameObject.AddComponent<Shake>();
		}
		_shake.StartShake(magnitude, time, maxMagnitudeTime, useUnscaledTime);
	}

	#region History

	/// <summary>
	/// From now on each slice is remembered, so that the pieces can be put back (Time boss).
	/// </summary>
	public void EnableHistory()
	{
		if(_history == null) {
			_history = new List<HistoryStep>();
		}
	}

	public bool IsReadyForGetBackPiece()
	{
		return !IsHistoryEmpty();
	}

	public bool IsHistoryEmpty()
	{
		return _history == null || _history.Count == 0;
	}

	/// <summary>
	/// Puts the last removed piece back: the polygon, the area and the mesh from before that slice.
	/// </summary>
	public bool GetBackRemovedPiece()
	{
		if(IsHistoryEmpty()) {
			return false;
		}
		HistoryStep step = _history[_history.Count - 1];
		_history.RemoveAt(_history.Count - 1);
		SetShape(step.shapePoints, step.area, step.mesh);
		GameObject fxPrefab = _assetManager.GetGameObject("Shape Regeneration Fx");
		if(fxPrefab != null) {
			Transform fxTransform = (Instantiate(fxPrefab) as GameObject).transform;
			fxTransform.parent = fxContainer;
			fxTransform.localPosition = new Vector3(step.pieceCenter.x, step.pieceCenter.y, frontZ);
		}
		return true;
	}

	#endregion

	private void OnGameReset()
	{
		SetShape((ShapePoint[])_originalShapePoints.Clone(), originalArea, _originalMesh);
		if(_history != null) {
			_history.Clear();
		}
	}

	private void SetShape(ShapePoint[] points, float area, MeshCreator.MeshSnapShot mesh)
	{
		shapePoints = points;
		currentArea = area;
		areaPercentage = currentArea / originalArea;
		UpdateBounds();
		_meshCreator.LoadSnapShot(mesh);
	}

	private RemovedShape CreateRemovedShape(ShapePoint[] points, Vector3 force, Vector3 torque, Vector3 positionOffset)
	{
		// The piece turns around its own centre: its mesh sits in a child moved back by it
		Vector2 center = Math.GetShapeCenter(points);
		GameObject pieceObj = new GameObject("Removed Shape");
		pieceObj.layer = gameObject.layer;
		Transform pieceTransform = pieceObj.transform;
		pieceTransform.parent = transform;
		pieceTransform.localPosition = new Vector3(center.x, center.y, 0f);
		pieceTransform.localRotation = Quaternion.identity;
		pieceTransform.parent = transform.parent;
		pieceTransform.position += positionOffset;
		GameObject meshObj = CreateMeshObject("Mesh", pieceTransform);
		meshObj.transform.localPosition = new Vector3(-center.x, -center.y, 0f);
		MeshCreator meshCreator = meshObj.GetComponent<MeshCreator>();
		if(meshCreator.Create(_meshCreator) == null) {
			Destroy(pieceObj);
			return null;
		}
		meshCreator.InitMainShapeExtraTextureOffset(_textureOffset);
		AddCollider(meshObj, removedShapeColliderType);
		meshObj.AddComponent<ShapeRemover>().gameObjectWillDestroy = pieceObj;
		Rigidbody body = pieceObj.AddComponent<Rigidbody>();
		body.AddForce(force);
		body.AddTorque(torque);
		return pieceObj.AddComponent<RemovedShape>();
	}

	private GameObject CreateMeshObject(string name, Transform parent)
	{
		GameObject meshObj = new GameObject(name);
		meshObj.layer = gameObject.layer;
		meshObj.transform.parent = parent;
		meshObj.transform.localPosition = Vector3.zero;
		meshObj.transform.localRotation = Quaternion.identity;
		meshObj.AddComponent<MeshFilter>();
		meshObj.AddComponent<MeshRenderer>().sharedMaterials = _materials;
		meshObj.AddComponent<MeshCreator>();
		return meshObj;
	}

	private static void AddCollider(GameObject obj, ShapeColliderType colliderType)
	{
		if(colliderType == ShapeColliderType.BoxCollider) {
			obj.AddComponent<BoxCollider>();
		}
		else if(colliderType == ShapeColliderType.MeshCollider) {
			obj.AddComponent<MeshCollider>();
		}
	}

	private Transform CreateContainer(string name)
	{
		GameObject container = new GameObject(name);
		container.layer = gameObject.layer;
		container.transform.parent = transform;
		container.transform.localPosition = Vector3.zero;
		return container.transform;
	}

	private void UpdateBounds()
	{
		Rect rect = Math.GetBound(shapePoints);
		bounds = new Bounds(new Vector3(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f, frontZ * 0.5f),
			new Vector3(rect.width, rect.height, Mathf.Abs(frontZ)));
	}

	// The polygon point on the intersection's edge start (or on the intersection itself)
	private int GetRealPointIndex(IntersectionPoint intersection)
	{
		for(int i = 0; i < shapePoints.Length; i++) {
			ShapePoint point = shapePoints[i];
			if((point.x == intersection.ox && point.y == intersection.oy) || (point.x == intersection.x && point.y == intersection.y)) {
				return i;
			}
		}
		return -1;
	}

	private static ShapePoint[] Indexed(List<ShapePoint> points)
	{
		ShapePoint[] result = points.ToArray();
		for(int i = 0; i < result.Length; i++) {
			result[i].index = i;
		}
		return result;
	}

	// Positive when the points run counter-clockwise
	private static float SignedArea(ShapePoint[] points)
	{
		float area = 0f;
		for(int i = 0; i < points.Length; i++) {
			ShapePoint p1 = points[i];
			ShapePoint p2 = points[(i + 1) % points.Length];
			area += p1.x * p2.y - p2.x * p1.y;
		}
		return area * 0.5f;
	}

	private static Vector3[] ToVertices(ShapePoint[] points)
	{
		Vector3[] vertices = new Vector3[points.Length];
		for(int i = 0; i < points.Length; i++) {
			vertices[i] = new Vector3(points[i].x, points[i].y, 0f);
		}
		return vertices;
	}
}
