/*
 * Shows a tap hand and a mask at a given position on the level map. Both are created from prefabs
 * under this object on first use and reused by later Init calls. Hide stops the hand with
 * destruction requested, fades the mask, and drops both references, so the next Init creates new
 * ones.
 */
using UnityEngine;
using Holoville.HOTween;
using miraTo;

// Used in a level map, for showing the ninja mode tutorial
public class TutorialMapNinjaMode : MonoBehaviour
{
	[Header("Linked Objects")]
    public GameObject	handPrefab;
	public GameObject	maskPrefab;

    private TutorialHand hand;
	private TutorialMask mask;

	public void Init(Vector3 position, Camera renderCamera)
	{
        if (hand == null)
        {
            hand = Instantiate(handPrefab).GetComponent<TutorialHand>();
            hand.Init (Config.sortingLayerNameGUI);
            Transform handTransform = hand.transform;
            handTransform.parent = transform;
            handTransform.localPosition = Vector3.zero;
        }
        // The hand ignores this call while an earlier tap is still playing.
        hand.StartTapAnimation (position);

		if (mask == null) {
			mask = Instantiate (maskPrefab).GetComponent<TutorialMask> ();
			Transform maskTransform = mask.transform;
			maskTransform.parent = transform;
			maskTransform.localPosition = Vector3.zero;
		}
		float printAreaRadiusOnScreen = 0.75f; // unit = screen percentage
		float maskSizeOffset = 1.75f; // unit = screen percentage
		mask.Init (renderCamera, printAreaRadiusOnScreen, position, maskSizeOffset, Config.sortingLayerNameGUI);
		mask.Show (0.25f);
	}

	public void Hide()
	{
        if (hand != null)
        {
            // Passing true makes the hand destroy itself once its current animation finishes.
            hand.Stop(true);
            hand = null;
        }
		
		if (mask != null) {
			mask.Hide (0.2f);
			mask = null;
		}
	}
}
