/*
 * The Menu scene's controller. At start it brings up the server session with the user's data,
 * then shows the map when the scene was opened to show it (scene arguments show = "map",
 * level_to_show, open_new_level, show_reason), else the main menu. It switches between the main
 * menu and the map (the dashboard shows with the map), and while the scene lives it shows the app
 * update popup when an update is required or recommended, the save-failed popup when the user data
 * cannot be saved, and a wait indicator while the server locks the screen.
 */
using System.Collections;
using UnityEngine;

public class MenuController : MonoBehaviour
{
	// The recommended update is offered once a session; a required one each time it is asked for.
	private static bool appUpdateRecommendationShown = false;

	private WaitIndicator waitIndicator;
	private Popup appUpdatePopup;
	private Popup saveFailedPopup;

	[Header("Linked Objects")]
	public MainMenu mainMenu;
	public MapMenu mapMenu;
	public Dashboard dashboard;

	[Header("Prefabs")]
	public GameObject waitIndicatorPrefab;

	private void Start()
	{
		DataManager dataManager = DataManager.Instance;
		GSManager gsManager = GSManager.Instance;

		gsManager.Init(dataManager.userData);

		Hashtable arguments = SceneController.GetSceneArguments();
		if (arguments != null && (arguments["show"] as string) == "map")
		{
			ShowMap((int)arguments["level_to_show"], (bool)arguments["open_new_level"], (MapMenu.ShowReason)arguments["show_reason"]);
		}
		else
		{
			ShowMainMenu();
		}

		if (dataManager.appUpdateRequried)
		{
			ShowAppUpdatePopup(true);
		}
		else if (dataManager.appUpdateRecommended)
		{
			ShowAppUpdatePopup(false);
		}

		if (gsManager.IsScreenLocked())
		{
			OnScreenLock();
		}
	}

	public void ShowMainMenu()
	{
		mapMenu.gameObject.SetActive(false);
		dashboard.Hide();

		mainMenu.gameObject.SetActive(true);
		mainMenu.Init(this);
	}

	public void ShowMap(int levelToShow, bool allowPopupAtStart, MapMenu.ShowReason showReason)
	{
		mainMenu.gameObject.SetActive(false);

		mapMenu.gameObject.SetActive(true);
		dashboard.Show();
		mapMenu.ShowMap(levelToShow, allowPopupAtStart, showReason);
	}

	#region Popups

	private void ShowAppUpdatePopup(bool isMajorUpdate)
	{
		if (appUpdatePopup != null || (!isMajorUpdate && appUpdateRecommendationShown))
		{
			return;
		}

		appUpdateRecommendationShown |= !isMajorUpdate;

		appUpdatePopup = PopupManager.CreateAppUpdate(isMajorUpdate);
		appUpdatePopup.Show(true, true);
	}

	private void OnAppUpdateRequired()
	{
		ShowAppUpdatePopup(true);
	}

	private void OnAppUpdateRecommended()
	{
		ShowAppUpdatePopup(false);
	}

	private void OnUserDataSaveFailed()
	{
		if (saveFailedPopup != null)
		{
			return;
		}

		saveFailedPopup = PopupManager.CreateUserDataSaveFailed();
		saveFailedPopup.Show(true, true);
	}

	#endregion

	#region Screen Lock

	private void OnScreenLock()
	{
		if (waitIndicator != null)
		{
			return;
		}

		waitIndicator = ((GameObject)Instantiate(waitIndicatorPrefab)).GetComponent<WaitIndicator>();
		waitIndicator.Init(gameObject);
		waitIndicator.Show();
	}

	private void OnScreenUnlock()
	{
		if (waitIndicator == null)
		{
			return;
		}

		// The indicator destroys itself once it has faded out.
		waitIndicator.Hide();
		waitIndicator = null;
	}

	#endregion

	#region Events

	private void OnEnable()
	{
		EventManager.OnAppUpdateRequired += OnAppUpdateRequired;
		EventManager.OnAppUpdateRecommended += OnAppUpdateRecommended;
		EventManager.OnUserDataSaveFailed += OnUserDataSaveFailed;

		GSEventManager.OnScreenLock += OnScreenLock;
		GSEventManager.OnScreenUnlock += OnScreenUnlock;
	}

	private void OnDisable()
	{
		UnsubscribeEvents();
	}

	private void OnDestroy()
	{
		UnsubscribeEvents();
	}

	private void UnsubscribeEvents()
	{
		EventManager.OnAppUpdateRequired -= OnAppUpdateRequired;
		EventManager.OnAppUpdateRecommended -= OnAppUpdateRecommended;
		EventManager.OnUserDataSaveFailed -= OnUserDataSaveFailed;

		GSEventManager.OnScreenLock -= OnScreenLock;
		GSEventManager.OnScreenUnlock -= OnScreenUnlock;
	}

	#endregion
}
