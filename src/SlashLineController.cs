using System.Collections;
using UnityEngine;

/// <summary>
/// Draws the lines a slice leaves on the shape: the ray of a cut (one prefab per slash type) and
/// the warning line of a refused one, laid from point to point just in front of the shape, for
/// lineLifeTime seconds.
/// </summary>
public class SlashLineController : MonoBehaviour
{
	public GameObject warningLinePrefab;
	public GameObject[] slashRayPrefabs;	// by SlashType
	public float lineLifeTime = 0.5f;

	private float lineZ;
	private Transform container;

	public void Init(SlashType type, float z, Transform parent)
	{
		lineZ = z;
		container = parent;
	}

	public void ShowWarningLine(Vector2 point1, Vector2 point2)
	{
		ShowLine(warningLinePrefab, point1, point2);
	}

	public void ShowSlashRay(SlashType type, Vector2 point1, Vector2 point2)
	{
		int index = (int)type;
		if (slashRayPrefabs != null && index < slashRayPrefabs.Length)
		{
			ShowLine(slashRayPrefabs[index], point1, point2);
		}
	}

	private void ShowLine(GameObject prefab, Vector2 point1, Vector2 point2)
	{
		Transform line = (Instantiate(prefab) as GameObject).transform;
		line.parent = container;
		line.localPosition = new Vector3((point1.x + point2.x) * 0.5f, (point1.y + point2.y) * 0.5f, lineZ);
		line.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(point2.y - point1.y, point2.x - point1.x) * Mathf.Rad2Deg);
		Vector3 scale = line.localScale;
		scale.x = Vector2.Distance(point1, point2);
		line.localScale = scale;
		StartCoroutine(RemoveLine(line.gameObject));
	}

	private IEnumerator RemoveLine(GameObject line)
	{
		yield return new WaitForSeconds(lineLifeTime);
		Destroy(line);
	}
}
