/*
 * Drives a settings popup with two pages. The main page holds sound, music, quality, language,
 * achievements and info buttons plus a Facebook connect or disconnect button. The info page holds
 * contact, notification, about and back buttons. Init takes a snapshot of the current settings and
 * shows the main page. Button presses arrive through On_ButtonUp, which dispatches on each
 * button's buttonName and applies the setting at once. While the content is enabled,
 * GSEventManager and EventManager events keep the Facebook button, user label and localized texts
 * current. On exit, OnExitScreen compares the live settings with the Init snapshot and logs
 * analytics only for those that changed.
 */
using UnityEngine;

public class SettingsPopupContent : PopupContent
{
    [Header("Main Containers")]

    public GameObject mainSettigns;
    public GameObject infoSettings;

    [Header("Button Containers")]

    public Transform soundButtonContainer;
    public Transform musicButtonContainer;
    public Transform qualityButtonContainer;
    public Transform batterySaveButtonContainer;
    public Transform languageButtonContainer;
    public Transform achievementButtonContainer;
    public Transform restoreButtonContainer;
    public Transform infoButtonContainer;
    public Transform contactButtonContainer;
    public Transform notificationButtonContainer;
    public Transform aboutButtonContainer;

    [Header("Buttons")]

    public CircleButton buttonSound;
    public CircleButton buttonMusic;
    public CircleButton buttonQuality;
    public CircleButton buttonBatterySaveMode;
    public CircleButton buttonLangugage;
    public CircleButton buttonAchievements;
    public CircleButton buttonRestore;
    public CircleButton buttonInfo;
    public CircleButton buttonContact;
    public CircleButton buttonNotification;
    public CircleButton buttonAbout;
    public FacebookButton buttonFacebook;
    public StandardButton buttonBack;

    [Header("Labels")]

    public TMPro.TextMeshPro labelSound;
    public TMPro.TextMeshPro labelMusic;
    public TMPro.TextMeshPro labelQuality;
    public TMPro.TextMeshPro labelBatterySaveMode;
    public TMPro.TextMeshPro labelLanguage;
    public TMPro.TextMeshPro labelAchievements;
    public TMPro.TextMeshPro labelRestore;
    public TMPro.TextMeshPro labelInfo;
    public TMPro.TextMeshPro labelConcact;
    public TMPro.TextMeshPro labelNotification;
    public TMPro.TextMeshPro labelAbout;
    public TextMesh labelUserID;

    [Header("Others")]

    public Transform settingsConatiner;

    // Privates

    private DataManager dataManager;
    private GSManager gsManager;

    /// <summary>
    /// Values captured in Init. OnExitScreen compares against them, so analytics record only
    /// settings that differ when the popup leaves the screen, not every intermediate toggle.
    /// </summary>
    private bool initialSoundSet;
    private bool initialMusicSet;
    private bool initialNotificationSet;
    private string initialLangCodeSet;
    private QualityManager.QualityPreset initialQualityPresetSet;

    // Functions

    public void Init(string refererInfo)
    {
        // dataManager and gsManager are assigned only here, and ShowMainSettings,
        // UpdateFacebookButton, OnExitScreen and the button handlers all dereference them, so Init
        // must run before the popup is used.
        dataManager = DataManager.Instance;
        gsManager = GSManager.Instance;

        // The snapshot is taken before any button can change a setting. Toggling sound off and
        // then on again leaves isSoundEnabled equal to initialSoundSet, so OnExitScreen logs
        // nothing for it.
        initialSoundSet = dataManager.isSoundEnabled;
        initialMusicSet = dataManager.isMusicEnabled;
        initialNotificationSet = dataManager.isReminderNotificationsEnabled;
        initialLangCodeSet = I2.Loc.LocalizationManager.CurrentLanguageCode;
        initialQualityPresetSet = QualityManager.selectedQualityPreset;

        // The label stays hidden until OnEnterScreen, and UpdateUserLabel skips an inactive label,
        // so no version text is built during setup.
        labelUserID.gameObject.SetActive(false);

        // ShowMainSettings also fills the main-page labels, so with the title set next the popup
        // opens fully localized.
        ShowMainSettings();
        UpdatePopupTitle();

        // Example: a refererInfo of "MainMenu" logs "UI:Settings:Open:MainMenu".
        AnalyticsManager.LogEvent("UI:Settings:Open:" + refererInfo);
    }

