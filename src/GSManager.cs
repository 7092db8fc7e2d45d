/*
 * Connects the game to a GameSparks backend, Facebook login and Unity IAP through one
 * MonoBehaviour singleton. Each frame, LateUpdate picks one connection step in priority order:
 * authenticate (registering a guest username first if needed), hand one locally queued durable
 * request to the SDK, run the handshake, recover from a timeout by fetching game progress, or let
 * analytics send. Gameplay events go either through SendOrQueueDurableRequest, which sends at once
 * when ready or parks the request in user data, or through SendHardRequest, which allows a single
 * screen-locking request at a time. Purchases flow from the store callback to server receipt
 * verification, and receipts still unverified stay in user data for RetryReceipts.
 */
using Facebook.MiniJSON;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Facebook.Unity;
using Ixtefen;
using System.Linq;
using UnityEngine.Purchasing;
using System.Xml;
using GameSparks;

/// <summary>
/// Implementing IStoreListener makes Unity IAP call OnInitialized, OnInitializeFailed,
/// ProcessPurchase and OnPurchaseFailed on this object. Awake stores the instance in a static
/// field, so Instance is null until some Awake has run, and the most recently awakened component
/// replaces any earlier one.
/// </summary>
public class GSManager : MonoBehaviour, IStoreListener {

    private static GSManager _instance;

    /// <summary>
    /// Outcome passed to both hard-transaction callbacks. response is null when the request was
    /// never sent because readiness timed out. errorType starts as None or ResponseHasErrors and
    /// may be rewritten to ClientError by HardRequestFailedWithResponse.
    /// </summary>
    public struct HTResult {
        public LogEventResponse response;
        public GSErrorType errorType;

        public HTResult(LogEventResponse receivedResponse, GSErrorType anErrorType) {
            response = receivedResponse;
            errorType = anErrorType;
        }

        /// <summary>
        /// Formats the enum's numeric value with a leading hash sign. For example, ClientError (40)
        /// gives "#40".
        /// </summary>
        public string ErrorCodeString {
            get {
                return "#" + (int)errorType;
            }
        }

        /// <summary>
        /// Several error types share the same connection message, so the appended code is what
        /// tells them apart on screen. For example, ResponseHasErrors yields "Server returned an
        /// error. Please try again later. (Error #50)", while None yields an empty string with no
        /// suffix. Any value missing from the switch would produce only the suffix.
        /// </summary>
        public string ErrorMessage {
            get {
                string errorString = string.Empty;
                switch (errorType) {
                    case GSErrorType.None: errorString = string.Empty;
                        break;

                    case GSErrorType.GSNotAvailable: errorString = "Please check your internet connection and try again.";
                        break;

                    case GSErrorType.GSNotAuthenticated: errorString = "Could not authenticate, please try again later.";
                        break;

                    case GSErrorType.HandShakeNotComplete: errorString = "Please check your internet connection and try again.";  
                        break;

                    case GSErrorType.UserDataNull: errorString = "Unexpected error.";   
                        break;

                    case GSErrorType.DurableRequestQueueNotEmpty: errorString = "Please check your internet connection and try again.";  
                        break;

                    case GSErrorType.CurrentHardRequestNotEmpty: errorString = "Handling another request, please try again in a few seconds.";    
                        break;

                    case GSErrorType.NeedsToRecoverFromTimeout: errorString = "Please check your internet connection and try again."; 
                        break;

                    case GSErrorType.ClientError: errorString = "Request timeout, might be due to a very slow connection. Please try again."; 
                        break;

                    case GSErrorType.ResponseHasErrors: errorString = "Server returned an error. Please try again later.";   
                        break;
                }

                if (errorType == GSErrorType.None) {
                    return errorString;
                }

                return errorString + " (Error " + ErrorCodeString + ")";
            }
        }
    }

    /// <summary>
    /// One downloadable asset location for a special event, filled from the server reply in
    /// GetSpecialEventAssetURLs. version is narrowed from the reply's long value to int.
    /// </summary>
    public struct GSAssetURL {
        public string name;
        public string url;
        public int version;
    }

    /// <summary>
    /// The numeric values are shown to players through ErrorCodeString, so renumbering changes the
    /// displayed codes. When several conditions fail at once, the order of the checks in
    /// CanMakeHardRequests decides which value gets reported.
    /// </summary>
    public enum GSErrorType {
        None = 0,
        GSNotAvailable = 1,
        GSNotAuthenticated = 2,
        HandShakeNotComplete = 3,
        UserDataNull = 4,
        DurableRequestQueueNotEmpty = 10,
        CurrentHardRequestNotEmpty = 20,
        NeedsToRecoverFromTimeout = 30,
        ClientError = 40,
        ResponseHasErrors = 50
    }

    /// <summary>
    /// Signature shared by the success and failure callbacks of every hard-coin purchase.
    /// </summary>
    public delegate void HardTransactionCB(HTResult result);

    /// <summary>
    /// Written as a side effect of each CanMakeHardRequests call. WaitAndSendHardRequest reads it
    /// after a timed-out wait to tell the caller why the request never went out.
    /// </summary>
    public GSErrorType gsLastErrorCode;

    /// <summary>
    /// Guards UserNameAuthenticate against overlapping register or authenticate calls. Each
    /// response callback clears it. While it is true, purchases, account switching and Facebook
    /// login are refused.
    /// </summary>
    private bool isAuthenticating;

    /// <summary>
    /// Limits NotifyFirstAuthentication to a single GSAuthChange(true). The username-authentication
    /// response raises the same event on its own without consulting this flag.
    /// </summary>
    private bool firstAuthenticationHappened;
    /// <summary>
    /// One-time setup gate in Init. Later calls only swap the user data.
    /// </summary>
    private bool didInitOnce;

    /// <summary>
    /// State of the active player. The Can* helpers treat null as not ready, but GSDebugString,
    /// LevelFailed, ReceiptValidationSuccess and the hard-request paths read it directly, so they
    /// need Init to have supplied data first.
    /// </summary>
    private UserData _userData;
    /// <summary>
    /// Cached reference to the user data's analytics store. It is refreshed whenever Init swaps
    /// user data and is used by LateUpdate and the level analytics methods.
    /// </summary>
    private GSAnalyticsData _gsAnalyticsData;

    /// <summary>
    /// True from FBLogout until PollForFBLogoutFinish sees the SDK report logged out. Meanwhile it
    /// blocks login and makes IsFacebookLoggedIn report false.
    /// </summary>
    private bool fbIsLoggingOut;
    /// <summary>
    /// Remembers a login tap that came before the Facebook SDK finished initializing, so
    /// OnFacebookInitResult can carry it out.
    /// </summary>
    private bool fbLoginOnInit;

    public static GSManager Instance {
        get {
            return _instance;
        }
    }

    /// <summary>
    /// Backoff for draining the durable queue in LateUpdate. It grows by 30 seconds per errored
    /// send up to 300 and drops to zero on any success.
    /// </summary>
    private float delayStep;
    /// <summary>
    /// Count of outstanding operations that want the screen locked. Each retain is paired with a
    /// release on every outcome path of the operation that took it.
    /// </summary>
    private int screenLock;
    /// <summary>
    /// Number of distinct product ids with pending purchases. RetryReceipts does nothing while it
    /// is positive.
    /// </summary>
    private int numWaitingForIAPS;
    /// <summary>
    /// Pending purchases per product id. Each entry counts purchases still waiting for a store or
    /// server outcome and is removed once its count reaches zero.
    /// </summary>
    private Dictionary<string, int> waitingForIAPS = new Dictionary<string, int>(1);

    /// <summary>
    /// Both are set in OnInitialized. iapsInitialized requires both to be non-null, so purchases
    /// are refused before the store reports ready.
    /// </summary>
    private IStoreController storeController;
    private IExtensionProvider storeExtensionProvider;

    /// <summary>
    /// Ensures the deferred-purchase listener is registered only once, even if OnInitialized runs
    /// again.
    /// </summary>
    private bool alreadyInitializedIaps;

    private bool IsGSAvailable() {
        return GameSparks.Core.GS.Available;
    }

    private bool IsGSAuthenticated() {
        return GameSparks.Core.GS.Authenticated;
    }

    /// <summary>
    /// Fully ready means available, authenticated and handshaken. It reads
    /// _userData.handshakeComplete directly, so the Can* helpers check _userData for null before
    /// calling it.
    /// </summary>
    public bool IsGSCompletelyReady() {
        return GameSparks.Core.GS.Available && GameSparks.Core.GS.Authenticated && _userData.handshakeComplete;
    }

