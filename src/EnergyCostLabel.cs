/*
 * The energy a level costs, shown on the Level Start and Level Complete popups; hidden when the
 * level is free or the energy is infinite.
 */
using UnityEngine;
using TMPro;

public class EnergyCostLabel : MonoBehaviour
{
	[Header("Linked Objects")]
	public TextMeshPro label;

	public void SetCount(int count)
	{
		gameObject.SetActive(true);
		label.text = count.ToString();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
