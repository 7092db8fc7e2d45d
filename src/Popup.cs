using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ixtefen;
using miraTo;
using Holoville.HOTween;

/// <summary>
/// Class that manages logic and state of a pop-up
/// </summary>
public class Popup : MonoBehaviour
{
    // constants
    private const float popupStartZ = -2.0f; // top-most popup's z index
    private const float popupBetweenSpace = .75f; // space between every two popups

    /// <summary>
    /// This enum determines the type of a Popup and changes the Popup's configures
    /// </summary>
    public PopupType type;

    /// <summary>
    /// Content prefab to put in content area of the popup
    /// </summary>
    public GameObject contentPrefab;
    private PopupContent _content;

    // properties

    private bool _titleVisible = false;
    /// <summary>
    /// Is title visible or not
    /// </summary>
    public bool titleVisible
    {
        get { return _titleVisible; }
        set { ShowTitle( value ); }
    }
    
    private string _titleText = string.Empty;
    /// <summary>
    /// Title text
    /// </summary>
    public string titleText
    {
        get { return _titleText; }
        set { SetTitleText( value ); }
    }

    private bool _closeButtonVisible = true;
    /// <summary>
    /// Is close button visible or not
    /// </summary>
    public bool closeButtonVisible
    {
        get { return _closeButtonVisible; }
        set { ShowCloseButton( value ); }
    }
    
    private int _zIndex = -1; // -1 means not initialized yet
    /// <summary>
    /// z index of popup. Higher z index means closer to camera.
    /// </summary>
    public int zIndex
    {
        get { return _zIndex; }
        set { SetZIndex( value ); }
    }

    bool isScreenLocked;

    private bool isButtonsEnabled = true;

    //

    /// <summary>
    /// Content area of the Popup
    /// </summary>
    public PopupContent content
    {
        get { return _content; }
    }

    /// <summary>
    /// Gets close callback method receiver object
    /// </summary>
    public GameObject closeReceiverObject
    {
        get { return _closeReceiverObject; }
    }

    /// <summary>
    /// Gets close callback method name
    /// </summary>
    public string closeCallBackMethodName
    {
        get { return _closeCallBackMethodName; }
    }

    /// <summary>
    /// Gets bottom popup, associated with specified Popup
    /// </summary>
    public BottomPopup bottomPopup
    {
        get { return _bottomPopup; }
    }

    //

    private enum PopupStatus
    {
        WillVisible,
        Visible,
        WillInvisible,
        Invisible
    }


    private PopupStatus status = PopupStatus.Invisible;

    private bool destroyWhenClosed = true;

    private Popup nextPopupAfterClose;
    private bool nextPopupShowsWithAnim;
    
    /// <summary>
    /// Controller of this popup
    /// </summary>
    public PopupController controller;

    private Vector3 defaultPopupDisappearPos;
    private Vector3 defaultPopupScale;
    
    private int _openedPopupCount = 0;

    private BottomPopup _bottomPopup;

    private Shake _shake;
    
    private GameObject _closeReceiverObject;
    private string _closeCallBackMethodName;
    
    //

    // components
    private SpriteRenderer backgroundRenderer;

    // linked objects
    public Transform popupContainer;
    public Button buttonClose;
    public PopupTitle title;
    public GameObject contentContainer;
    public Transform popupBg;
    public GameObject background;

    //

    // settings
    public float backgroundAlpha = .8f;

    //

