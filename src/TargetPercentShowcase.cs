/*
 * Draws a horizontal bar as a quad mesh sized from a 589 by 28 pixel texture, with a glow mesh
 * over its edge and a label giving the remaining percent. Awake builds the full-width quad from
 * the points and uv arrays, so it must run before either Init method. Each Init calls
 * SetPercentage, which moves the right-hand vertices in place and rebuilds the glow mesh from
 * them. InitBambooBar adds a target fill with a ribbon marker, while InitHitPointBar hides the
 * target bar.
 */
using UnityEngine;
using Holoville.HOTween;
using Ixtefen;

public class TargetPercentShowcase : MonoBehaviour
{
	/// <summary>
	/// Range of the random extra x given to the top-right corner, which slants the cut edge of the
	/// fill.
	/// </summary>
	private const float sliceOffsetMinX = 0.025f;
	private const float sliceOffsetMaxX = 0.075f;

	[Header("Materials")]
	public Material hpMaterial;

	[Header("Linked Objects")]
	public TMPro.TextMeshPro label;
	public GameObject targetBar;
	public GameObject missBar;
	public GameObject glowBar;
	public Transform ribbon;

	private float barOffset;

	private Vector2 size;
	private Vector3 ribbonSize;
	private Vector3 ribbonLocalPosition;

	private MeshFilter meshFilter;
	private MeshFilter meshFilter3;
	private MeshBuilder meshBuilder;
	private MeshBuilder meshBuilder2;

	private Vector3[] points;
	private Vector2[] uv;

	private Vector2 pivot = new Vector2(0.5f, 0.5f);
	private Vector2 textureSize = new Vector2(589, 28);

	private Vector3 center;

	private void Awake() 
	{
		meshFilter = targetBar.GetComponent<MeshFilter>();
		meshFilter3 = glowBar.GetComponent<MeshFilter>();
		meshBuilder = new MeshBuilder();
		meshBuilder2 = new MeshBuilder();

		size = new Vector2(textureSize.x * miraTo.Config.pixelToPointRatio, textureSize.y * miraTo.Config.pixelToPointRatio);
		ribbonSize = ribbon.GetComponent<Renderer>().bounds.size;
		ribbonLocalPosition = ribbon.localPosition;

		// Bottom-left corner of the quad, which centers the mesh on the object's origin. The
		// points run bottom-left, top-left, top-right, bottom-right.
		center = new Vector3(-size.x * pivot.x, -size.y * pivot.x, 0);

		points = new Vector3[4];
		points[0] = center;
		points[1] = new Vector3(center.x, center.y + size.y, 0);
		points[2] = new Vector3(center.x + size.x, center.y + size.y, 0);
		points[3] = new Vector3(center.x + size.x, center.y, 0);

		uv = new Vector2[] { Vector2.zero,new Vector2(0f,1f), new Vector2(1f,1f), new Vector2(1f,0f) };
		UpdateShape (meshBuilder);
		meshFilter.sharedMesh = meshBuilder.CreateMesh();
	}

	public void InitBambooBar (float currentPercent, float targetPercent) {
		SetText(currentPercent, targetPercent);

		Material glowBarMaterial = glowBar.GetComponent<Renderer>().material;
		glowBarMaterial.color = new Color(1f,0.84705883f,0f,1f);
		Color endColor = new Color(1f,0.84705883f,0f,0.65f);

		ribbon.gameObject.SetActive(true);

		ribbonLocalPosition.x = GetRibbonX (targetPercent);
		ribbon.localPosition = ribbonLocalPosition;

		SetPercentage(currentPercent, targetPercent);
		// Loops(-1) repeats without end, fading the glow back and forth between the two colors
		// every half second.
		HOTween.To(glowBarMaterial, 0.5f, new TweenParms().Prop("color", endColor).Loops(-1, LoopType.Yoyo));
	}

	public void InitHitPointBar (float leftShapePercent) {
		SetText (leftShapePercent, 0f);

		Material glowBarMaterial = glowBar.GetComponent<Renderer>().material;
		glowBarMaterial.color = new Color(1f, 1f, 1f, 0f);
		Color endColor = new Color(1f, 1f, 1f, 0.35f);

		targetBar.SetActive(false);
		SetPercentage(leftShapePercent);
		HOTween.To(glowBarMaterial, 0.5f, new TweenParms().Prop("color", endColor).Loops(-1, LoopType.Yoyo));
	}

