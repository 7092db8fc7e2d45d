/*
 * Drives a hand sprite that demonstrates a slash, tap or point gesture. It combines an Animator, a
 * HOTween slide and a Vectrosity line. Each Start*Animation call records the mode and sets the
 * Animator parameters. OnHandTouchDown and OnHandAnimDidFinish are private with no caller here and
 * are reached by name from outside: the first starts the slide, the second repeats a slash or ends
 * the run. Stop asks the current gesture to end. For slashes it fades out and destroys the line
 * and waits for the Animator before clearing isPlaying and notifying the receiver with
 * SendMessage. While the game is paused or a popup layer is visible, the Animator's speed is zero.
 */
using UnityEngine;
using Holoville.HOTween;
using Vectrosity;
using miraTo;

public class TutorialHand : MonoBehaviour {
    private enum HandAnimType {
        None = 0,
        Slash,
        Tap,
        Point
    }

    // -------- LINKED OBJECTS

    [Header("Linked Objects")]
    public SpriteRenderer imageRenderer;

    // -------- SPRITES
    [Header("Sprites")]
    public Sprite handSprite;
    public Sprite arrowSprite;

    // -------- MATERIALS
    [Header("Mateials")]
    public Material dashlineMaterial;

	private Animator		animator;

    private HandAnimType    animType;
    private bool            willAnimStop;
    private bool            willDestroy;

    /// <summary>
    /// Guards every Start*Animation call: a new gesture is ignored until the current one has
    /// finished or been stopped.
    /// </summary>
    private bool            isPlaying;

    // For slash animation
    private Vector3         slashPoint1;
    private Vector3         slashPoint2;
    private VectorLine      dashline;
    private GameObject      dashlineGo;
    private Vector3[]       dashlinePoints;
    private Tweener         tween;

    // CALLBACK
    public GameObject receiverObject;
    public string receiverAnimDidFinishMethodName;