    void Awake()
    {
        backgroundRenderer = background.GetComponent<SpriteRenderer>();
        defaultPopupScale = popupContainer.localScale;

        // adjusting background sprite size
        var bgSize = backgroundRenderer.sprite.bounds.size;
        float widthOffset = 25.0f * Config.pixelToPointRatio; // some offset because of background overlapping issue 
        float wScale = (Device.orthoScreenWidth + widthOffset) / bgSize.x;
        float hScale = (Device.orthoScreenHeight + widthOffset) / bgSize.y;

        if (type != PopupType.FullScreen)
        {
            background.transform.localScale = new Vector3(wScale, hScale, 1);
        }
        else
        {
            float scale = Mathf.Max(wScale, hScale);
            background.transform.localScale = new Vector3(scale, scale, 1);

            if (buttonClose != null)
            {
                Vector3 pos = buttonClose.transform.localPosition;
                pos.x = Device.orthoScreenWidth * 0.5f - Config.uiContentMargin - buttonClose.size.x * 0.5f;
                buttonClose.transform.localPosition = pos;
            }
        }

        // set background to transparent at first
        Color bgColor = backgroundRenderer.color;
        bgColor.a = 0;
        backgroundRenderer.color = bgColor;

        if (type != PopupType.Transparent)
        {
            // set defaultPopupDisappearPos
            defaultPopupDisappearPos = popupContainer.localPosition;
            defaultPopupDisappearPos.y = (Device.orthoScreenHeight +
                                          popupBg.GetComponent<Renderer>().bounds.size.y) / 2.0f;
            popupContainer.localPosition = defaultPopupDisappearPos;
        }
    }

    /// <summary>
    /// Shows or hides Title
    /// </summary>
    /// <param name="show"></param>
    public void ShowTitle(bool show)
    {
        if (type == PopupType.Transparent || type == PopupType.FullScreen || _titleVisible == show)
        {
            return;
        }

        title.gameObject.SetActive(show);

        _titleVisible = show;
    }

    /// <summary>
    /// Sets Title text
    /// </summary>
    /// <param name="text"></param>
    public void SetTitleText(string text)
    {
        if (type == PopupType.Transparent || type == PopupType.FullScreen)
        {
            return;
        }

        if ( ! _titleVisible )
        {
            ShowTitle( true );
        }
        
        _titleText = text;
        title.SetText(text);
    }

    /// <summary>
    /// Sets Content of Popup
    /// </summary>
    /// <param name="contentPrefab"></param>
    /// <returns>Instance of PopupContent</returns>
    public PopupContent SetContent(GameObject contentPrefab)
    {
        if (contentPrefab == null)
        {
            // remove current content

            if (_content != null)
            {
                if (Application.isEditor)
                {
                    DestroyImmediate(_content.gameObject);
                }
                else
                {
                    Destroy(_content.gameObject);
                }

                _content = null;
            }
        }
        else
        {
            GameObject go = Instantiate(contentPrefab) as GameObject;
            PopupContent pc = go.GetComponent<PopupContent>();

            if (pc != null)
            {
                if (_content != null)
                {
                    if (Application.isEditor)
                    {
                        DestroyImmediate(_content.gameObject);
                    }
                    else
                    {
                        Destroy(_content.gameObject);
                    }
                }

                _content = pc;
                _content.popup = this;

                go.transform.parent = contentContainer.transform;
                go.layer = contentContainer.layer;
                go.transform.localPosition = Vector3.zero;
            }
            else
            {
                // destroy it

                if (Application.isEditor)
                {
                    DestroyImmediate(go);
                }
                else
                {
                    Destroy(go);
                }

                Debug.LogError("Popup Content not found!");
            }
        }

        return _content;
    }

    /// <summary>
    /// Shows or hides Close button
    /// </summary>
    /// <param name="show"></param>
    public void ShowCloseButton(bool show)
    {
        if (type == PopupType.Transparent || _closeButtonVisible == show)
        {
            return;
        }

        buttonClose.gameObject.SetActive(show);

        _closeButtonVisible = show;
    }

    #region Show & Close