    /// <summary>
    /// Shows the main page, hides the info page and pushes the live quality preset, sound and music
    /// flags and language code into their buttons. The Back button also reaches this method, which
    /// is why the values are re-read here rather than taken from the Init snapshot.
    /// </summary>
    private void ShowMainSettings()
    {
        mainSettigns.SetActive(true);
        infoSettings.SetActive(false);

        QualityManager.QualityPreset qualityPreset = QualityManager.selectedQualityPreset;

        // On this page the battery-save and restore rows are hidden and the quality row is shown.
        batterySaveButtonContainer.gameObject.SetActive(false);
        restoreButtonContainer.gameObject.SetActive(false);
        qualityButtonContainer.gameObject.SetActive(true);

        // The quality button is keyed by enum name, so QualityPreset.High selects the item "High".
        // QualityButtonPressed passes the chosen item name back to QualityManager.SetQuality, so
        // the button's item names must match the enum names.
        buttonQuality.SetSelectedItem(qualityPreset.ToString());
        buttonSound.isOn = dataManager.isSoundEnabled;
        buttonMusic.isOn = dataManager.isMusicEnabled;
        // Language items are keyed by language code. On_ButtonUp reads the same string back from
        // currentItemName and hands it to ChangeLanguage.
        buttonLangugage.SetSelectedItem(I2.Loc.LocalizationManager.CurrentLanguageCode);

        if (batterySaveButtonContainer.gameObject.activeSelf) {
            Vector3 pos;

            pos = soundButtonContainer.localPosition;
            pos.x = -1.5f;
            soundButtonContainer.localPosition = pos;
            soundButtonContainer.localScale = new Vector3(0.9f, 0.9f, 1.0f);

            pos = musicButtonContainer.localPosition;
            pos.x = 0.0f;
            musicButtonContainer.localPosition = pos;
            musicButtonContainer.localScale = new Vector3(0.9f, 0.9f, 1.0f);

            pos = languageButtonContainer.localPosition;
            pos.y += 0.125f;
            languageButtonContainer.localPosition = pos;

            pos = achievementButtonContainer.localPosition;
            pos.y += 0.125f;
            achievementButtonContainer.localPosition = pos;

            pos = restoreButtonContainer.localPosition;
            pos.y += 0.125f;
            restoreButtonContainer.localPosition = pos;

            pos = infoButtonContainer.localPosition;
            pos.y += 0.125f;
            infoButtonContainer.localPosition = pos;
        }

        // Besides setting the Facebook button's mode, this moves the settings container depending
        // on whether that button is shown.
        UpdateFacebookButton();
        UpdateMainSettingsTexts();
    }

    /// <summary>
    /// Called from Init and again from OnLanguageChanged, so the title follows the active language.
    /// </summary>
    private void UpdatePopupTitle()
    {
        popup.titleText = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/TITLE");
    }

    /// <summary>
    /// Covers only the main-page labels; ShowInfoSettings sets the info-page labels each time that
    /// page opens.
    /// </summary>
    private void UpdateMainSettingsTexts()
    {
        labelSound.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/SOUND");
        labelMusic.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/MUSIC");
        labelLanguage.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/LANGUAGE");
        labelAchievements.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/ACHIEVEMENTS");
        labelInfo.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/INFO");

        labelQuality.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/QUALITY");
    }

    /// <summary>
    /// Swaps to the info page and refreshes its notification toggle and labels on every opening, so
    /// a language picked on the main page shows here too.
    /// </summary>
    private void ShowInfoSettings()
    {
        mainSettigns.SetActive(false);
        infoSettings.SetActive(true);

        buttonNotification.isOn = dataManager.isReminderNotificationsEnabled;
        labelConcact.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/CONTACT_US");
        labelAbout.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/ABOUT");
        labelNotification.text = I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/REMINDER_NOTIFICATIONS");
        buttonBack.text = I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/BACK");
    }