	void Awake() {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Only the SpriteRenderers of direct children are moved to the layer; a null or empty name
    /// keeps the prefab's layers.
    /// </summary>
    public void Init(string sortingLayerName) {
        if (!string.IsNullOrEmpty(sortingLayerName)) {
            foreach (Transform subTransform in transform) {
                SpriteRenderer subRenderer = subTransform .GetComponent<SpriteRenderer>();
                if (subRenderer != null) {
                    subRenderer.sortingLayerName = sortingLayerName;
                }
            }
        }
    }

    public void UseArrowSprite() {
        imageRenderer.sprite = arrowSprite;
    }

    public void UseHandSprite() {
        imageRenderer.sprite = handSprite;
    }
    
    public void StartSlashAnimation(Vector2 startPoint, Vector2 endPoint) {
        if (isPlaying) return;

        animType = HandAnimType.Slash;
        isPlaying = true;
        willAnimStop = false;

        // Pushes both ends outward by 0.5 units along the slash. For (0,0) to (4,0), length is
        // (-0.5,0), giving slash points (-0.5,0) and (4.5,0). Equal start and end points normalise
        // to zero, and the slash then has no length.
        Vector2 length = (startPoint - endPoint).normalized * 0.5f;
        slashPoint1 =  startPoint + length;
        slashPoint2 =  endPoint - length;

        // Rotate hand for sliding
        transform.localRotation = Quaternion.Euler(0f, 0f, Math.Angle2D(1f, 0f, (slashPoint1.x - slashPoint2.x), (slashPoint1.y - slashPoint2.y)) + 180f);

        // Both line points start at the slash start. The slide's update callback moves the second
        // point to the hand, so the line grows behind it.
        dashlinePoints = new Vector3[] { slashPoint1, slashPoint1 };
        // Each slash gets its own copy of dashlineMaterial, so fading it leaves the shared
        // material untouched; DestroyDashline frees the copy.
        dashline = new VectorLine("Slash Dashline", dashlinePoints, new Material(dashlineMaterial), Config.dashlineThickness, LineType.Continuous);
        dashline.layer = LayerMask.NameToLayer(Config.layerNameUI);
        dashline.textureScale = 1f;

        dashlineGo = dashline.vectorObject;

        StartSlashAnim();
    }

    public void StartTapAnimation(Vector2 point, float angle = 0f) {
        if (isPlaying) return;

        animType = HandAnimType.Tap;
        isPlaying = true;
        willAnimStop = false;

        StartTapAnim(point, angle);
    }

    public void StartPointAnimation(Vector2 point, float angle = 0f) {
        if (isPlaying) return;

        animType = HandAnimType.Point;
        isPlaying = true;
        willAnimStop = false;
        
        StartPointAnim(point, angle);
    }

    /// <summary>
    /// For a slash, isPlaying stays true until OnHandAnimDidFinish sees willAnimStop, and only then
    /// is the receiver notified. Tap and point are marked finished here with no callback from Stop.
    /// When nothing is playing the call returns early, so destroy is not recorded. Otherwise the
    /// destruction happens only on the next OnHandAnimDidFinish.
    /// </summary>
    public void Stop(bool destroy = false) {
        if (!isPlaying) return;

        if (animType == HandAnimType.Slash)
        {
            if (tween != null)
            {
                HOTween.Kill(tween);
                tween = null;
            }
            
            willAnimStop = true;
            FadeOutDashline(0.2f, "DestroyDashline");
            animator.SetTrigger("End");
        }
        else if (animType == HandAnimType.Tap) {
            animator.SetTrigger("Tap End");

            isPlaying = false;
        }
        else if (animType == HandAnimType.Point) {
            animator.SetTrigger("Point End");

            isPlaying = false;
        }

        willDestroy = destroy;
    }

    /// <summary>
    /// While playing, destruction waits until OnHandAnimDidFinish; otherwise the GameObject is
    /// destroyed at once.
    /// </summary>
    public void Destroy()
    {
        if (isPlaying)
        {
            willDestroy = true;
        }
        else {
            Destroy(gameObject);
        }
    }

    private void Pause() {
        animator.speed = 0f;
    }

    private void Resume() {
        animator.speed = 1f;
    }

    private void StartSlashAnim() {
        transform.position = slashPoint1;
        animator.SetBool("Tap", false);
        animator.SetBool("Touch Down", true);
        animator.SetBool("Touch Up", false);
        animator.SetBool("Point", false);
        animator.SetTrigger("Start");
    }

    private void StartSlashSlideAnimation() {
        float distance = Vector3.Distance(slashPoint1, slashPoint2);
        // The slide moves at 3 units per second, so a 6-unit slash takes 2 seconds.
        float duration = distance / 3f;

        tween = HOTween.To(this.transform, duration, new TweenParms()
                          .IntId(Config.tweenIdGame)
                          .Prop("position", slashPoint2)
                          .Ease(EaseType.EaseInOutSine)
                          .OnStart(OnSlashSlideStart)
                          .OnUpdate(OnSlashSlideUpdate)
                          .OnComplete(OnSlashSlideAnimDidFinish)
                          );
    }

    /// <summary>
    /// A repeated slash reuses the line that the previous run faded to alpha 0, so the colour goes
    /// back to opaque white here.
    /// </summary>
    private void OnSlashSlideStart () {
        if (dashline != null && dashline.material != null) {
            dashline.material.color = Color.white;
        }
    }

    private void OnSlashSlideUpdate () {
        // Moves the line's end to the hand's current position before the redraw.
        dashlinePoints[1] = transform.position;
        if (dashline != null)
        {
            dashline.Draw3D();
        }
        else
        {
            Debug.Log("!!! ERRRR");
        }
    }

    /// <summary>
    /// Fades the line without destroying it, so the next repetition of the slash can reuse it.
    /// </summary>
    private void OnSlashSlideAnimDidFinish() {
        tween = null;
        animator.SetBool("Touch Up", true);
        
        FadeOutDashline(0.4f);
    }

    private void FadeOutDashline(float time, string OnCompleteFuncName = null) {
        TweenParms tweenParm = new TweenParms();
        tweenParm.IntId(Config.tweenIdGame);
        tweenParm.Prop("color", new Color(1f, 1f, 1f, 0f));
        // The completion is sent by name to this GameObject; this is how Stop reaches
        // DestroyDashline.
        if (OnCompleteFuncName != null) tweenParm.OnComplete(gameObject, OnCompleteFuncName, null);
        HOTween.To(dashline.material, time, tweenParm);
    }

    /// <summary>
    /// Destroys both the line object and its material copy. The null check makes a later call do
    /// nothing, as when OnDestroy follows a stopped slash.
    /// </summary>
    private void DestroyDashline() {
        if (dashline == null) return;

        Destroy(dashlineGo);
        Destroy(dashline.material);
        dashline = null;
        dashlineGo = null;
    }

    private void TriggerAnimDidFinishCallback()
    {
        if (receiverObject != null && receiverAnimDidFinishMethodName != null)
        {
            receiverObject.SendMessage(receiverAnimDidFinishMethodName);
        }
    }

    private void StartTapAnim(Vector2 point, float angle) {
        transform.position = point;
        // An angle of exactly 0 leaves the current rotation in place, so a rotation left by an
        // earlier slash carries over.
        if (angle != 0f) {
            transform.localRotation = Quaternion.Euler(0f, 0f, angle);
        }

        animator.SetBool("Tap", true);
        animator.SetBool("Touch Down", false);
        animator.SetBool("Touch Up", false);
        animator.SetBool("Point", false);
        animator.SetTrigger("Start");
    }

    private void StartPointAnim(Vector2 point, float angle) {
        transform.position = point;
        if (angle != 0f) {
            transform.localRotation = Quaternion.Euler(0f, 0f, angle);
        }

        animator.SetBool("Tap", false);
        animator.SetBool("Touch Down", false);
        animator.SetBool("Touch Up", false);
        animator.SetBool("Point", true);
        animator.SetTrigger("Start");
    }

    private void OnHandTouchDown() {
        StartSlashSlideAnimation();
    }

    private void OnHandTouchUp() { }

    /// <summary>
    /// After a Stop on a slash, willAnimStop ends the run here. Otherwise slashes loop, taps end
    /// with the callback, and points leave isPlaying as Stop set it.
    /// </summary>
    private void OnHandAnimDidFinish() {
        // Check for STOP
        if (willAnimStop)
        {
            willAnimStop = false;
            isPlaying = false;

            // Trigger the anim did finish callback
            TriggerAnimDidFinishCallback();
        }
        else if (animType == HandAnimType.Slash)
        {
            // REPEAT 
            StartSlashAnim();
        }
        else if (animType == HandAnimType.Tap)
        {
            isPlaying = false;

            // Trigger the anim did finish callback
            TriggerAnimDidFinishCallback();
        }

        // if will destroy
        if (willDestroy) { Destroy(gameObject); }
    }
    
    #region Events
    
    /// <summary>
    /// Handlers are added while enabled and removed in both OnDisable and OnDestroy; removing a
    /// delegate that is not subscribed has no effect in C#.
    /// </summary>
    void OnEnable() {
        EventManager.OnGamePause   += Pause;
        EventManager.OnGameResume  += Resume;
        EventManager.OnPopupLayerVisible   += Pause;
        EventManager.OnPopupLayerInvisible += Resume;
    }
    
    void OnDisable() {
        UnregisterEvents();
    }
    
    void OnDestroy() {
        UnregisterEvents();
        DestroyDashline();
    }
    
    void UnregisterEvents() {
        EventManager.OnGamePause -= Pause;
        EventManager.OnGameResume -= Resume;
        EventManager.OnPopupLayerVisible   -= Pause;
        EventManager.OnPopupLayerInvisible -= Resume;
    }
    
    #endregion
}
