/*
 * On start, sets up first-frame settings, quality and game data, then loads the menu scene.
 */
using UnityEngine;

public class SplashLoader : MonoBehaviour
{	
	void Start ()
	{
		DataManager.Instance.InitFirstFrameSettings();
		QualityManager.Init();
		DataManager.Instance.CheckAndUpdateGameData();
		
		SceneController.LoadScene(Config.sceneNameMenu);
	}
}