    /// <summary>
    /// Shows Popup
    /// </summary>
    /// <param name="withBackgroundAnimation"></param>
    /// <param name="withShowAnimation"></param>
    public void Show(bool withBackgroundAnimation = true, bool withShowAnimation = true)
    {
        if (status == PopupStatus.WillVisible || status == PopupStatus.Visible)
        {
            return;
        }

        OnWillEnterScreen();

        // show popup
        if (type != PopupType.Transparent)
        {
            Vector3 targetPopupPos = popupContainer.localPosition;
            targetPopupPos.y = _bottomPopup == null ? 0.0f : 0.32f;

            if (withShowAnimation && type != PopupType.FullScreen)
            {
                HOTween.To(popupContainer, .4f, new TweenParms()
                    .Prop("localPosition", targetPopupPos)
                    .Ease(EaseType.EaseOutExpo)
                    .OnComplete(OnEnterScreen));
            }
            else
            {
                popupContainer.localPosition = targetPopupPos;
                OnEnterScreen();
            }
        }
        else if (type == PopupType.Transparent)
        {
            popupContainer.gameObject.SetActive(true);
            if (withShowAnimation)
            {
                HOTween.From(popupContainer, .2f, new TweenParms()
                    .Prop("localScale", new Vector3(.3f, .3f, 1))
                    .Ease(EaseType.EaseOutBack)
                    .OnComplete(OnEnterScreen));
            }
            else
            {
                OnEnterScreen();
            }
        }

        // show background

        if (backgroundAlpha > 0)
        {
            background.SetActive(true);
            Color bgColor = backgroundRenderer.color;
            bgColor.a = backgroundAlpha;

            if (withBackgroundAnimation && type != PopupType.FullScreen)
            {
                HOTween.To(backgroundRenderer, 0.3f, new TweenParms()
                    .Prop("color", bgColor));
            }
            else
            {
                backgroundRenderer.color = bgColor;
            }
        }
        else
        {
            background.SetActive(false);
        }

        // show BottomPopup
        if (_bottomPopup != null)
        {
            _bottomPopup.Show(withShowAnimation);
        }
    }

    /// <summary>
    /// Closes the Popup with an animation
    /// </summary>
    /// <param name="destroy"></param>
    /// <param name="withAnimation"></param>
    public void Close(bool destroy = true, bool withAnimation = true)
    {
        if (status == PopupStatus.WillInvisible || status == PopupStatus.Invisible)
        {
            return;
        }

        destroyWhenClosed = destroy;

        OnWillExitScreen();

        // close popup
        if (type != PopupType.Transparent && type != PopupType.FullScreen)
        {
            Vector3 targetPopupPos = defaultPopupDisappearPos;
            targetPopupPos.z = popupContainer.localPosition.z;

            if (withAnimation)
            {
                HOTween.To(popupContainer, .5f, new TweenParms()
                    .Prop("localPosition", targetPopupPos)
                    .Ease(EaseType.EaseInBack)
                    .OnComplete(OnExitScreen));
            }
            else
            {
                if (!destroy)
                {
                    popupContainer.localPosition = targetPopupPos;
                }

                OnExitScreen();
            }
        }
        else if (type == PopupType.Transparent)
        {
            if (withAnimation)
            {
                HOTween.To(popupContainer, .3f, new TweenParms()
                    .Prop("localScale", new Vector3(.5f, .5f, 1))
                    .Ease(EaseType.EaseInBack)
                    .OnComplete(OnExitScreen));
            }
            else
            {
                OnExitScreen();
            }
        }
        else
        {
            StartCoroutine(OnExitScreen(0.1f));
        }

        // close background
        if (type != PopupType.FullScreen && withAnimation && backgroundAlpha > 0 && nextPopupAfterClose == null)
        {
            Color bgColor = backgroundRenderer.color;
            bgColor.a = 0;
            HOTween.To(backgroundRenderer, .25f, new TweenParms()
                .Prop("color", bgColor)
                .Delay(.2f));
        }

        // close BottomPopup
        if (_bottomPopup != null)
        {
            _bottomPopup.Close(destroy, withAnimation);
        }
    }