    /// <summary>
    /// Allows a progress fetch only when nothing else is in flight. Both the SDK's durable queue
    /// and the local queue must be empty, no hard request may be held, and no earlier fetch may
    /// still be running.
    /// </summary>
    private bool CanRequestGameProgress() {
        if (_userData != null && IsGSCompletelyReady() &&
            GameSparks.Core.GS.DurableQueueCount == 0 &&
            _userData.durableRequestQueue.Count() == 0 &&
            _userData.currentHardRequest == null &&
            !_userData.gettingGameProgress) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Like CanRequestGameProgress but without the gettingGameProgress flag. A running fetch still
    /// blocks retries because GetGameProgress also holds currentHardRequest.
    /// </summary>
    private bool CanRetryReceipts() {
        if (_userData != null && IsGSCompletelyReady() &&
            GameSparks.Core.GS.DurableQueueCount == 0 &&
            _userData.durableRequestQueue.Count() == 0 &&
            _userData.currentHardRequest == null) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Reports whether a hard request may go out now and records the reason in gsLastErrorCode
    /// either way. WaitAndSendHardRequest passes false because its own request already occupies
    /// currentHardRequest. Failure reasons are tested in a fixed order: with GameSparks unavailable
    /// and the local queue non-empty, the caller sees GSNotAvailable (1), not
    /// DurableRequestQueueNotEmpty (10).
    /// </summary>
    public bool CanMakeHardRequests(bool checkCurrentHardRequest) {
        if (_userData != null) {
            if (checkCurrentHardRequest && _userData.currentHardRequest != null) {
                gsLastErrorCode = GSErrorType.CurrentHardRequestNotEmpty;
                return false;
            }

            // Any pending timeout recovery also blocks hard requests. It is cleared only by a
            // successful handshake or by a matching game-progress reply.
            if (IsGSCompletelyReady() &&
                GameSparks.Core.GS.DurableQueueCount == 0 &&
                _userData.durableRequestQueue.Count() == 0 &&
                !_userData.needsToRecoverFromTimeOut) {
                gsLastErrorCode = GSErrorType.None;
                return true;
            }

            if (!GameSparks.Core.GS.Available) {
                gsLastErrorCode = GSErrorType.GSNotAvailable;
            } else if (!GameSparks.Core.GS.Authenticated) {
                gsLastErrorCode = GSErrorType.GSNotAuthenticated;
            } else if (!_userData.handshakeComplete) {
                gsLastErrorCode = GSErrorType.HandShakeNotComplete;
            } else if (GameSparks.Core.GS.DurableQueueCount > 0 || _userData.durableRequestQueue.Count() > 0) {
                gsLastErrorCode = GSErrorType.DurableRequestQueueNotEmpty;
            } else if (_userData.needsToRecoverFromTimeOut) {
                gsLastErrorCode = GSErrorType.NeedsToRecoverFromTimeout;
            }

            return false;
        } else {
            gsLastErrorCode = GSErrorType.UserDataNull;
            return false;
        }

    }

    /// <summary>
    /// Besides server readiness, purchases are refused while any receipt in user data is still
    /// unprocessed, while any hard request is held, and while username authentication runs. A stuck
    /// receipt therefore blocks new purchases until RetryReceipts or a validation reply clears it.
    /// </summary>
    public bool CanMakeIAP() {
        if (_userData != null && 
            iapsInitialized && 
            IsGSCompletelyReady() &&
            GameSparks.Core.GS.DurableQueueCount == 0 &&
            _userData.durableRequestQueue.Count() == 0 &&
            _userData.currentHardRequest == null &&
            !_userData.needsToRecoverFromTimeOut &&
            _userData.UnprocessedPurchaseCount() == 0 &&
            !isAuthenticating) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gate for Facebook login, which may switch the active player. It requires both queues empty,
    /// no hard request and no username authentication in progress.
    /// </summary>
    public bool CanSwitchAccounts() {
        if (_userData != null && IsGSCompletelyReady() &&
            GameSparks.Core.GS.DurableQueueCount == 0 &&
            _userData.durableRequestQueue.Count() == 0 &&
            _userData.currentHardRequest == null &&
            !isAuthenticating) {
            return true;
        }

        return false;
    }

    public void DebugButtonPressed() {

    }

    /// <summary>
    /// Diagnostic one-liner built from SDK and user-data state. It reads _userData without a null
    /// check, so call it only after Init.
    /// </summary>
    public string GSDebugString() {
        string stats = "GSAvailable: " + GameSparks.Core.GS.Available + ", GSAuthenticated: " + GameSparks.Core.GS.Authenticated + " HandShakeComplete: " + _userData.handshakeComplete;
        stats += ", Attempting handshake: " + _userData.attemptingHandShake + ", User data durable request queue count: " + _userData.durableRequestQueue.Count();
        stats += ", GSDurable count: " + GameSparks.Core.GS.DurableQueueCount + ", GSNonDurableCount: " + GameSparks.Core.GS.RequestQueueCount;
        stats += ", Needs to recover from timeout: " + _userData.needsToRecoverFromTimeOut;
        stats += "Current hard request: " + _userData.currentHardRequest;
        stats += "Num receipts: " + _userData.UnprocessedPurchaseCount();
        return stats;
    }

    /// <summary>
    /// Does nothing when email and gender equal the stored analytics values and each age bound is
    /// either absent or equal. Ages are compared as strings, so a stored "18" matches a minAge of
    /// 18. Otherwise each non-null field is saved locally and all of them go in one durable
    /// UpdateMiscData request, followed by a single Save. Any exception, including one from null
    /// user data, is logged and swallowed.
    /// </summary>
    public void BasicFBDataUpdated(SocialManager.BasicFBData fbData) {
        try {
            GSAnalyticsData gsAnalyticsData = _userData.gsAnalyticsData;

            if (fbData.email == gsAnalyticsData.GetString("email") &&
                (fbData.gender == gsAnalyticsData.GetString("gender")) &&
                (fbData.minAge == null || fbData.minAge.ToString() == gsAnalyticsData.GetString("minAge")) &&
                (fbData.maxAge == null || fbData.maxAge.ToString() == gsAnalyticsData.GetString("maxAge"))) {
                return;
            }

            // Only non-null fields are saved and added to the request. Ages are sent as numbers
            // but stored locally as strings.
            GSRequestData data = new GSRequestData();
            if (fbData.email != null) {
                gsAnalyticsData.SaveString("email", fbData.email, false);
                data.AddString("email", fbData.email);    
            }

            if (fbData.gender != null) {
                gsAnalyticsData.SaveString("gender", fbData.gender, false);
                data.AddString("gender", fbData.gender);    
            }

            if (fbData.minAge != null) {
                gsAnalyticsData.SaveString("minAge", fbData.minAge.ToString(), false);
                data.AddNumber("minAge", (long)fbData.minAge);  
            }

            if (fbData.maxAge != null) {
                gsAnalyticsData.SaveString("maxAge", fbData.maxAge.ToString(), false);
                data.AddNumber("maxAge", (long)fbData.maxAge);  
            }

            UpdateMiscData(data);

            gsAnalyticsData.Save();
        } catch (Exception e) {
            Debug.LogError("GSManager - BasicFBDataUpdated exception: " + e.Message);
        }
    }

    /// <summary>
    /// Resuming (status false) reports app activation to Facebook and clears local notifications.
    /// Pausing schedules them instead.
    /// </summary>
    void OnApplicationPause(bool status) {
        if (!status) {
            FBMessenger.AppEventActivateApp();
            NotificationManager.Instance.ClearLocalNotifications();
        } else {
            NotificationManager.Instance.AddLocalNofifications();
        }
    }

    /// <summary>
    /// Unity reports the Android back button as the Escape key, so this forwards it as a game-wide
    /// event.
    /// </summary>
    void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            EventManager.PhysicalBackButtonPressed();
        }
    }

    /// <summary>
    /// A scene load is one trigger for RetryReceipts, which applies its own throttling and
    /// readiness checks.
    /// </summary>
    public void OnLoadingScene() {
        RetryReceipts();
    }

    public UserData userData {
        get {
            return _userData;
        }
    }

    void Awake() {
        _instance = this;
    }

    /// <summary>
    /// Null user data is ignored entirely, including the one-time setup. The first non-null call
    /// hooks GameSparks availability, adds the GameSparksUnity component if missing, subscribes to
    /// Facebook profile updates, and starts Facebook, push registration and both purchasing
    /// systems. Any call with a different UserData object swaps it in, refreshes the analytics
    /// cache, runs its version checks, and starts username authentication if the backend is
    /// reachable but unauthenticated. Passing the same object again does nothing.
    /// </summary>
    public void Init(UserData userData) {
        if (userData == null) {
            return;   
        }

        if (!didInitOnce) {
            didInitOnce = true;

            SocialManager.Instance.Init();

            // Availability changes are routed to GameSparksAvailableChanged, which starts
            // authentication and flushes pending work.
            GameSparks.Core.GS.GameSparksAvailable = (bool available) => {
                GameSparksAvailableChanged(available);
            };

            if (!gameObject.GetComponent<GameSparksUnity>()) {
                gameObject.AddComponent<GameSparksUnity>();
            }

            Subscribe();
            
            FB.Init(OnFacebookInitResult, OnFacebookHideUnity);            
            NotificationManager.Instance.RegisterRemoteNotification();
            Unibiller.Init();
            // This object is the store listener, so the result arrives later in OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, ProductListBuilder.GetConfigurationBuilder());
        }

        // This is a reference comparison. DataManager.SwitchPlayer supplies a new object, which is
        // how an account switch reaches this branch.
        if (_userData != userData) {
            _userData = userData;
            _gsAnalyticsData = _userData.gsAnalyticsData;
            _userData.CheckVersionChanges();

            if (IsGSAvailable() && !IsGSAuthenticated()) {
                UserNameAuthenticate();
            }
        }   
    }

    /// <summary>
    /// Paired with UnSubscribe in OnDestroy, so a destroyed manager stops receiving Facebook
    /// profile updates.
    /// </summary>
    void Subscribe() { 
        GSEventManager.OnBasicFBInfoUpdated += BasicFBDataUpdated;        
    }

    void UnSubscribe() {        
        GSEventManager.OnBasicFBInfoUpdated -= BasicFBDataUpdated;
    }

    void OnDestroy() {
        UnSubscribe();
    }

    /// <summary>
    /// Branches on live availability and forwards the status argument only to listeners. On
    /// becoming available it either starts username authentication or, if already authenticated,
    /// raises the one-time auth event, and sends a pending push id once the handshake is also done.
    /// Facebook-login availability and the availability event are republished on every change,
    /// including loss of connection.
    /// </summary>
    void GameSparksAvailableChanged(bool status) {        
        if (IsGSAvailable()) {
            if (!IsGSAuthenticated()) {
                UserNameAuthenticate();
            } else {
                NotifyFirstAuthentication();
            }

            if (_userData != null && _userData.handshakeComplete) {
                AvailableAndHandshakeComplete();
            }
        }
        
        CheckFacebookLoginBecamePossible();
        GSEventManager.GSAvailableChanged(status);
    }

    /// <summary>
    /// Fires only on the first authenticated availability change. Later changes leave listeners
    /// uninformed unless the username-authentication path runs.
    /// </summary>
    void NotifyFirstAuthentication() {
        if (IsGSAuthenticated() && !firstAuthenticationHappened) {
            firstAuthenticationHappened = true;
            GSEventManager.GSAuthChange(true);
        }
    } 

    /// <summary>
    /// Raises the auth event on every successful username authentication, independent of
    /// firstAuthenticationHappened.
    /// </summary>
    void GSUserNameAuthenticatedWithResponse(GSTypedResponse response) {
        GSEventManager.GSAuthChange(true);
    }

    /// <summary>
    /// Two-phase login with locally stored credentials. A registered user authenticates; otherwise
    /// the username is registered, and success or a TAKEN error marks it registered and re-enters
    /// to authenticate. Any other failure delays LateUpdate by 15 seconds, after which LateUpdate
    /// calls this again. Without user data, or for an unregistered user with a null name or
    /// password, nothing is sent.
    /// </summary>
    void UserNameAuthenticate() {
        if (isAuthenticating) {
            return;
        }
        
        if (_userData != null) {
            if (_userData.didRegisterUserName) {
                isAuthenticating = true;
                AuthenticationRequest authRequest = new AuthenticationRequest();
                authRequest.SetUserName(_userData.userName);
                authRequest.SetPassword(_userData.password);
                authRequest.Send((response) => {
                    GSUserNameAuthenticatedWithResponse(response);
                    isAuthenticating = false;
                }, (response) => {
                    Debug.LogWarning("auth fail: " + response.JSONString);
                    DelayNextUpdate(15);
                    isAuthenticating = false;
                });
            } else {
                if (_userData.userName != null && _userData.password != null) {
                    isAuthenticating = true;
                    RegistrationRequest regRequest = new RegistrationRequest();
                    regRequest.SetUserName(_userData.userName);
                    regRequest.SetPassword(_userData.password);
                    // New accounts are registered with the fixed display name "guest_name".
                    regRequest.SetDisplayName("guest_name");
                    regRequest.Send((response) => {
                        RegistrationSuccess();
                    }, (response) => {
                        string usernameError = response.Errors.GetString("USERNAME");   
                        // A TAKEN username counts as already registered, so authentication
                        // proceeds with the same credentials. Any other registration error backs
                        // off instead.
                        if (usernameError == "TAKEN") {
                            RegistrationSuccess();
                        } else {
                            Debug.LogWarning("UserName register response error: " + response.JSONString);
                            DelayNextUpdate(15);
                            isAuthenticating = false;
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// isAuthenticating must be cleared before the recursive UserNameAuthenticate. Otherwise its
    /// guard would return at once and the player would stay unauthenticated until a later
    /// LateUpdate pass.
    /// </summary>
    void RegistrationSuccess() {
        _userData.didRegisterUserName = true;
        isAuthenticating = false;
        UserNameAuthenticate();
    }

    /// <summary>
    /// Login needs an initialized, logged-out SDK, an authenticated backend, no logout in flight,
    /// and the account-switch conditions.
    /// </summary>
    public bool IsFacebookLoginPossible() {
        return FB.IsInitialized && !FB.IsLoggedIn && GameSparks.Core.GS.Available && GameSparks.Core.GS.Authenticated &&
               !fbIsLoggingOut && CanSwitchAccounts();
    }

    /// <summary>
    /// This check and IsFacebookLoggedIn have the same body. Both report false during a logout, so
    /// the UI treats the user as logged out immediately.
    /// </summary>
    public bool IsFacebookLogoutPossible() {
        return FB.IsInitialized && FB.IsLoggedIn && !fbIsLoggingOut;
    }

    public bool IsFacebookLoggedIn() {
        return FB.IsInitialized && FB.IsLoggedIn && !fbIsLoggingOut;
    }

    void CheckFacebookLoginBecamePossible() {
        if (IsFacebookLoginPossible()) {
            GSEventManager.FacebookLoginPossibleChanged(true);
        } else {
            GSEventManager.FacebookLoginPossibleChanged(false);
        }
    }

    /// <summary>
    /// Polls every half second with no timeout until the SDK reports logged out. It then clears the
    /// flag and republishes login availability.
    /// </summary>
    IEnumerator PollForFBLogoutFinish() {
        while (FB.IsLoggedIn) {
            yield return new WaitForSeconds(0.5f);
        }

        fbIsLoggingOut = false;
        GSEventManager.FacebookLoginPossibleChanged(IsFacebookLoginPossible());
    }

    /// <summary>
    /// The flag is set first, so the two events published before LogOut already report login
    /// impossible and the user logged out.
    /// </summary>
    void FBLogout() {
        fbIsLoggingOut = true;
        GSEventManager.FacebookLoginPossibleChanged(IsFacebookLoginPossible());
        GSEventManager.FacebookAuthChange(IsFacebookLoggedIn());
        FB.LogOut();
        StartCoroutine(PollForFBLogoutFinish());
    }

    /// <summary>
    /// Locks the screen until FacebookLoginSuccess or FacebookLoginFailed releases it. If the SDK
    /// is not initialized yet, the login is deferred to OnFacebookInitResult.
    /// </summary>
    public void UserPressedFacebookLogInButton() {
        ScreenLockRetain();
        
        if (FB.IsInitialized) {
            AttemptFBLogin();
        } else {
            fbLoginOnInit = true;
        }
    }

    public void UserPressedFacebookLogOutButton() {
        FBLogout();
    }

    /// <summary>
    /// Logs out an SDK session that does not belong to the current player: no user data, no stored
    /// Facebook id, or a stored id not containing the token's user id. A deferred login then runs;
    /// otherwise login availability is republished. If the SDK failed to initialize, a deferred
    /// login is reported as failed so its screen lock is released.
    /// </summary>
    void OnFacebookInitResult() {
        if (FB.IsInitialized) { 
            FBMessenger.AppEventActivateApp();

            if (FB.IsLoggedIn) {
                bool shouldForceLogout = false;
                if (_userData == null) {
                    shouldForceLogout = true;
                } else if (_userData.facebookId == null) {
                    shouldForceLogout = true;
                } else if (!_userData.facebookId.Contains(AccessToken.CurrentAccessToken.UserId)) {
                    shouldForceLogout = true;
                }

                if (shouldForceLogout) {
                    FBLogout();
                }
            }

            if (fbLoginOnInit) {
                fbLoginOnInit = false;
                AttemptFBLogin();
            } else {
                CheckFacebookLoginBecamePossible();
            }
        } else {
            if (fbLoginOnInit) {
                FacebookLoginFailed(false);
                fbLoginOnInit = false;
            }
        }
    }

    void AttemptFBLogin() {
        StartCoroutine(CallFBLogin());
    }

    /// <summary>
    /// Waits up to 5 seconds in 0.25-second steps (20 checks) for account switching to become
    /// allowed. It then starts the read-permission login, or reports failure without logging out of
    /// Facebook.
    /// </summary>
    IEnumerator CallFBLogin() {

        float timeWaited = 0.0f;
        while (!CanSwitchAccounts() && timeWaited < 5.0f) {
            timeWaited += 0.25f;
            yield return new WaitForSeconds(0.25f);
        }

        if (CanSwitchAccounts() && IsFacebookLoginPossible()) {
            var perms = new List<string>(){"email,user_friends"};
            FB.LogInWithReadPermissions(perms, OnFacebookLoginResult);
        } else {
            FacebookLoginFailed(false);
        }
    }

    /// <summary>
    /// Connects the Facebook token to GameSparks with script data carrying a newly generated
    /// username and password, and asks the server to switch to an already linked player when
    /// possible. When the current player already has a linked Facebook account, it asks not to link
    /// to the current player. The single callback receives both successful and errored replies.
    /// </summary>
    void OnFacebookLoginResult(IResult fbResult) {
        if (FB.IsLoggedIn) {
            GameSparks.Api.Requests.FacebookConnectRequest fbRequest = new GameSparks.Api.Requests.FacebookConnectRequest().SetAccessToken(AccessToken.CurrentAccessToken.TokenString);

            Dictionary<string, object> data = new Dictionary<string, object>(1);
            data["userName"] = Utils.RandomUserName();
            data["password"] = Utils.RandomPassword();
            fbRequest.SetScriptData(new GSRequestData(data));

            fbRequest.SetSyncDisplayName(true);
            fbRequest.SetDoNotLinkToCurrentPlayer(_userData.HasLinkedFBAccount());   
            fbRequest.SetSwitchIfPossible(true);
            fbRequest.Send((fbResponse) => GSFacebookAuthenticationResponse(fbResponse));
        } else {
            FacebookLoginFailed(false);
        }
    }

    /// <summary>
    /// An errored reply also logs out of Facebook. On success, a different player id means the
    /// account switched: DataManager builds new user data and Init swaps it in, so the
    /// didRegisterUserName write that follows goes to the new player's data. When the id is
    /// unchanged, the server data is merged into the current player instead.
    /// </summary>
    void GSFacebookAuthenticationResponse(GSTypedResponse response) {
        if (response.HasErrors) {
            Debug.LogWarning("GSFacebookConnectResponseErrors: " + (response.Errors != null ? response.Errors.JSON : string.Empty));
            FacebookLoginFailed(true);
        } else {
            ServerData serverData = new ServerData();
            serverData.InitWithResponse(response);

            if (serverData.playerId != _userData.playerId) {
                UserData newUserData = DataManager.Instance.SwitchPlayer(serverData.playerId, serverData);
                Init(newUserData);
            } else {
                IngestServerData(serverData);    
            }       

            _userData.didRegisterUserName = true;
            FacebookLoginSuccess();
        }
    }

    /// <summary>
    /// Releases the lock taken by the login button. If no email is stored in the analytics data
    /// yet, it asks the social layer to load basic profile data.
    /// </summary>
    void FacebookLoginSuccess() {
        GSEventManager.FacebookAuthChange(true);
        ScreenLockRelease();

        if (_userData.gsAnalyticsData != null && _userData.gsAnalyticsData.GetString("email") == null) {                 
            SocialManager.Instance.ShouldLoadBasicUserData();
        }
    }

    /// <summary>
    /// The login failure paths end here, releasing the lock taken in
    /// UserPressedFacebookLogInButton. Only a server-side connect error also logs out of Facebook.
    /// </summary>
    void FacebookLoginFailed(bool logoutFromFacebook) {
        if (logoutFromFacebook) {
            FBLogout();
        }

        GSEventManager.FacebookAuthChange(false);
        ScreenLockRelease();
    }

    void OnFacebookHideUnity(bool isGameShown) {
    }

    /// <summary>
    /// Accepts the reply when the local player is still the "guest" placeholder or the ids match,
    /// and only if it has no errors. It then marks the handshake done, clears timeout recovery, and
    /// ingests session, player and handshake data before announcing completion.
    /// </summary>
    void HandShakeResponseReceived(GSTypedResponse handshakeResponse) {
        if (_userData != null) {
            ServerData serverData = new ServerData();
            serverData.InitWithResponse(handshakeResponse);

            if (_userData.playerId == "guest" || serverData.playerId == _userData.playerId) {
                if (!handshakeResponse.HasErrors) {
                    SessionDataManager.Instance.CheckResponseForSessionData(handshakeResponse);

                    _userData.handshakeComplete = true;
                    _userData.needsToRecoverFromTimeOut = false;

                    IngestServerData(serverData);

                    HandShakeData handShakeData = new HandShakeData();
                    handShakeData.InitWithResponse(handshakeResponse);

                    IngestHandShakeData(handShakeData);

                    GSEventManager.HandShakeCompleted(true);
                }
            }
        }
    }

    /// <summary>
    /// Applies a progress reply only when it belongs to the current player, which also ends timeout
    /// recovery. Session data is checked too, through IngestServerData's second argument.
    /// </summary>
    void GetGameProgressResponseReceived(GSTypedResponse response) {
        if (_userData != null) {
            ServerData serverData = new ServerData();
            serverData.InitWithResponse(response);

            if (serverData.playerId == _userData.playerId) {
                _userData.needsToRecoverFromTimeOut = false;
                IngestServerData(response, true);
            }
        }
    }

    /// <summary>
    /// Claims currentHardRequest for the whole fetch, so hard requests, receipt retries and account
    /// switches wait until it finishes. Both callbacks release the claim, and a failure also delays
    /// LateUpdate by 15 seconds. Returns false without sending when the preconditions fail.
    /// </summary>
    public bool GetGameProgress() {
        if (CanRequestGameProgress()) {
            _userData.gettingGameProgress = true;

            LogEventRequest_GetGameProgress gameProgressRequest = new LogEventRequest_GetGameProgress();
            _userData.currentHardRequest = gameProgressRequest;
            gameProgressRequest.Send((successResponse) => {
                _userData.currentHardRequest = null;
                GetGameProgressResponseReceived(successResponse);
                _userData.gettingGameProgress = false;
            }, (failResponse) => {
                DelayNextUpdate(15);
                _userData.currentHardRequest = null;
                _userData.gettingGameProgress = false;
            });

            return true;
        }

        return false;
    }

    /// <summary>
    /// Sends a handshake carrying data, settings and level versions, app version, build, device
    /// data, player id, language, test flag, last seen news id, and local time info. On success the
    /// reply is processed, the handshake is marked complete, and a pending push id is sent. On
    /// failure only the attempt flag is cleared and LateUpdate is delayed 10 seconds before it
    /// starts another attempt.
    /// </summary>
    void StartHandshake() {
        if (_userData != null) {

            _userData.attemptingHandShake = true;
            LogEventRequest_HandShake request = new LogEventRequest_HandShake();
            request.Set_Region(RegionString());
            request.Set_Platform(PlatformString());
            request.Set_CurrentDataVersionInt(GetDataVersionInt());
            request.Set_SettingsVersionInt(GetSettingsVersion());
            request.Set_LevelsVersionInt(GetLevelsVersionInt());
            request.Set_AppVersion(GetAppVersion());
            request.Set_BuildNumber(GetBuildNumber());
            request.Set_DeviceData(GetDeviceData());

            // In case GS gets confused
            request.Set_PlayerId(_userData.playerId);

            request.Set_LanguageCode(GetLanguageCode());
            
            // Test builds send 1 and other builds send 0.
            request.Set_TestUser(miraTo.Config.TestBuild ? 1 : 0);   

            request.Set_LastSeenNewsId(_userData.lastSeenNewsId);

            // Time data is optional. If a lookup throws, the handshake is still sent, only without
            // time info.
            try {
                GSRequestData timeInfo = new GSRequestData();
                GSRequestData timeZoneInfo = new GSRequestData();

                TimeZoneInfo tzi = TimeZoneInfo.Local;
                // BaseUtcOffset is the standard offset without daylight saving, and each cast
                // truncates. For example, a +5:30 zone sends 5 hours and 330 minutes.
                int UTCOffsetInHours = (int)tzi.BaseUtcOffset.TotalHours;
                int UTCOffsetInMinutes = (int)tzi.BaseUtcOffset.TotalMinutes;

                timeZoneInfo.AddString("timeZoneName", tzi.StandardName);
                timeZoneInfo.AddNumber("UTCOffsetInHours", UTCOffsetInHours);
                timeZoneInfo.AddNumber("UTCOffsetInMinutes", UTCOffsetInMinutes);
                timeInfo.AddObject("timeZoneInfo", timeZoneInfo);

                GSRequestData localTime = new GSRequestData();
                DateTime lt = DateTime.Now;
                int localHour = lt.Hour;
                int localMinute = lt.Minute;

                localTime.AddNumber("localHour", localHour);
                localTime.AddNumber("localMinute", localMinute);
                localTime.AddNumber("hourInUTC", DateTime.UtcNow.Hour);

                timeInfo.AddObject("localTime", localTime);



                request.Set_TimeInfo(timeInfo);

            } catch (Exception e) {
                Debug.LogWarning("HandShake - TimeZone exception: " + e.Message);
            }

            // Sent non-durable. A failed handshake is not kept by the SDK; LateUpdate starts a new
            // one after the delay instead.
            request.SetDurable(false);
            request.Send((successResponse) => {
                HandShakeResponseReceived(successResponse);
                _userData.attemptingHandShake = false;
                _userData.handshakeComplete = true;
                CheckFacebookLoginBecamePossible();
                AvailableAndHandshakeComplete();
            }, (failResponse) => {
                _userData.attemptingHandShake = false;
                DelayNextUpdate(10);
            });
        }
    }

    /// <summary>
    /// String versions are the integer with a V prefix. For example, 12 becomes "V12".
    /// </summary>
    public string GetDataVersion() {
        return "V" + GetDataVersionInt();
    }

    public string GetLevelsVersion() {
        return "V" + GetLevelsVersionInt();
    }

    public int GetLevelsVersionInt() {
        return DataManager.Instance.levelDataVersion;
    }

    public int GetDataVersionInt() {
        return DataManager.Instance.priceDataVersion;
    }

    public int GetSettingsVersion() {
        return DataManager.Instance.settingsVersion;
    }

    public string GetAppVersion() {
        return BundleInfo.version;
    }

    public long GetBuildNumber() {
        return BundleInfo.buildNumber;
    }

    public string GetLanguageCode() {
        return I2.Loc.LocalizationManager.CurrentLanguageCode;     
    }

    public GSRequestData GetDeviceData() {
        GSRequestData requestData = new GSRequestData();
        requestData.AddString("deviceId", Utils.CustomDeviceId());
        requestData.AddString("deviceModel", SystemInfo.deviceModel);
        requestData.AddString("deviceType", SystemInfo.deviceType.ToString());
        return requestData;
    }

    /// <summary>
    /// Constant region and platform strings are sent with the handshake and the event asset
    /// requests.
    /// </summary>
    string RegionString() {
        return "WW";
    }

    string PlatformString() {
        return "Android";
    }

    /// <summary>
    /// Overload for raw replies. It checks for session data unless told not to, then parses player
    /// data and merges it if valid.
    /// </summary>
    void IngestServerData(GSTypedResponse response, bool checkForSessionData = true) {
        if (checkForSessionData) {
            SessionDataManager.Instance.CheckResponseForSessionData(response);
        }

        ServerData serverData = new ServerData();
        serverData.InitWithResponse(response);
        IngestServerData(serverData);
    }

    /// <summary>
    /// Unlike the response overload, this reads a nested ServerData object from the reply's script
    /// data. Replies without script data or without that key are ignored.
    /// </summary>
    void CheckResponseForServerData(GSTypedResponse response) {
        if (response == null || response.ScriptData == null) {
            return;
        }

        GSData serverDataResponse = response.ScriptData.GetGSData("ServerData");
        if (serverDataResponse != null) {
            ServerData serverData = new ServerData();
            serverData.InitWithData(serverDataResponse);
            IngestServerData(serverData);
        }
    }

    /// <summary>
    /// Invalid parses are dropped. A valid one is merged into the active user data, which must
    /// already be set.
    /// </summary>
    void IngestServerData(ServerData serverData) {
        if (serverData.valid) {
            _userData.IngestServerData(serverData);
        }        
    }

    void IngestHandShakeData(HandShakeData handShakeData) {
        if (handShakeData.valid) {
            DataManager.Instance.IngestHandShakeData(handShakeData);
        }
    }

    public void CheckResponseForServerAndSessionData(GSTypedResponse response) {
        CheckResponseForServerData(response);
        SessionDataManager.Instance.CheckResponseForSessionData(response);
    }

    /// <summary>
    /// Only ever moves the next allowed update later. For example, asking for 10 seconds while a
    /// 15-second delay is pending keeps the 15.
    /// </summary>
    void DelayNextUpdate(float delayTime) {
        nextUpdateMinTime = Mathf.Max(nextUpdateMinTime, Time.unscaledTime + delayTime);
    }

    void ResetUpdateMinTime() {
        nextUpdateMinTime = -1;
    }

    /// <summary>
    /// A negative value means no delay is pending. Unscaled time keeps the backoff running while
    /// the game's time scale is zero.
    /// </summary>
    float nextUpdateMinTime = -1;

    /// <summary>
    /// Performs at most one action per frame, chosen in priority order: authenticate, pass one
    /// queued durable request to the SDK, handshake, recover from a timeout via a progress fetch,
    /// or let analytics send. A pending delay skips the whole frame until it expires, then clears
    /// itself.
    /// </summary>
    void LateUpdate() {
        if (_userData != null) {
            if (nextUpdateMinTime >= 0) {
                if (Time.unscaledTime < nextUpdateMinTime) {
                    return;
                }

                ResetUpdateMinTime();
            }

            if (GameSparks.Core.GS.Available && !GameSparks.Core.GS.Authenticated && !isAuthenticating) {
                UserNameAuthenticate();
            } else if (GameSparks.Core.GS.Available && GameSparks.Core.GS.Authenticated && _userData.durableRequestQueue.Count() > 0 && GameSparks.Core.GS.DurableQueueCount == 0) {

                // A request is popped only when the SDK's own durable queue is empty, so at most
                // one locally queued request is handed over per empty-queue frame. Its stored
                // response action, set in SendOrQueueDurableRequest, runs on success.
                ISRequests.BKLogEventRequest request = _userData.durableRequestQueue.Pop();
                request.SetDurable(true);
                request.Send(
                (successResponse) => {
                    delayStep = 0.0f; // If a request has been sent this way, there is no point in repeated requests
                    if (request.storedResponseAction != null) {
                        request.storedResponseAction.Invoke(successResponse);    
                    }
                },
                (failResponse) => {
                    // Only errored failures back off. For example, three errored failures in a row
                    // wait 30, 60 and then 90 seconds, capped at 300.
                    if (failResponse.HasErrors) {
                        delayStep = Mathf.Min(300.0f, delayStep + 30.0f); // Delay until the next attempt will increment pf 30 seconds up to a max of 5 minutes 
                        DelayNextUpdate(delayStep);
                    }
                });
            } else if (!_userData.handshakeComplete && _userData.durableRequestQueue.Count() == 0 && GameSparks.Core.GS.DurableQueueCount == 0) {

                // The handshake waits until both queues are drained and authentication has
                // finished, and only one attempt runs at a time.
                if (!_userData.attemptingHandShake) {
                    if (IsGSAuthenticated()) {
                        StartHandshake();
                    }
                }

            } else if (IsGSCompletelyReady() && _userData.needsToRecoverFromTimeOut && CanRequestGameProgress()) {
                // Reached only after the handshake with both queues empty, so timeout recovery
                // does not overlap queued writes.
                GetGameProgress();
            } else if (IsGSCompletelyReady() && _gsAnalyticsData != null) {
                // Analytics get a turn only when no higher-priority step was chosen this frame.
                _gsAnalyticsData.CanSendAnalyticsRequests();
            }
        }
    }

    void HardRequestShortDataResponseReceived(GSTypedResponse response) {
        IngestServerData(response);
    }

    HTResult HardRequestFailedWithResponse(HTResult result) {

        GSTypedResponse response = result.response;
        if (response != null) {
            IDictionary<string, object> jsonData = response.JSONData;
            object s;
            var worked = jsonData.TryGetValue("@class", out s);

            if (worked && (string)s == "ClientError") {
                if (_userData != null) {
                    _userData.needsToRecoverFromTimeOut = true;
                }

                result.errorType = GSErrorType.ClientError;

                Debug.Log("Client error!");
            }
        } else {
            
        }

        return result;
    }

    /// <summary>
    /// Broadcasts lock or unlock after every change, so listeners always see the current count's
    /// state. For example, two retains and one release still broadcast a lock.
    /// </summary>
    void UpdateScreenLock() {
        if (screenLock > 0) {
            GSEventManager.ScreenLock();
        } else {
            GSEventManager.ScreenUnlock();
        }
    }

    void ScreenLockRetain() {
        screenLock++;
        UpdateScreenLock();
    }

    void ScreenLockRelease() {
        screenLock--;
        UpdateScreenLock();
    }

    public bool IsScreenLocked() {
        return screenLock > 0;
    }

    /// <summary>
    /// Counts purchases per product and takes one screen lock per purchase. For example, two
    /// purchases of the same id make its count 2 and lock twice, while numWaitingForIAPS stays 1.
    /// </summary>
    void WaitForIAPS(string productId) {
        if (!waitingForIAPS.ContainsKey(productId)) {
            waitingForIAPS[productId] = 0;
        }

        waitingForIAPS[productId]++;

        ScreenLockRetain();
        numWaitingForIAPS = waitingForIAPS.Keys.Count;
    }

    /// <summary>
    /// Ids not being waited on are ignored without releasing a lock, so each release matches an
    /// earlier WaitForIAPS. The count of distinct pending ids is recomputed after every change.
    /// </summary>
    void ReduceWaitingForIAPS(string productId) {
        if (waitingForIAPS.ContainsKey(productId)) {
            waitingForIAPS[productId]--;
            if (waitingForIAPS[productId] <= 0) {
                waitingForIAPS.Remove(productId);
            }

            ScreenLockRelease();
            numWaitingForIAPS = waitingForIAPS.Keys.Count;
        }
    }

    /// <summary>
    /// Verifies a store receipt with GameSparks. On Android the receipt must be JSON with json and
    /// signature fields and is sent as a Google Play buy-goods request. On iOS the raw receipt goes
    /// into an iOS buy-goods request with the caller's unique-by-player flag. Both carry price,
    /// product id and version numbers as script data, and a null price is sent as "Unknown". On any
    /// other platform nothing is sent and neither callback runs.
    /// </summary>
    public void SendVerifyReceiptRequest(string receipt, string price, string uniformId, bool uniqueTransactionByPlayerForIOS, Action<BuyVirtualGoodResponse> successCallback, Action<BuyVirtualGoodResponse> failCallback) {
        if (price == null) {
            price = "Unknown";
        }

        if (Application.platform == RuntimePlatform.Android) {

            Dictionary<string, object> apiResponse = Json.Deserialize(receipt) as Dictionary<string, object>;

            GooglePlayBuyGoodsRequest googleRequest = (GooglePlayBuyGoodsRequest)new GooglePlayBuyGoodsRequest()
                .SetSignedData((string)apiResponse["json"])
                .SetSignature((string)apiResponse["signature"])
                .SetUniqueTransactionByPlayer(false);

            GSRequestData data = new GSRequestData();
            data.AddString("receipt", receipt);
            data.AddString("price", price);
            data.AddString("uniformId", uniformId);
            data.AddNumber("BuildNumber", GetBuildNumber());
            data.AddNumber("DataVersion", GetDataVersionInt());
            data.AddNumber("SettingsVersion", GetSettingsVersion());
            data.AddString("AppVersion", GetAppVersion());
            googleRequest.SetScriptData(data);

            googleRequest.SetDurable(false);
            googleRequest.Send(successCallback, failCallback);
        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {

            IOSBuyGoodsRequest iosRequest = new IOSBuyGoodsRequest();
            GSRequestData data = new GSRequestData();
            data.AddString("price", price);
            data.AddString("uniformId", uniformId);
            data.AddNumber("BuildNumber", GetBuildNumber());
            data.AddNumber("DataVersion", GetDataVersionInt());
            data.AddNumber("SettingsVersion", GetSettingsVersion());
            data.AddString("AppVersion", GetAppVersion());
            iosRequest.SetScriptData(data);

            iosRequest.SetUniqueTransactionByPlayer(uniqueTransactionByPlayerForIOS);
            iosRequest.SetReceipt(receipt);
            iosRequest.SetSandbox(false);

            iosRequest.SetDurable(false);
            iosRequest.Send(successCallback, failCallback);
        }
    }

    /// <summary>
    /// Locks the screen and counts the product as pending before starting the store purchase. The
    /// store later calls ProcessPurchase or OnPurchaseFailed, whose paths release that count and
    /// lock.
    /// </summary>
    public bool MakeIAP(string inAppId) {
        if (CanMakeIAP()) {
            WaitForIAPS(inAppId);
            storeController.InitiatePurchase(inAppId);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unity IAP's receipt is a JSON wrapper whose Payload field holds the platform receipt that
    /// gets stored and verified. The purchase event fires before verification starts.
    /// Non-consumable products set the iOS unique-transaction-by-player flag.
    /// </summary>
    public void IAPReceiptReceived(Product product) {
        if (product.receipt != null) {
            Dictionary<string, object> apiResponse = Json.Deserialize(product.receipt) as Dictionary<string, object>;
            string receipt = (string)apiResponse["Payload"];

            string transactionID = product.transactionID;
            string uniformId = product.definition.id;
            
            DLPurchase purchase = new DLPurchase(uniformId, receipt, transactionID, product.metadata.localizedPriceString, product.metadata.isoCurrencyCode); 
            GSEventManager.IAPReceiptReceived(purchase);

            ProcessReceipt(purchase, false, product.definition.type == ProductType.NonConsumable);
        } else {
            Debug.LogError("IAPReceiptReceived with null receipt for item: " + product.definition.id);
        }
    }

    /// <summary>
    /// A first attempt stores the purchase in user data before sending, so it stays there until a
    /// validation reply removes it and RetryReceipts can resend it. Retries skip the storing step
    /// as well as the analytics and success or fail events, so only the first attempt reports them.
    /// The price string joins the localized price and currency code, e.g. "$0.99 USD".
    /// </summary>
    void ProcessReceipt(DLPurchase purchase, bool isRetry, bool uniqueTransactionByPlayerForIOS = false) {
        if (_userData != null) {
            string receipt = purchase.receipt;
            string uniformId = purchase.uniformId;
            string price = purchase.localizedPriceString + " " + purchase.currencyCode;

            if (!isRetry) {
                    _userData.AddDLPurchase(purchase);
            }

            SendVerifyReceiptRequest(receipt, price, uniformId, uniqueTransactionByPlayerForIOS, (response => {
                    ReceiptValidationSuccess(response, purchase);
                    if (!isRetry) {
                        AnalyticsManager.Transaction(purchase.currencyCode, GetProductWithId(uniformId).metadata.localizedPrice, "IAP", uniformId, "Store", purchase);
                        GSEventManager.IAPValidationSuccess(purchase);
                    }
                }), (response => {
                    ReceiptValidationFailed(response, purchase);
                    if (!isRetry) {
                        GSEventManager.IAPValidationFail(purchase);
                    }
                }));
        } else {
            Debug.LogError("ProcessReceipt called with no valid _userData!");
        }
    }

    /// <summary>
    /// Decides whether to drop the stored receipt. A DLL_IAP_ERROR of REMOVE drops it, while
    /// TRY_AGAIN or any other value keeps it. Without that field the numeric verificationError
    /// decides, read as an int or parsed from a string, with unparsable text becoming 0. Android
    /// drops on 2 or 5; every other platform drops on 1, 2 or 5. The pending purchase is released
    /// in every case, even for a reply without errors.
    /// </summary>
    public void ReceiptValidationFailed(GSTypedResponse response, DLPurchase purchase) {
        if (response != null && response.HasErrors && response.Errors != null) {
            string dllError = response.Errors.GetString("DLL_IAP_ERROR");

            bool removeReceipt = false;
            if (!string.IsNullOrEmpty(dllError)) {
                if (dllError == "TRY_AGAIN") {
                    removeReceipt = false;
                } else if (dllError == "REMOVE") {
                    removeReceipt = true;
                }
            } else {
                int? verificationError = response.Errors.GetInt("verificationError");
                int verificationErrorNumber = 0;
                if (verificationError == null) {
                    string verificationErrorString = response.Errors.GetString("verificationError");
                    if (verificationErrorString != null) {
                        try {
                            verificationErrorNumber = XmlConvert.ToInt32(verificationErrorString);
                        } catch {
                            verificationErrorNumber = 0;
                        }
                    }
                } else {
                    verificationErrorNumber = (int)verificationError;
                }

                if (Application.platform == RuntimePlatform.Android) {
                    if (verificationErrorNumber == 2 || verificationErrorNumber == 5) {
                        removeReceipt = true;
                    }
                } else { // Assume it's Apple at this point
                    if (verificationErrorNumber == 1 || verificationErrorNumber == 2 || verificationErrorNumber == 5) {
                        removeReceipt = true;
                    }
                }
            }

            // Removal is keyed by the receipt string in the reply's script data, not by the
            // purchase object passed in.
            if (removeReceipt) {
                GSData scriptData = response.ScriptData;
                string receipt = scriptData.GetString("receipt");

                if (_userData != null) {
                   _userData.RemoveReceipt(receipt); 
                }
            }
        } 

        ReduceWaitingForIAPS(purchase.uniformId);
    }

    /// <summary>
    /// Drops the stored receipt named in the reply's script data, merges any returned player data,
    /// and releases the pending purchase.
    /// </summary>
    public void ReceiptValidationSuccess(BuyVirtualGoodResponse response, DLPurchase purchase) {
        GSData scriptData = response.ScriptData;
        string receipt = scriptData.GetString("receipt");
        _userData.RemoveReceipt(receipt);

        IngestServerData(response);
        ReduceWaitingForIAPS(purchase.uniformId);
    }

    public bool iapsInitialized {
        get {
            return (storeController != null) && (storeExtensionProvider != null);
        }
    }

    /// <summary>
    /// Publishes store readiness on every call. The deferred-purchase listener releases a deferred
    /// product's pending count, so the screen does not stay locked while that purchase waits for
    /// approval.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        storeController = controller;
        storeExtensionProvider = extensions;
        GSEventManager.IAPStoreReady();

        if (!alreadyInitializedIaps) {
            storeExtensionProvider.GetExtension<IAppleExtensions>().RegisterPurchaseDeferredListener(
                delegate(Product product) {
                ReduceWaitingForIAPS(product.definition.id);
            });

            alreadyInitializedIaps = true;
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        GSEventManager.IAPStoreInitFailed();
        Debug.LogWarning("On Unity IAP initalize failed: " + error);
    }

    /// <summary>
    /// Releases the product's pending count, freeing the screen lock taken in MakeIAP.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
        ReduceWaitingForIAPS(product.definition.id);
        Debug.LogWarning("On Unity IAP purchase failed: " + reason);
    }

    /// <summary>
    /// Returns Complete at once, before server verification. Unity IAP therefore treats the
    /// purchase as finished, and retries depend on the copy kept in user data.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        Product product = e.purchasedProduct;
        IAPReceiptReceived(product);
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Returns null before the store is initialized.
    /// </summary>
    public Product GetProductWithId(string productId) {
        if (storeController != null) {
            ProductCollection products = storeController.products;
            if (products != null) {
                return products.WithID(productId);
            }
        }

        return null;
    }

    /// <summary>
    /// Timestamp in seconds from Utils.GetGMTInSeconds. Zero lets the first retry pass the
    /// 150-second spacing check.
    /// </summary>
    long lastReceiptRetryTime = 0;
    /// <summary>
    /// Resends every unprocessed receipt at most once per 150 seconds, and only when the backend is
    /// idle and no purchase is pending. A retry therefore does not start while a live purchase is
    /// still being verified.
    /// </summary>
    public void RetryReceipts() {
        if (_userData != null && _userData.UnprocessedPurchaseCount() > 0 && Utils.GetGMTInSeconds() - lastReceiptRetryTime > 150 && CanRetryReceipts() && numWaitingForIAPS <= 0) {
            lastReceiptRetryTime = Utils.GetGMTInSeconds();

            // Need to store them to an array as you'll be modidying the collection you're iterating though  
            List<DLPurchase> purchases = new List<DLPurchase>(_userData.UnprocessedPurchaseCount());
            foreach (DLPurchase purchase in _userData.UnprocessedPurchases()) {
                purchases.Add(purchase);
            }

            foreach (DLPurchase purchase in purchases) {
                ProcessReceipt(purchase, true);
            }
        }
    }
  
    /// <summary>
    /// Holds a push id that arrived before the backend was fully ready. The latest id wins, and
    /// AvailableAndHandshakeComplete sends it.
    /// </summary>
    string pushIdToSend = null;

    /// <summary>
    /// Called after a successful handshake and when availability returns with the handshake already
    /// done. The field is cleared after sending, so each stored id goes out once.
    /// </summary>
    void AvailableAndHandshakeComplete() {
        if (pushIdToSend != null) {
            SendPushRegistration(pushIdToSend);
            pushIdToSend = null;
        }
    }

    static System.Action<GameSparks.Api.Responses.LogEventResponse> akc;

    public void RegisterPushId(string pushId) {
        if (IsGSCompletelyReady()) {
            SendPushRegistration(pushId);
        } else {
            pushIdToSend = pushId;
        }

    }

    /// <summary>
    /// Sent without a callback, so the outcome is not observed here.
    /// </summary>
    void SendPushRegistration(string pushId) {
        GameSparks.Api.Requests.PushRegistrationRequest request =
            new GameSparks.Api.Requests.PushRegistrationRequest();
        request.SetPushId(pushId);
        request.Send(null);
    }

    /// <summary>
    /// Allows one hard request at a time. It returns false at once when one is in flight; otherwise
    /// it claims currentHardRequest, locks the screen and hands off to a coroutine. After that, the
    /// result arrives only through the callbacks, and each of the coroutine's three outcomes
    /// releases both the claim and the lock.
    /// </summary>
    bool SendHardRequest(IDictionary<string, object> data, HardTransactionCB successCB, HardTransactionCB failCB) {
        if (_userData.currentHardRequest != null) {
            return false;
        }

        ScreenLockRetain();

        ISRequests.BKLogEventRequest request = new ISRequests.BKLogEventRequest(data);

        _userData.currentHardRequest = request;
        StartCoroutine(WaitAndSendHardRequest(request, successCB, failCB));

        return true;
    }

    /// <summary>
    /// Polls every frame for up to 3 seconds of real time, ignoring its own claim on
    /// currentHardRequest. A timed-out wait reports gsLastErrorCode with a null response, e.g.
    /// HandShakeNotComplete (3) during a slow start. The request is sent non-durable, so a failure
    /// comes back to failCB instead of being retried. On success, returned player data is merged
    /// before successCB runs.
    /// </summary>
    IEnumerator WaitAndSendHardRequest(ISRequests.BKLogEventRequest request, HardTransactionCB successCB, HardTransactionCB failCB) {
        float waitStartTime = Time.realtimeSinceStartup;
        while (!CanMakeHardRequests(false) && (Time.realtimeSinceStartup - waitStartTime < 3.0f)) {
            yield return null;
        }

        if (CanMakeHardRequests(false)) {        
            request.SetDurable(false);
            request.Send(
            (successResponse) => {
                _userData.currentHardRequest = null;
                HardRequestShortDataResponseReceived(successResponse);
                successCB(new HTResult(successResponse, GSErrorType.None));
                ScreenLockRelease();
            }, (failResponse) => {
                _userData.currentHardRequest = null;

                HTResult result = new HTResult(failResponse, GSErrorType.ResponseHasErrors);
                // Reported as ResponseHasErrors (50) unless the reply is a client error, which
                // becomes ClientError (40) and starts timeout recovery.
                result = HardRequestFailedWithResponse(result);

                failCB(result);
                ScreenLockRelease();
            });
        } else {
            _userData.currentHardRequest = null;

            HTResult result = new HTResult(null, gsLastErrorCode);
            result = HardRequestFailedWithResponse(result);

            failCB(result);
            ScreenLockRelease();
        }   
    }

    /// <summary>
    /// Builds the typed event only to take its JSON, then sends it through the single hard-request
    /// channel. It returns false while another hard request is in flight. The hard-coin purchases
    /// below follow the same pattern.
    /// </summary>
    public bool BuyBoosterWithHardCoins(string boosterName, int numBoosters, int hCost, HardTransactionCB successCB, HardTransactionCB failCB) {
        LogEventRequest_BuyBoosterH request = new LogEventRequest_BuyBoosterH();
        request.Set_DataVersion(GetDataVersion());
        request.Set_BName(boosterName);
        request.Set_BAmount(numBoosters);
        request.Set_HCost(hCost);

        return SendHardRequest(request.JSONData, successCB, failCB);
    }

    /// <summary>
    /// Carries only the data version and the hard-coin cost.
    /// </summary>
    public bool BuyEnergyRefillWithHardCoins(int hCost, HardTransactionCB successCB, HardTransactionCB failCB) {
        LogEventRequest_BuyEnergyRefillH request = new LogEventRequest_BuyEnergyRefillH();
        request.Set_DataVersion(GetDataVersion());
        request.Set_HCost(hCost);

        return SendHardRequest(request.JSONData, successCB, failCB);
    }

    /// <summary>
    /// The slot count and the cost travel together.
    /// </summary>
    public bool BuyEnergySlotWithHardCoins(int numSlots, int hCost, HardTransactionCB successCB, HardTransactionCB failCB) {
        LogEventRequest_BuyEnergySlotH request = new LogEventRequest_BuyEnergySlotH();
        request.Set_DataVersion(GetDataVersion());
        request.Set_NumSlots(numSlots);
        request.Set_HCost(hCost);

        return SendHardRequest(request.JSONData, successCB, failCB);
    }

    /// <summary>
    /// Names the road block being passed along with its cost.
    /// </summary>
    public bool BuyRoadBlockPassWithHardCoins(string roadBlockId, int hCost, HardTransactionCB successCB, HardTransactionCB failCB) {
        LogEventRequest_BuyRoadBlockPassH request = new LogEventRequest_BuyRoadBlockPassH();
        request.Set_DataVersion(GetDataVersion());
        request.Set_RoadBlockID(roadBlockId);
        request.Set_HCost(hCost);

        return SendHardRequest(request.JSONData, successCB, failCB);
    }

    public bool BuySaveMeWithHardCoins(int hCost, HardTransactionCB successCB, HardTransactionCB failCB) {
        LogEventRequest_BuySaveMeH request = new LogEventRequest_BuySaveMeH();
        request.Set_DataVersion(GetDataVersion());
        request.Set_HCost(hCost);

        return SendHardRequest(request.JSONData, successCB, failCB);
    }

    public bool BuyExtraSlashWithHardCoins(int hCost, HardTransactionCB successCB, HardTransactionCB failCB) {
        LogEventRequest_BuyExtraSlashH request = new LogEventRequest_BuyExtraSlashH();
        request.Set_DataVersion(GetDataVersion());
        request.Set_HCost(hCost);

        return SendHardRequest(request.JSONData, successCB, failCB);
    }

    /// <summary>
    /// Converts hard coins to soft coins. The server receives the cost, the expected gain and the
    /// package name.
    /// </summary>
    public bool BuySoftCoinsWithHardCoins(int hCost, int sGain, string exchangePackageName, HardTransactionCB successCB, HardTransactionCB failCB) {         
        LogEventRequest_BuySoftCoinsH request = new LogEventRequest_BuySoftCoinsH();
        request.Set_DataVersion(GetDataVersion());
        request.Set_ExchangePackageName(exchangePackageName);
        request.Set_HCost(hCost);
        request.Set_SGain(sGain);

        return SendHardRequest(request.JSONData, successCB, failCB);
    }

    /// <summary>
    /// Requests asset URLs for each event, sending the client's current version. The reply's
    /// specialEvents map becomes GSAssetURL entries keyed by event name, and events without a
    /// version are skipped. Missing script data or a missing specialEvents block yields an empty
    /// map rather than a failure. Only errored replies raise EventURLsLoadFailed.
    /// </summary>
    public void GetSpecialEventAssetURLs(Dictionary<string, int> specialEventVersions) {
        LogEventRequest_GetEventAssetURLs request = new LogEventRequest_GetEventAssetURLs();
        request.Set_Platform(PlatformString());
        request.Set_BuildNumber(GetBuildNumber());

        GSRequestData requestEvents = new GSRequestData();

        foreach (string eventName in specialEventVersions.Keys) {
            int currentVersion = specialEventVersions[eventName];                 

            GSRequestData eventData = new GSRequestData();
            eventData.AddNumber("version", currentVersion);

            requestEvents.AddObject(eventName, eventData);
        }

        request.Set_RequestedEvents(requestEvents);


        request.Send(
            CustomResponse => {
                if (CustomResponse.HasErrors) {
                    GSEventManager.EventURLsLoadFailed(null); // No recovery plan at this point
                } else {
                    Dictionary<string, GSAssetURL> retVal = new Dictionary<string, GSAssetURL>(1);

                    GSData scriptData = CustomResponse.ScriptData;
                    if (scriptData != null) {
                        GSData specialEvents = scriptData.GetGSData("specialEvents");
                        if (specialEvents != null) {
                            foreach (string currentEvent in specialEvents.BaseData.Keys) {
                                GSData eventData = specialEvents.GetGSData(currentEvent);
                                long? version = eventData.GetInt("version");
                                string url = eventData.GetString("url");

                                if (version != null) {
                                    GSAssetURL assetURL;
                                    assetURL.name = currentEvent;
                                    assetURL.url = url;
                                    assetURL.version = (int)version;
                                    retVal[currentEvent] = assetURL;
                                }
                            }
                        }
                    }

                    GSEventManager.EventURLsLoaded(retVal);
                }
            });
    }

    /// <summary>
    /// Sent directly rather than through the durable queue. The reply is checked for nested server
    /// data and for session data.
    /// </summary>
    public void StoreOpened(string reason) {
        LogEventRequest_StoreOpened request = new LogEventRequest_StoreOpened();
        request.Set_Reason(reason);
        request.Send(response => {
            CheckResponseForServerAndSessionData(response);
        }); 
    }

    /// <summary>
    /// A null dictionary leaves its field unset. Each key becomes a numeric entry, e.g. {"pack1":
    /// 2} sends pack1 as 2.
    /// </summary>
    public void StoreClosed(Dictionary<string, int> transactionButtons, Dictionary<string, int> transactionsCompleted, long durationInSeconds, string openReason) {
        LogEventRequest_StoreClosed request = new LogEventRequest_StoreClosed();
        request.Set_Duration(durationInSeconds);

        if (transactionButtons != null) {
            GSRequestData buttons = new GSRequestData();

            foreach (string key in transactionButtons.Keys) {
                buttons.AddNumber(key, transactionButtons[key]);
            }

            request.Set_TransactionAttempts(buttons);
        }

        if (transactionsCompleted != null) {
            GSRequestData transactions = new GSRequestData();

            foreach (string key in transactionsCompleted.Keys) {
                transactions.AddNumber(key, transactionsCompleted[key]);
            }

            request.Set_TransactionsCompleted(transactions);
        }

        request.Set_OpenReason(openReason);

        request.Send(response => {
            CheckResponseForServerAndSessionData(response);
        });
    }

    /// <summary>
    /// Records a failure only on the player's next unfinished level; for example, with level 7 as
    /// the last finished, only level 8 counts. The event is handed to the analytics store with the
    /// level set id instead of being sent now, so LateUpdate's analytics turn decides when it goes
    /// out.
    /// </summary>
    public void LevelFailed(string levelSetName, LevelMode levelMode, long levelNumber, long numFails) {
        if (_userData.LastFinishedLevel(levelSetName, levelMode) + 1 == levelNumber) {
            if (_gsAnalyticsData != null) {
                string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);

                LogEventRequest_UpdateLastLevelStatus request = new LogEventRequest_UpdateLastLevelStatus();
                request.Set_LevelNumber(levelNumber);
                request.Set_Mode(levelSetId);
                request.Set_NumFails(numFails);
                request.Set_LevelsVersion(GetLevelsVersion());

                _gsAnalyticsData.AddAnalyticsRequest(levelSetId, request.JSONData);
            }
        }
    }

    /// <summary>
    /// Fire-and-forget status event; 1 means the player has energy, and UserHasNoEnergy sends 0.
    /// </summary>
    public void UserNowHasEnergy() {
        LogEventRequest_AnalyticStatusChange request = new LogEventRequest_AnalyticStatusChange();
        request.Set_EnergyStatus(1);
        request.Send(null);
    }

    public void UserHasNoEnergy() {
        LogEventRequest_AnalyticStatusChange request = new LogEventRequest_AnalyticStatusChange();
        request.Set_EnergyStatus(0);
        request.Send(null);
    }

    /// <summary>
    /// Integer hundreds of a score, truncated toward zero. For example, 1299 gives 12 and -150
    /// gives -1.
    /// </summary>
    int QuantizeScoreV3(int score) {
        return (int)(score / 100.0f);
    }

    /// <summary>
    /// Every score component is quantized to hundreds before sending. suggestedStars stays -1 when
    /// the caller passes none.
    /// </summary>
    public void LevelCompleteScoreV3Test(string levelSetName, int levelNumber, LevelMode levelMode, NewScoreKeeper.NewScore newScore, int suggestedStars = -1) {
        LogEventRequest_ScoreV3Test request = new LogEventRequest_ScoreV3Test();
        request.Set_LevelNumber(levelNumber);
        request.Set_Mode(Level.GetLevelSetId(levelSetName, levelMode));

        request.Set_SliceScore(QuantizeScoreV3(newScore.sliceScore));
        request.Set_LastSliceScore(QuantizeScoreV3(newScore.lastSliceScore));
        request.Set_ComboBaseScore(QuantizeScoreV3(newScore.comboBaseScore));
        request.Set_ComboExtraSliceScore(QuantizeScoreV3(newScore.comboExtraSliceScore));
        request.Set_ExtraMoveScore(QuantizeScoreV3(newScore.extraMoveScore));
        request.Set_BonusCatchScore(QuantizeScoreV3(newScore.bonusCatchScore));
        request.Set_TotalScore(QuantizeScoreV3(newScore.totalScore));
        request.Set_SuggestedStars(suggestedStars);

        SendOrQueueDurableRequest(request.JSONData);
    }

    /// <summary>
    /// Converts fractions and durations to rounded longs: percentageLeft 0.456 becomes 46 and
    /// playTime 12.4 becomes 12. Booleans are sent as 1 or 0.
    /// </summary>
    void SendSaveMeOfferRequest(string showOrResult, string offerReason, float percentageLeft, bool hasEnoughCoin, long hCost, bool adOption, long numFails, float playTime, string levelMode, long levelNumber, string result) {
        LogEventRequest_SaveMeOffer request = new LogEventRequest_SaveMeOffer();

        request.Set_OfferShowOrResult(showOrResult);
        request.Set_OfferReason(offerReason);
        request.Set_PercentageLeft((long)((100.0f * percentageLeft) + 0.5f));
        request.Set_HasEnoughCoin(hasEnoughCoin ? 1 : 0);
        request.Set_HCost(hCost);
        request.Set_AdOption(adOption ? 1 : 0);
        request.Set_NumFails(numFails);
        request.Set_PlayTime((long)(playTime + 0.5f));
        request.Set_LevelMode(levelMode);
        request.Set_LevelNumber(levelNumber);
        request.Set_Result(result);

        request.Send(null);    
    }

    /// <summary>
    /// Show events carry "NA" as their result, while SaveMeOfferResult passes the caller's result
    /// string.
    /// </summary>
    public void SaveMeOfferShow(string offerReason, float percentageLeft, bool hasEnoughCoin, long hCost, bool adOption, long numFails, float playTime, string levelMode, long levelNumber) {
        SendSaveMeOfferRequest("show", offerReason, percentageLeft, hasEnoughCoin, hCost, adOption, numFails, playTime, levelMode, levelNumber, "NA");
    }

    public void SaveMeOfferResult(string offerReason, float percentageLeft, bool hasEnoughCoin, long hCost, bool adOption, long numFails, float playTime, string levelMode, long levelNumber, string result) {
        SendSaveMeOfferRequest("result", offerReason, percentageLeft, hasEnoughCoin, hCost, adOption, numFails, playTime, levelMode, levelNumber, result);
    }

    /// <summary>
    /// Sends immediately as a durable request when fully ready and the SDK's durable queue is
    /// empty. Otherwise it appends the request to the user data's queue with the response action
    /// attached, so LateUpdate invokes the action when the queued send succeeds. With null user
    /// data the request is dropped and an error is logged.
    /// </summary>
    public void SendOrQueueDurableRequest(IDictionary<string, object> data, Action<LogEventResponse> responseAction = null) {
        ISRequests.BKLogEventRequest request = new ISRequests.BKLogEventRequest(data);

        if (_userData == null) {
            Debug.LogError("Trying SendOrQueueDurableRequest with _userData = null");
            return;   
        }

        if (IsGSCompletelyReady() && GameSparks.Core.GS.DurableQueueCount == 0) {
            request.SetDurable(true);
            request.Send(responseAction);
        } else {
            if (responseAction != null) {
                request.storedResponseAction = responseAction;
            }
            _userData.durableRequestQueue.Add(request);    
        }
    }

    /// <summary>
    /// Both offer events go through the durable path, so they are queued while offline.
    /// </summary>
    public void SpecialOfferStarted(string name, long endTS) {
        LogEventRequest_SpecialOfferStarted request = new LogEventRequest_SpecialOfferStarted();
        request.Set_Name(name);
        request.Set_EndTS(endTS);

        SendOrQueueDurableRequest(request.JSONData);
    }

    public void SpecialOfferEnded(string name, string result) {
        LogEventRequest_SpecialOfferEnd request = new LogEventRequest_SpecialOfferEnd();
        request.Set_Name(name);
        request.Set_Result(result);

        SendOrQueueDurableRequest(request.JSONData);
    }

    /// <summary>
    /// Wraps an arbitrary user-info object, such as the profile fields from BasicFBDataUpdated, in
    /// a durable event.
    /// </summary>
    public void UpdateMiscData(GSRequestData userInfo) {
        LogEventRequest_UpdateMiscData request = new LogEventRequest_UpdateMiscData();
        request.Set_UserInfo(userInfo);

        SendOrQueueDurableRequest(request.JSONData);
    }

    public void ChangeLanguageCode(string languageCode) {
        LogEventRequest_SettingsChange request = new LogEventRequest_SettingsChange();
        request.Set_LanguageCode(languageCode);
        SendOrQueueDurableRequest(request.JSONData);
    }

    /// <summary>
    /// expireTimeStamp is sent as -1 when the caller passes none.
    /// </summary>
    public void ProcessTimedGiftStatus(string giftPrefix, long giftParameter, string status, long expireTimeStamp = -1) {
        LogEventRequest_ProcessTimedGift request = new LogEventRequest_ProcessTimedGift();
        request.Set_GiftCodePrefix(giftPrefix);
        request.Set_GiftCodeParameter(giftParameter);
        request.Set_Status(status);
        request.Set_ExpireTimeStamp(expireTimeStamp);
        SendOrQueueDurableRequest(request.JSONData);
    }

    /// <summary>
    /// Goods are sent as numbers and other actions as strings. A null dictionary is left out of the
    /// request.
    /// </summary>
    public void ProcessGift(string giftPrefix, long giftParameter, long hGain, long sGain, Dictionary<string, int> vGoods, Dictionary<string, string> otherActions) {
        LogEventRequest_ProcessGift request = new LogEventRequest_ProcessGift();
        request.Set_GiftCodePrefix(giftPrefix);
        request.Set_GiftCodeParameter(giftParameter);

        request.Set_HGain(hGain);
        request.Set_SGain(sGain);

        if (vGoods != null) {
            GSRequestData goods = new GSRequestData();

            foreach (string key in vGoods.Keys) {
                goods.AddNumber(key, vGoods[key]);
            }

            request.Set_Goods(goods);
        }

        if (otherActions != null) {
            GSRequestData actions = new GSRequestData();

            foreach (string key in otherActions.Keys) {
                actions.AddString(key, otherActions[key]);
            }

            request.Set_OtherActions(actions);
        }

        SendOrQueueDurableRequest(request.JSONData);
    }

    /// <summary>
    /// Soft-coin spends use the durable path and are queued when offline, whereas the hard-coin
    /// purchases fail immediately through SendHardRequest.
    /// </summary>
    public void BoughtBoosterWithSoftCoins(string bName, int numBoosters, int sCost) {
        LogEventRequest_BuyBoosterS request = new LogEventRequest_BuyBoosterS();
        request.Set_DataVersion(GetDataVersion());
        request.Set_BName(bName);
        request.Set_BAmount(numBoosters);
        request.Set_SCost(sCost);
        SendOrQueueDurableRequest(request.JSONData);
    }

    public void BoughtBossHelpWithSoftCoins(string helpLevel, int sCost) {
        LogEventRequest_BuyBossHelpS request = new LogEventRequest_BuyBossHelpS();
        request.Set_DataVersion(GetDataVersion());
        request.Set_HelpLevel(helpLevel);
        request.Set_SCost(sCost);
        SendOrQueueDurableRequest(request.JSONData);
    }

    /// <summary>
    /// The wrapper callback runs the caller's action first, then applies nested server data and
    /// session data from the reply. It also runs when the request was queued and later sent from
    /// LateUpdate.
    /// </summary>
    public void LevelComplete(string levelSetName, LevelMode levelMode, long levelNumber, long stars, long score, long SGain, long numFailsBeforeWin, Action<LogEventResponse> responseAction = null) {

        LogEventRequest_LevelComplete request = new LogEventRequest_LevelComplete();
        request.Set_DataVersion(GetDataVersion());
        request.Set_Mode(Level.GetLevelSetId(levelSetName, levelMode));
        request.Set_LevelNumber(levelNumber);
        request.Set_Stars(stars);
        request.Set_Score(score);
        request.Set_SGain(SGain);
        request.Set_FailsBeforeWin(numFailsBeforeWin);

        SendOrQueueDurableRequest(request.JSONData, response => {
            if (responseAction != null) {
                responseAction(response);
            }

            CheckResponseForServerData(response);
            SessionDataManager.Instance.CheckResponseForSessionData(response);
        });
    }

    /// <summary>
    /// Sends a level-start event only for a level beyond the highest start already recorded for
    /// this level set. With "5" stored, replaying level 3 sends nothing, while starting level 6
    /// sends the event and stores "6". A missing or unparsable record counts as -1, so any level
    /// number from 0 upward is sent.
    /// </summary>
    public void DidStartLevel(string levelSetName, LevelMode levelMode, long levelNumber) {
        if (_gsAnalyticsData != null) {
            string levelSetId = Level.GetLevelSetId(levelSetName, levelMode);
            string sendStartString = levelSetId + "_start";

            string oldStartProgress = _gsAnalyticsData.GetString(sendStartString);
            long startedProgress = -1;
            if (oldStartProgress != null) {
                try {
                    startedProgress = Int64.Parse(oldStartProgress);
                } catch (Exception e) {
                    Debug.LogError("DidStartLevel - Parse exception: " + e.Message);
                }
            }

            if (levelNumber > startedProgress) {
                LogEventRequest_LevelStarted request = new LogEventRequest_LevelStarted();
                request.Set_DataVersion(GetDataVersion());
                request.Set_LevelsVersion(GetLevelsVersion());
                request.Set_Mode(levelSetId);
                request.Set_LevelNumber(levelNumber);
                SendOrQueueDurableRequest(request.JSONData);

                _gsAnalyticsData.SaveString(sendStartString, levelNumber.ToString(), true);
            }
        }
    }

    public void BonusesUnlocked(string bonusName) {
        LogEventRequest_UnlockBonus request = new LogEventRequest_UnlockBonus();
        request.Set_DataVersion(GetDataVersion());
        request.Set_BonusName(bonusName);
        SendOrQueueDurableRequest(request.JSONData);
    }

    public void BoosterUnlocked(string bName, long boostersToAward) {
        LogEventRequest_UnlockBooster request = new LogEventRequest_UnlockBooster();
        request.Set_DataVersion(GetDataVersion());
        request.Set_BName(bName);
        request.Set_BAmount(boostersToAward);
        SendOrQueueDurableRequest(request.JSONData);
    }

    public void RoadBlockUnlocked(string roadBlockID, string unlockReason) {
        LogEventRequest_UnlockRoadBlock request = new LogEventRequest_UnlockRoadBlock();
        request.Set_DataVersion(GetDataVersion());
        request.Set_RoadBlockID(roadBlockID);
        request.Set_UnlockReason(unlockReason);
        SendOrQueueDurableRequest(request.JSONData);
    }

    public void BoosterUsed(string bName, long numBoosters) {
        LogEventRequest_UseBooster request = new LogEventRequest_UseBooster();
        request.Set_DataVersion(GetDataVersion());
        request.Set_BName(bName);
        request.Set_BAmount(numBoosters);
        SendOrQueueDurableRequest(request.JSONData);
    }

    /// <summary>
    /// SaveMe, ExtraSlash and EnergyRefill uses share one event type, told apart by the name
    /// string.
    /// </summary>
    public void SaveMeUsed() {
        LogEventRequest_UseTempVGood request = new LogEventRequest_UseTempVGood();
        request.Set_DataVersion(GetDataVersion());
        request.Set_TName("SaveMe");
        SendOrQueueDurableRequest(request.JSONData);
    }

    public void ExtraSlashUsed() {
        LogEventRequest_UseTempVGood request = new LogEventRequest_UseTempVGood();
        request.Set_DataVersion(GetDataVersion());
        request.Set_TName("ExtraSlash");
        SendOrQueueDurableRequest(request.JSONData);
    }

    public void EnergyRefillUsed() {
        LogEventRequest_UseTempVGood request = new LogEventRequest_UseTempVGood();
        request.Set_DataVersion(GetDataVersion());
        request.Set_TName("EnergyRefill");
        SendOrQueueDurableRequest(request.JSONData);
    }
}