    /// <summary>
    /// Fills the label only while it is visible. OnEnterScreen activates the label before calling
    /// this method, and Init and OnWillExitScreen hide it, so updates from OnUserChanged are
    /// skipped while the popup is off screen.
    /// </summary>
    private void UpdateUserLabel()
    {
        if (!labelUserID.gameObject.activeSelf) {
            return;
        }

        // Produces two lines. Example: version "1.2", build "34", settings version 5 and level
        // data version 6 give "version 1.2.34 (5,6)", followed by the current player id on the
        // next line.
        labelUserID.text = "version " + BundleInfo.version + "." + BundleInfo.buildNumber + " (" + dataManager.settingsVersion + "," + dataManager.levelDataVersion + ")" + System.Environment.NewLine + dataManager.currentPlayerId;
    }

    // Events

    private void On_ButtonUp(Button button) {
        // Dispatch uses the buttonName string, so names set on the buttons must match these
        // literals exactly; any other name is ignored. Sound, Music and Notifications flip the
        // stored flag directly, and their analytics wait for OnExitScreen.
        if (button == null) {
            return;
        }

        string buttonName = button.buttonName;
        if (buttonName == "Sound") {
            dataManager.isSoundEnabled = !dataManager.isSoundEnabled;
        }
        else if (buttonName == "Music") {
            dataManager.isMusicEnabled = !dataManager.isMusicEnabled;
        }
        else if (buttonName == "Language") {
            // The cast requires the Language button to be a CircleButton; its selected item name
            // is the language code.
            string languageCode = ((CircleButton)button).currentItemName;
            ChangeLanguage(languageCode);
        }
        else if (buttonName == "Achievements") {
            AchievementManager.ShowAchievementsViewController();
            AnalyticsManager.LogEvent("UI:Settings:Achievements");
        }
        else if (buttonName == "Restore") {
            RestorePurchases();

            AnalyticsManager.LogEvent("UI:Settings:Restore Purchases");
        }
        else if (buttonName == "Info") {
            ShowInfoSettings();
        }
        else if (buttonName == "Contact") {
            ContactUs();
            AnalyticsManager.LogEvent("UI:Settings:FAQ");
        }
        else if (buttonName == "Notifications") {
            ChangeNotificationsStatus();
        }
        else if (buttonName == "About") {
            Popup popup = PopupManager.CreateAbout();
            popup.Show(true);

            AnalyticsManager.LogEvent("UI:Settings:About");
        }
        else if (buttonName == "Back") {
            // Back returns to the main page, which re-reads every live value.
            ShowMainSettings();
        }
        else if (buttonName == "Facebook") {
            // Uses the same three-way test as UpdateFacebookButton: log out when logged in and
            // logout is possible, log in when logged out and login is possible, otherwise do
            // nothing. The button is relabelled when GSEventManager reports the status change.
            if (gsManager.IsFacebookLoggedIn() && gsManager.IsFacebookLogoutPossible()) {
                gsManager.UserPressedFacebookLogOutButton();
                AnalyticsManager.LogEvent("Social:Facebook:Disconnect:Settings");
            }
            else if (!gsManager.IsFacebookLoggedIn() && gsManager.IsFacebookLoginPossible()) {
                gsManager.UserPressedFacebookLogInButton();
                AnalyticsManager.LogEvent("Social:Facebook:Connect:Settings");
            }
        }
        else if (buttonName == "Quality") {
            QualityButtonPressed();
        }
        else if (buttonName == "BatterySave") {
            BatterySaveButtonPressed();
        }
    }

    /// <summary>
    /// Sets the active localization language and announces it through EventManager. gsManager
    /// learns the new code only in OnExitScreen, and only if it differs from the code captured at
    /// Init.
    /// </summary>
    private void ChangeLanguage(string languageCode)
    {
        I2.Loc.LocalizationManager.CurrentLanguageCode = languageCode;

        EventManager.LanguageChanged();
    }

    private void OnFacebookStatusChange(bool status)
    {
        UpdateFacebookButton();
    }

