/*
 * Drives the home menu. Init receives the owning MenuController, fits the rock and side plants to
 * the screen width, applies particle quality, places the corner buttons and sets the Play label.
 * Each frame, smoothed accelerometer tilt pans the parallax layers while input is enabled. Button
 * presses arrive by name through On_ButtonUp. Static events, subscribed in OnEnable and removed on
 * disable or destroy, toggle input, the Facebook button, quality and texts.
 */
using miraTo;
using Holoville.HOTween;
using I2.Loc;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	private MenuController menuController;
	private GSManager gsManager;
	/// <summary>
	/// Filtered horizontal acceleration carried from frame to frame by Update; starts at 0.
	/// </summary>
	private float ax;
	/// <summary>
	/// Two separate reasons to block input; input comes back only when both are false (see
	/// OnPopupLayerInvisible and ScreenUnlock).
	/// </summary>
	private bool isPopupLayerVisible = false;
	private bool isScreenLocked = false;
	/// <summary>
	/// Running show or hide scale sequence for the Facebook button, or null; it is killed before a
	/// new one starts so two sequences never drive localScale at once.
	/// </summary>
	private Sequence facebookBtnSeq;

	[Header("Parallax Layers")]
	public ParallaxLayer[] parallaxes;

	[Header("Linked Objects")]
	public StandardButton btnPlay;
	public FacebookButton btnFacebook;
	public Button btnSettings;
	public Button btnGooglePlay;
	public Transform frontfPlantLeft;
	public Transform frontfPlantRight;
	public Transform plantsOnRock;
	public Transform bigRock;
	public ParticleSystem particleFog;
	public ParticleSystem particleLeafsRear;
	public ParticleSystem particleLeafsMid;
	public ParticleSystem particleLeafsFront;
	public ParticleSystem particleEmberRear;
	public ParticleSystem particleEmberFront;
	

	[Header("Settings")]
	public float accelerationLimit = 0.5f;
	public float accelerometerFilteringFactor = 0.3f;
	
	
	
	private bool inputEnabled = true;
	/// <summary>
	/// Starts true so the HideFacebookButton call in Init is not skipped by its early return.
	/// </summary>
	private bool facebookButtonVisible = true;
	
	
	private void Awake()
	{
		gsManager = GSManager.Instance;
	}
	
	
	
	public void Init(MenuController aMenuController)
	{
		menuController = aMenuController;
		
		InitScene();
		
		if (gsManager.IsFacebookLoggedIn() || !gsManager.IsFacebookLoginPossible())
		{
			HideFacebookButton(false);
		}
	}
	
	private void InitScene()
	{
		Vector3 moveTo;
		
		float width = Device.orthoScreenWidth;
		float halfWidth = width * 0.5f;
		
		Sprite sprite = bigRock.GetComponent<SpriteRenderer>().sprite;
		float rockWidth = sprite.bounds.size.x;
		
		// The rock, and the plants on it by the same factor, are scaled up to span the screen; a
		// rock already wider is left alone. Example: screen width 10, rock width 8 gives factor
		// 1.25.
		if (rockWidth < width)
		{
			float factor = width / rockWidth;
			bigRock.localScale = new Vector3(factor, factor, 1f);
			plantsOnRock.localScale = new Vector3(factor, factor, 1f);
		}
		
		// Plants sit 0.4 beyond each screen edge but never nearer the centre than 3.8: half width
		// 3 gives 3.8, half width 5 gives 5.4.
		float plantX = Mathf.Max(halfWidth + 0.4f, 3.8f);
		
		moveTo = frontfPlantLeft.position;
		moveTo.x = -plantX;
		frontfPlantLeft.position = moveTo;
		
		moveTo = frontfPlantRight.position;
		moveTo.x = plantX;
		frontfPlantRight.position = moveTo;
		
		SetQuality(QualityManager.qualitySettings);
		btnFacebook.SetAsConnectButton();
		
		UpdateButtons();
		UpdateTexts();
	}

	private void UpdateButtons()
	{
		// Distance from centre to the inner edge of the side margin; settings is right-aligned to
		// it and Google Play left-aligned to its mirror, each offset by half its own width.
		float margin = Device.orthoScreenWidth * 0.5f - Config.uiContentMargin;
		
		
		Vector3 pos;
		pos = btnSettings.transform.position;
		pos.x = margin - btnSettings.size.x * 0.5f;
		btnSettings.transform.position = pos;
		
		pos = btnGooglePlay.transform.position;
		pos.x = -margin + btnGooglePlay.size.x * 0.5f;
		btnGooglePlay.transform.position = pos;
		
		// The Google Play button shows only while not authenticated; OnGameServiceLoggedIn reruns
		// this method to update it.
		btnGooglePlay.gameObject.SetActive(!AchievementManager.IsAuthenticated());
	}
	
	private void UpdateTexts()
	{
		btnPlay.text = LocalizationManager.GetTermTranslation("BUTTON/PLAY");
	}
	
	private void Update()
	{
		if (inputEnabled)
		{
			float oldAx = ax;
			// Exponential smoothing: with factor 0.3, previous ax 0 and tilt 0.8 clamped to 0.5,
			// the new ax is 0.15. Layers pan only when the value changes, by ax divided by the
			// limit (0.15 / 0.5 = 0.3), so full tilt maps to ±1.
			ax = Mathf.Clamp(Input.acceleration.x, -accelerationLimit, accelerationLimit)
				* accelerometerFilteringFactor + (1f - accelerometerFilteringFactor) * ax;
			
			if (oldAx != ax)
			{
				float adjustedAx = ax / accelerationLimit;
				foreach (ParallaxLayer layer in parallaxes)
				{
					layer.Pan(adjustedAx, 0f);
				}
			}
		}
	}
	
	/// <summary>
	/// Dispatches on the buttonName string; names other than the four listed are ignored.
	/// </summary>
	private void On_ButtonUp(Button button)
	{		
		string btnName = button.buttonName;
		if (btnName == "Play")
		{
			PlayGame();
		}
		else if (btnName == "Settings")
		{
			ShowSettings();
		}
		else if (btnName == "Facebook")
		{
			LoginFacebook();
		}
		else if (btnName == "GooglePlay")
		{
			LoginGooglePlay();
		}
	}
	
	/// <summary>
	/// Repeat calls return early; otherwise isActive is set on all four buttons together.
	/// </summary>
	private void SetInputEnabled(bool enabled)
	{
		if (inputEnabled == enabled)
		{
			return;
		}
		inputEnabled = enabled;
		
		btnPlay.isActive = enabled;
		btnSettings.isActive = enabled;
		btnFacebook.isActive = enabled;
		btnGooglePlay.isActive = enabled;
	}
	
	private void PlayGame()
	{
	    DataManager.Instance.CheckAndUpdateGameData();
        
        menuController.ShowMap(-1, false, MapMenu.ShowReason.PlayerStartsGame);
        
        AnalyticsManager.LogEvent("UI:Home:Play");
	}
	
	private void ShowSettings()
	{
		Popup popup = PopupManager.CreateSettings("Home");
		popup.Show(true, true);
	}
	
	private void LoginFacebook()
	{
		gsManager.UserPressedFacebookLogInButton();
		AnalyticsManager.LogEvent("Social:Facebook:Connect:Home");
	}
	
	private void LoginGooglePlay()
	{
		AchievementManager.GooglePlayLogin();
		AnalyticsManager.LogEvent("Social:GooglePlay:Connect:Home");
	}
	
	/// <summary>
	/// Returns at once if already visible. With animation the button grows from zero to 1.2, then
	/// settles at 1, over 0.25 s each; without it the scale is set to one directly.
	/// </summary>
	private void ShowFacebookButton(bool withAnimation = true)
	{
		if (facebookButtonVisible)
		{
			return;
		}
		
		facebookButtonVisible = true;
		btnFacebook.isActive = true;
		btnFacebook.gameObject.SetActive(true);
		
		if (facebookBtnSeq != null)
		{
			HOTween.Kill(facebookBtnSeq);
			facebookBtnSeq = null;
		}
		
		Transform tf = btnFacebook.transform;
		if (withAnimation)
		{
			tf.localScale = Vector3.zero;
			Tweener tween01 = HOTween.To (tf, 0.25f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1f)).Ease(EaseType.EaseInOutSine));
			Tweener tween02 = HOTween.To (tf, 0.25f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseInOutSine));
			facebookBtnSeq = new Sequence(new SequenceParms().OnComplete(OnFacebookShowAnimDidFinish));
			facebookBtnSeq.Append(tween01);
			facebookBtnSeq.Append(tween02);
			facebookBtnSeq.Play();
		}
		else
		{
			tf.localScale = Vector3.one;
		}
	}
	
	private void OnFacebookShowAnimDidFinish()
	{
		facebookBtnSeq = null;
	}
	
	/// <summary>
	/// Mirror of ShowFacebookButton: the button is made inactive as the shrink starts, and the
	/// object is deactivated only when the sequence completes in OnFacebookHideAnimDidFinish;
	/// without animation it is deactivated at once.
	/// </summary>
	private void HideFacebookButton(bool withAnimation = true)
	{
		if (!facebookButtonVisible)
		{
			return;
		}
		
		facebookButtonVisible = false;
		
		if (facebookBtnSeq != null)
		{
			HOTween.Kill(facebookBtnSeq);
			facebookBtnSeq = null;
		}
		
		if (withAnimation)
		{
			btnFacebook.isActive = false;
			Transform tf = btnFacebook.transform;
			Tweener tween01 = HOTween.To (tf, 0.25f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1f)).Ease(EaseType.EaseInOutSine));
			Tweener tween02 = HOTween.To (tf, 0.25f, new TweenParms().Prop("localScale", new Vector3(0f, 0f, 0f)).Ease(EaseType.EaseInOutSine));
			facebookBtnSeq = new Sequence(new SequenceParms().OnComplete(OnFacebookHideAnimDidFinish));
			facebookBtnSeq.Append(tween01);
			facebookBtnSeq.Append(tween02);
			facebookBtnSeq.Play();
		}
		else
		{
			btnFacebook.gameObject.SetActive(false);
		}
	}
	
	private void OnFacebookHideAnimDidFinish()
	{
		facebookBtnSeq = null;
		btnFacebook.gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// The passed status is ignored; login state and login possibility are read again, so one
	/// handler serves both Facebook events. The button shows only when not logged in and login is
	/// possible.
	/// </summary>
	private void OnFacebookStatusChange(bool status)
	{
		if (!gsManager.IsFacebookLoggedIn() && gsManager.IsFacebookLoginPossible())
		{
			ShowFacebookButton(true);
		}
		else
		{
			HideFacebookButton(true);
		}
	}
	
	private void OnPopupLayerVisible()
	{
		isPopupLayerVisible = true;
		SetInputEnabled(false);
	}
	
	private void OnPopupLayerInvisible()
	{
		// Input comes back only if the screen is not also locked.
		isPopupLayerVisible = false;
		
		if (!isScreenLocked)
		{
			SetInputEnabled(true);
		}
	}
	
	private void ScreenLock()
	{
		isScreenLocked = true;
		SetInputEnabled(false);
	}
	
	private void ScreenUnlock()
	{
		// Input comes back only if no popup layer is still visible.
		isScreenLocked = false;
		
		if (!isPopupLayerVisible)
		{
			SetInputEnabled(true);
		}
	}

	private void OnQualitySettingsChanged(QualityManager.QualityLevelSettings settings)
	{
		SetQuality(settings);
	}
	
	/// <summary>
	/// Only fog emission depends on quality: off for Low, rate 5 for Medium, 10 for High; any other
	/// level leaves the fog as it was.
	/// </summary>
	private void SetQuality(QualityManager.QualityLevelSettings qualitySettings)
	{
		QualityManager.QualityLevel particleQuality = qualitySettings.particleQuality;
		
		if (particleQuality == QualityManager.QualityLevel.Low)
		{
			particleFog.enableEmission = false;
		}
		else if (particleQuality == QualityManager.QualityLevel.Medium)
		{
			particleFog.enableEmission = true;
			particleFog.emissionRate = 5f;
		}
		else if (particleQuality == QualityManager.QualityLevel.High)
		{
			particleFog.enableEmission = true;
			particleFog.emissionRate = 10f;
		}
	}
	
    private void KillTweens()
	{
		if (facebookBtnSeq != null)
		{
			HOTween.Kill(facebookBtnSeq);
			facebookBtnSeq = null;
		}
	}
	
	private void OnLanguageChanged()
	{
		UpdateTexts();
	}
	
	private void OnPhysicalBackButtonPressed()
	{
		// The back press quits the application only when no popup layer is visible.
		if (!isPopupLayerVisible)
		{
			Application.Quit();
		}
	}
	
	private void OnGameServiceLoggedIn()
	{
		UpdateButtons();
	}
	
	private void OnEnable()
	{
		EventManager.OnPopupLayerVisible += OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible += OnPopupLayerInvisible;
		EventManager.OnQualitySettingsChanged += OnQualitySettingsChanged;
		EventManager.OnLanguageChanged += OnLanguageChanged;
		EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;
        
        GSEventManager.OnScreenLock += ScreenLock;
        GSEventManager.OnScreenUnlock += ScreenUnlock;
        GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
        
        AchievementManager.OnGameServiceLoggedIn += OnGameServiceLoggedIn;
	}

	private void OnDisable()
	{
		// Disable and destroy both kill the tween and unsubscribe; OnEnable subscribes again, so
		// re-enabling restores event handling.
		KillTweens();
		UnregisterEvents();
	}
	
    private void OnDestroy()
    {
    	KillTweens();
    	UnregisterEvents();
	}


    private void UnregisterEvents()
    {
		EventManager.OnPopupLayerVisible -= OnPopupLayerVisible;
		EventManager.OnPopupLayerInvisible -= OnPopupLayerInvisible;
		EventManager.OnQualitySettingsChanged -= OnQualitySettingsChanged;
		EventManager.OnLanguageChanged -= OnLanguageChanged;
		EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;
    	
    	
        GSEventManager.OnScreenLock -= ScreenLock;
        GSEventManager.OnScreenUnlock -= ScreenUnlock;
        GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
		
		AchievementManager.OnGameServiceLoggedIn -= OnGameServiceLoggedIn;
	}
}
