/*
 * Shows a loading screen, then starts loading the scene that SceneController reports as next.
 * Start sets the label, picks a sprite by level mode, shows the animation, notifies GSManager and
 * runs LoadScene. When the target is the menu scene, game and user data are checked first, and
 * messages reload if they are stale.
 */
using miraTo;
using I2.Loc;
using System.Collections;
using UnityEngine;

public class Loader : MonoBehaviour
{
	[Header("Linked Objects")]
	public LoaderAnimation loaderAnimation;
	public SpriteRenderer imageRenderer;
	public TMPro.TextMeshPro loaderLabel;
	
	[Header("Sprites")]
	public Sprite spriteMaster;
	public Sprite spriteNinja;

	private void Start()
	{
		Resources.UnloadUnusedAssets();
		
		loaderLabel.text = LocalizationManager.GetTermTranslation("GENERAL/LOADING");
		imageRenderer.sprite = (DataManager.Instance.currentLevelMode == LevelMode.Casual) ? spriteMaster : spriteNinja;
		
		loaderAnimation.Show(0f);
		GSManager.Instance.OnLoadingScene();
		StartCoroutine (LoadScene (0f));
	}
	
	private IEnumerator LoadScene(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		string sceneName = SceneController.GetSceneNameToLoad();
		
		if (sceneName == Config.sceneNameMenu)
		{
		    DataManager dataManager = DataManager.Instance;
			SocialManager socialManager = SocialManager.Instance;
		    
		    dataManager.CheckAndUpdateGameData();
		    dataManager.CheckAndUpdateUserData();
		    // Messages reload only when the GetGMTInSeconds value is more than 300 past
		    // messagesLastUpdateTime.
		    if (Ixtefen.Utils.GetGMTInSeconds() - socialManager.messagesLastUpdateTime > 300)
		    {
		    	socialManager.LoadMessages();
		    }
		}
		
		// An empty name logs an error and no load starts.
		if (sceneName != string.Empty)
		{
			SceneController.LoadSceneAsync(sceneName);
		}
		else
		{
			Debug.LogError("Scene name is wrong!");
		}
	}
}
