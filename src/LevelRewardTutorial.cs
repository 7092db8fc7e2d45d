/*
 * Passes an animation-finished signal to the receiver object, if one is set, as
 * OnTutorialAnimDidFinish.
 */
using UnityEngine;
using I2.Loc;

public class LevelRewardTutorial : MonoBehaviour
{
	public GameObject onAnimCompleteReceiverObject;
	
	private void OnAnimDidFinish()
	{
		if (onAnimCompleteReceiverObject != null)
		{
			onAnimCompleteReceiverObject.SendMessage("OnTutorialAnimDidFinish");
		}
	}
}