    /// <summary>
    /// The button shows as disconnect when logged in and logout is possible, as connect when logged
    /// out and login is possible, and is hidden otherwise. The settings container then sits at
    /// local y -0.12 when the button is shown and -0.64 when it is hidden; its x and z are kept.
    /// </summary>
    private void UpdateFacebookButton()
    {
        bool enableFacebookButton = true;

        if (gsManager.IsFacebookLoggedIn() && gsManager.IsFacebookLogoutPossible()) {
            buttonFacebook.gameObject.SetActive(true);
            buttonFacebook.SetAsDisconnectButton();
        }
        else if (!gsManager.IsFacebookLoggedIn() && gsManager.IsFacebookLoginPossible()) {
            buttonFacebook.gameObject.SetActive(true);
            buttonFacebook.SetAsConnectButton();
        } else {
            buttonFacebook.gameObject.SetActive(false);
            enableFacebookButton = false;
        }

        Vector3 settingsContentPosition = settingsConatiner.localPosition;
        settingsContentPosition.y = enableFacebookButton ? -0.12f : -0.64f;
        settingsConatiner.localPosition = settingsContentPosition;
    }

    /// <summary>
    /// Opens the device mail composer. The subject identifies the player and build, for example
    /// "Inquiry [playerId][1.2.34 - (5,6)]". The body leaves room for the user's text above the
    /// appended details.
    /// </summary>
    private void ContactUs()
    {
        string emailTo = "support@game.example";
        string subject = string.Format("Inquiry [{0}][{1}.{2} - ({3},{4})]", dataManager.currentPlayerId, BundleInfo.version, BundleInfo.buildNumber, dataManager.settingsVersion, dataManager.levelDataVersion);
        string body = "<br><br>Please describe your issue above this line.";

        // Player ids and the last error code are appended only when their strings are non-empty,
        // each after an HTML line break.
        string playerIds = dataManager.GetAllPlayerIds();
        if (!string.IsNullOrEmpty(playerIds)) {
            body += "<br>" + playerIds;
        }

        string lastErrorCode = gsManager.gsLastErrorCode.ToString();
        if (!string.IsNullOrEmpty(lastErrorCode)) {
            body += "<br> Last Error Code: " + lastErrorCode;
        }

        Prime31.EtceteraAndroid.showEmailComposer(emailTo, subject, body, true);
        AnalyticsManager.LogEvent("UI:Settings:Contact Us");
    }