	private void SetText (float currentPercent, float targetPercent) {
		float value = currentPercent - targetPercent;
		// Example: current 0.75 and target 0.5 give 0.25, so the X_LEFT term shows 25. Anything
		// under 0.15 uses the ONLY_X_LEFT term, and a value that truncates to 0 is shown as 1.
		string key = (value < 0.15f) ? "GAME_HELPER/SAVE_ME/ONLY_X_LEFT" : "GAME_HELPER/SAVE_ME/X_LEFT";
		label.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation(key), Mathf.Max((int)(value * 100), 1).ToString());
	}

	/// <summary>
	/// Example with barOffset 0 and bar width W: current 0.6 and target 0.4 put the cut at x = 0.1W
	/// (uv 0.6), with the top corner shifted right by the random offset. The target edge goes to x
	/// = -0.1W (uv 0.4). The target bar ends at the target edge, and the glow quad spans from there
	/// to the slanted cut.
	/// </summary>
	private void SetPercentage (float currentPercentage, float targetPercentage) {
		//minimum gap above the target is 1%
		if (currentPercentage - targetPercentage < 0.01f) {
			currentPercentage = targetPercentage + 0.01f;
		}

		float offset = Random.Range(sliceOffsetMinX, sliceOffsetMaxX);

		float tx = (center.x + size.x * (barOffset + (1 - barOffset) * currentPercentage));
		// The min clamps read the points as Awake or an earlier call left them, so the cut never
		// lies past those edges.
		float ttx = Mathf.Min(tx, points[3].x);

		tx = Mathf.Min(tx + offset, points[2].x);
		ttx = Mathf.Max(ttx, center.x + size.x * barOffset);

		points[2].x = tx;
		points[3].x = ttx;

		// Local x maps back to 0..1 texture space by dividing by the width and adding 0.5, because
		// the quad is centered on its origin.
		uv[2].x = tx / size.x + 0.5f;
		uv[3].x = ttx / size.x + 0.5f;

		Vector3 p1 = points[2];
		Vector3 p2 = points[3];

		Vector2 uv1 = uv[2];
		Vector2 uv2 = uv[3];

		float x = (center.x + size.x * (barOffset + (1 - barOffset) * targetPercentage));
		float xx = Mathf.Max(Mathf.Min(x, points[3].x), center.x + size.x * barOffset);

		points[2].x = x;
		points[3].x = xx;

		uv[2].x = x / size.x + 0.5f;
		uv[3].x = xx / size.x + 0.5f;

		meshFilter.mesh.vertices = points;
		meshFilter.mesh.uv = uv;

		meshBuilder2.Clear();
		MeshTools.BuildQuad(meshBuilder2, points[3], points[2], p1, p2, uv[3], uv[2], uv1, uv2);
		Mesh glowBarMesh = meshBuilder2.CreateMesh();
		meshFilter3.mesh = glowBarMesh;
	}

	/// <summary>
	/// Unlike the two-value overload, this glow quad covers the whole fill from the left edge to
	/// the cut.
	/// </summary>
	private void SetPercentage (float currentPercentage) {

		float offset = Random.Range(sliceOffsetMinX, sliceOffsetMaxX);

		float tx = (center.x + size.x * (barOffset + (1 - barOffset) * currentPercentage));
		float ttx = Mathf.Min(tx, points[3].x);

		tx = Mathf.Min(tx + offset, points[2].x);
		ttx = Mathf.Max(ttx, center.x + size.x * barOffset);

		points[2].x = tx;
		points[3].x = ttx;

		uv[2].x = tx / size.x + 0.5f;
		uv[3].x = ttx / size.x + 0.5f;

		meshFilter.mesh.vertices = points;
		meshFilter.mesh.uv = uv;

		meshBuilder2.Clear();
		MeshTools.BuildQuad(meshBuilder2, points[0], points[1], points[2], points[3], uv[0], uv[1], uv[2], uv[3]);
		Mesh glowBarMesh = meshBuilder2.CreateMesh();
		meshFilter3.mesh = glowBarMesh;
	}

	private void UpdateShape(MeshBuilder meshBuilder)
	{
		MeshTools.BuildQuad(meshBuilder, points[0], points[1], points[2], points[3], uv[0], uv[1], uv[2], uv[3]);
	}

	private float GetRibbonX (float percentage) {
		float halfWidth = size.x * 0.5f;
		float ribbonHalfWidth = ribbonSize.x * 0.5f;
		// Places the ribbon's center half its width left of the target point, so its right edge
		// sits on the target. It never lets the ribbon's left edge pass the bar's left end.
		return Mathf.Max(size.x * percentage - halfWidth - ribbonHalfWidth, -halfWidth + ribbonHalfWidth);
	}
}
