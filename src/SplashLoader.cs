using UnityEngine;

public class SplashLoader : MonoBehaviour
{	
	void Start ()
	{
		DataManager.Instance.CheckAndUpdateGameData();
		
		SceneController.LoadScene(Config.sceneNameMenu);
	}
}