    /// <summary>
    /// Applies the preset the button now shows, by name, and shows a localized reminder popup when
    /// High is chosen. The analytics event for the change waits for OnExitScreen.
    /// </summary>
    private void QualityButtonPressed()
    {
        string selectedItemName = buttonQuality.currentItemName;
        QualityManager.SetQuality(selectedItemName);

        if (selectedItemName == QualityManager.QualityPreset.High.ToString()) {
            ShowTextInfoPopup(null, I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/QUALITY/ANDROID_HIGH/REMINDER_TITLE"), I2.Loc.LocalizationManager.GetTermTranslation("SETTINGS/QUALITY/ANDROID_HIGH/REMINDER_TEXT"), I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK"));
        }
    }

    /// <summary>
    /// Battery save counts as on only when the selected item name equals the string
    /// Ixtefen.Utils.ConvertToString returns for true; any other name means off.
    /// </summary>
    private void BatterySaveButtonPressed()
    {
        bool batterySave = buttonBatterySaveMode.currentItemName == Ixtefen.Utils.ConvertToString(true);
        QualityManager.SetBatterySaveMode(batterySave, true);
    }

    private void ChangeNotificationsStatus()
    {
        dataManager.isReminderNotificationsEnabled = !dataManager.isReminderNotificationsEnabled;
    }

    private void RestorePurchases()
    {

    }

    private void OnUserChanged(string playerId, UserData userData)
    {
        UpdateUserLabel();
    }

    /// <summary>
    /// Refreshes the title, the main-page labels and the Facebook button when a language change is
    /// announced.
    /// </summary>
    private void OnLanguageChanged()
    {
        UpdatePopupTitle();
        UpdateMainSettingsTexts();
        UpdateFacebookButton();
    }

    private void ShowTextInfoPopup(string popupTitle, string textTitle, string text, string buttonText)
    {
        Popup popup = PopupManager.CreateTextInfo(popupTitle, textTitle, text, buttonText);
        popup.Show(true);
    }

    // PopupContent Methods

    override public void OnButtonStatusChanged(bool enabled)
    {
        // Locks or unlocks every button field of both pages together, including hidden rows, so
        // input state is the same whichever page is showing.
        buttonSound.isActive = enabled;
        buttonMusic.isActive = enabled;
        buttonLangugage.isActive = enabled;
        buttonAchievements.isActive = enabled;
        buttonContact.isActive = enabled;
        buttonInfo.isActive = enabled;

        buttonQuality.isActive = enabled;
        buttonBatterySaveMode.isActive = enabled;

        buttonAbout.isActive = enabled;
        buttonContact.isActive = enabled;
        buttonNotification.isActive = enabled;
        buttonRestore.isActive = enabled;
        buttonFacebook.isActive = enabled;
        buttonBack.isActive = enabled;
    }

    override public void OnEnterScreen()
    {
        base.OnEnterScreen();
        // The version and player label is shown only while the popup is on screen. It is activated
        // before UpdateUserLabel because that method skips an inactive label.
        labelUserID.gameObject.SetActive(true);
        UpdateUserLabel();
    }

    override public void OnWillExitScreen()
    {
        base.OnWillExitScreen();
        labelUserID.gameObject.SetActive(false);
    }

    override public void OnExitScreen()
    {
        // Each setting is compared with its Init snapshot, and an event is logged only on a
        // difference. For example, sound off at Init and on now logs "UI:Settings:Sound:" followed
        // by ConvertToString of true.
        base.OnExitScreen();
        bool currentSoundStatus = dataManager.isSoundEnabled;
        if (initialSoundSet != currentSoundStatus) {
            AnalyticsManager.LogEvent("UI:Settings:Sound:" + Ixtefen.Utils.ConvertToString(currentSoundStatus));
        }

        bool currentMusicSetStatus = dataManager.isMusicEnabled;
        if (initialMusicSet != currentMusicSetStatus) {
            AnalyticsManager.LogEvent("UI:Settings:Music:" + Ixtefen.Utils.ConvertToString(currentMusicSetStatus));
        }

        bool currentNotificationsStatus = dataManager.isReminderNotificationsEnabled;
        if (initialNotificationSet != currentNotificationsStatus) {
            AnalyticsManager.LogEvent("UI:Settings:Notifications:" + Ixtefen.Utils.ConvertToString(currentNotificationsStatus));
        }

        string currentLangCode = I2.Loc.LocalizationManager.CurrentLanguageCode;
        if (initialLangCodeSet != currentLangCode) {
            AnalyticsManager.LogEvent("UI:Settings:Language:" + currentLangCode);
            // Language is the only setting also sent to gsManager. It is sent once per visit, with
            // the final code rather than each intermediate pick.
            gsManager.ChangeLanguageCode(currentLangCode);
        }

        QualityManager.QualityPreset currentQualityPreset = QualityManager.selectedQualityPreset;
        if (initialQualityPresetSet != currentQualityPreset) {
            AnalyticsManager.LogEvent("UI:Settings:Quality:" + currentQualityPreset.ToString());
        }
    }

    override public void OnCloseButtonPressed()
    {
        base.OnCloseButtonPressed();
        AnalyticsManager.LogEvent("UI:Settings:Close");
    }

    // Event Handlers

    private void OnEnable()
    {
        // Handlers stay attached while the component is enabled. OnDisable and OnDestroy both
        // remove them, and removing a delegate that is not attached is a no-op in C#, so the
        // repeated removal does nothing harmful.
        GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged += OnFacebookStatusChange;
        EventManager.OnUserChanged += OnUserChanged;
        EventManager.OnLanguageChanged += OnLanguageChanged;
    }

    private void OnDisable()
    {
        UnregisterEvents();
    }

    private void OnDestroy()
    {
        UnregisterEvents();
    }

    private void UnregisterEvents()
    {
        GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
        GSEventManager.OnFacebookLoginPossibleChanged -= OnFacebookStatusChange;
        EventManager.OnUserChanged -= OnUserChanged;
        EventManager.OnLanguageChanged -= OnLanguageChanged;
    }
}