    /// <summary>
    /// Destroys Popup immediately. Note: Popup::Close() may be a better option.
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);

        if (_bottomPopup)
        {
            Destroy(_bottomPopup.gameObject);
        }
    }

    /// <summary>
    /// Sets a new popup to appear after close animation
    /// </summary>
    /// <param name="nextPopup"></param>
    /// <param name="withAnimation"></param>
    public void SetNextPopup(Popup nextPopup, bool withAnimation = true)
    {
        nextPopupAfterClose = nextPopup;
        nextPopupShowsWithAnim = withAnimation;
    }

    /// <summary>
    /// Sets the method to call when Popup is closed.
    /// The method signature must not have any argument.
    /// </summary>
    /// <param name="receiver">Receiver object. Use the object of controller class</param>
    /// <param name="methodName">Method name to call</param>
    public void SetCloseCallBack(GameObject receiver, string methodName)
    {
        _closeReceiverObject = receiver;
        _closeCallBackMethodName = methodName;
    }

    #endregion

    #region

    /// <summary>
    /// Enables or disables all buttons inside of popup
    /// </summary>
    /// <param name="enable"></param>
    public void ChangeButtonStatus(bool enable)
    {
        if (isButtonsEnabled == enable)
        {
            return;
        }

        isButtonsEnabled = enable;

        if (content != null)
        {
            content.OnButtonStatusChanged(enable);
        }

        if (type != PopupType.Transparent && buttonClose != null)
        {
            buttonClose.isActive = enable;
        }

        if (_bottomPopup != null)
        {
            _bottomPopup.ChangeButtonStatus( enable );
        }
    }

    /// <summary>
    /// Shakes the Popup
    /// </summary>
    /// <param name="magnitude">Magmitute of shake</param>
    /// <param name="time">Time of shake</param>
    /// <param name="maxMagnituteTime">Time of applying Max value</param>
    public void Shake(float magnitude, float time, float maxMagnituteTime = 0)
    {
        if (_shake == null)
        {
            _shake = gameObject.AddComponent<Shake>();
        }

        _shake.StartShake(magnitude,time,maxMagnituteTime);
    }

    #endregion


    #region BottomPopup

    /// <summary>
    /// Adds BottomPopup. NOTE: Do not use it manually.
    /// BottomPopup adds the parent Popup by itself.
    /// </summary>
    /// <param name="popup"></param>
    public void AddBottomPopup(BottomPopup popup)
    {
        if (_bottomPopup != null)
        {
            return;
        }

        _bottomPopup = popup;
        
        // move it to the background
        UpdateBottomPopupZ();
    }
    
    /// <summary>
    /// Sets BottomPopup's Z position according to parent Popup's Z position
    /// </summary>
    void UpdateBottomPopupZ()
    {
        if (_bottomPopup == null)
        {
            return;
        }
        
        Vector3 pos = _bottomPopup.transform.position;
        pos.z = contentContainer.transform.position.z;
        _bottomPopup.transform.position = pos;
    }

    #endregion

    #region zIndex

    /// <summary>
    /// Sets zIndex
    /// </summary>
    /// <param name="z"></param>
    void SetZIndex(int z)
    {
        if (z == _zIndex)
        {
            return;
        }

        _zIndex = z;

        Vector3 pos = transform.position;
        pos.z = popupStartZ - z * popupBetweenSpace;
        transform.position = pos;
        
        // update BottomPopup z
        if (_bottomPopup != null)
        {
            UpdateBottomPopupZ();
        }
    }

    #endregion

    #region Button Events
    
    /// <summary>
    /// This function is executed by Button
    /// </summary>
    /// <param name="button"></param>
    public void On_ButtonUp(Button button)
    {
        if (button.buttonName == "Close")
        {
            if (_content != null)
            {
                _content.OnCloseButtonPressed();
            }
            else
            {
                Close();
            }
        }
    }
    #endregion
    
    #region Screen Status

    private void OnWillEnterScreen()
    {
        status = PopupStatus.WillVisible;
        ChangeButtonStatus( false );

        if (_content != null)
        {
            _content.OnWillEnterScreen();
        }

        if (controller != null)
        {
            controller.OnPopupVisible(this);
        }
    }

    private void OnEnterScreen()
    {
        status = PopupStatus.Visible;

        if ( ! isScreenLocked )
        {
            ChangeButtonStatus( true );
        }

        if (_content != null)
        {
            _content.OnEnterScreen();
        }
    }

    private void OnWillExitScreen()
    {
        status = PopupStatus.WillInvisible;
        ChangeButtonStatus( false );

        if (_content != null)
        {
            _content.OnWillExitScreen();
        }
    }

    IEnumerator OnExitScreen(float delay)
    {
        yield return StartCoroutine(Utils.WaitForSecondsIgnoreTimeScale(delay));
        OnExitScreen();
    }

    private void OnExitScreen()
    {
        status = PopupStatus.Invisible;


        if (_content != null)
        {
            _content.OnExitScreen();
        }

        if (nextPopupAfterClose != null)
        {
            nextPopupAfterClose.Show(false, nextPopupShowsWithAnim);
        }

        if (_closeReceiverObject != null && _closeCallBackMethodName != null)
        {
            _closeReceiverObject.SendMessage(_closeCallBackMethodName);
        }

        // tell the parent that Popup screen is Invisible
        if (controller != null)
        {
            controller.OnPopupInvisible(this);
        }

        if (destroyWhenClosed)
        {
            Destroy(gameObject);
        }
        else
        {
            background.SetActive(false);

            if (type == PopupType.Transparent || type == PopupType.FullScreen)
            {
                popupContainer.gameObject.SetActive(false);
                popupContainer.localScale = defaultPopupScale;
            }
        }
    }

    #endregion

    #region Event listeners

    /// <summary>
    /// Deal with Controller
    /// </summary>
    /// <param name="popup"></param>
    void OnNewPopupVisible(Popup popup)
    {
        if (popup != this && popup.zIndex > _zIndex) // if it's another popup and it's underlying this popup
        {
            _openedPopupCount ++;

            if ( _openedPopupCount == 1 )
            {
                ChangeButtonStatus( false );
            }
        }
    }

    void OnNewPopupInvisible(Popup popup)
    {
        if (popup != this && popup.zIndex > _zIndex) // if it's another popup and it's underlying this popup
        {
            _openedPopupCount --;

            if (_openedPopupCount <= 0 && ! isScreenLocked )
            {
                ChangeButtonStatus( true );
            }
        }
    }

    /// <summary>
    /// Deal with mobile physical back button
    /// </summary>
    void OnPhysicalBackButtonPressed()
    {
        if (isButtonsEnabled) // if buttons are enabled
        {
            if (buttonClose == null ||
                (buttonClose != null && buttonClose.isActive && _closeButtonVisible)) // tell only visible popups
            {
                if (_content != null)
                {
                    _content.OnPhysicalBackButtonPressed();
                }
            }
        }
    }

    void OnScreenLock()
    {
        isScreenLocked = true;
        ChangeButtonStatus( false );
    }

    void OnScreenUnlock()
    {
        isScreenLocked = false;

        if (status == PopupStatus.Visible && _openedPopupCount <= 0)
        {
            ChangeButtonStatus(true);
        }
    }

    void OnEnable()
    {
        // subscribe to other popup's events
        EventManager.OnPopupVisible += OnNewPopupVisible;
        EventManager.OnPopupInvisible += OnNewPopupInvisible;

        // subscribe for physical back button
        EventManager.OnPhysicalBackButtonPressed += OnPhysicalBackButtonPressed;

        // subscribing events for lock & unlock screen
        GSEventManager.OnScreenLock += OnScreenLock;
        GSEventManager.OnScreenUnlock += OnScreenUnlock;
    }

    void OnDisable()
    {
        UnsubscribeEvent();
    }

    void OnDestroy()
    {
        UnsubscribeEvent();
        
        // inform controler about my destroying
        if (controller != null)
        {
            controller.OnPopupDestroyed(this);
        }
    }

    private void UnsubscribeEvent()
    {
        // unsubscribe from other popup's events
        EventManager.OnPopupVisible -= OnNewPopupVisible;
        EventManager.OnPopupInvisible -= OnNewPopupInvisible;

        // unsubscribe from physical back button
        EventManager.OnPhysicalBackButtonPressed -= OnPhysicalBackButtonPressed;

        // unsubscribing events for lock & unlock screen
        GSEventManager.OnScreenLock -= OnScreenLock;
        GSEventManager.OnScreenUnlock -= OnScreenUnlock;
    }

    #endregion
}
