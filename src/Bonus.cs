/*
 * Drives one thrown bonus object. Throw places it, gives it an impulse, scales it in from 0.3 and
 * picks a random spin. Update spins the model, and once the top of the model drops below the
 * bottom of the perspective camera's view, it reports a miss to the controller and hides the
 * object. A touch that picks this object freezes its physics and plays a grow-then-shrink
 * animation that ends in Discard, then tells the controller the bonus was used. Discard hides the
 * object rather than destroying it, so the controller can reuse it after calling Reset.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using miraTo;

/// <summary>
/// Bonuses:
///     None,
///     Bomb,
///     Ice,
///     Buddha,
///     Bamboo,
///     Shield
/// </summary>
public class Bonus : MonoBehaviour {
    /// <summary>
    /// Set by the controller right after instantiation. Missed, the touch handler and the reminder
    /// hand all call through it, so it must be set before any of them run.
    /// </summary>
    [NonSerialized]
    public BonusController controller;

    /// <summary>
    /// Gates touch handling. The controller copies its interaction state here when the bonus is
    /// thrown and whenever interaction is toggled.
    /// </summary>
    [NonSerialized]
    public bool isActive = true;

    [Header("Settings")]
    public BonusType type = BonusType.None;

    /// <summary>
    /// Ranges for the random spin, in degrees per second. Throw draws each axis between min and max
    /// and then flips the sign of y and z at random, so x keeps the sign these values give it.
    /// </summary>
    public Vector3 minRotationSpeed = new Vector3(-25, 20, 20);
    public Vector3 maxRotationSpeed = new Vector3(-60, 50, 50);
    
    [Header("Rotation Animation")]
    public bool rotationAnimSwapXY = false;
    
    [Header("Linked Objects")]
    public Transform model = null;
    public RingAnimation ringAnimation = null;

    /// <summary>
    /// A field initializer, so the camera is read once when the component is created and a later
    /// change to GameController.cameraPerspective is not seen.
    /// </summary>
    private Camera cam = GameController.cameraPerspective;
    private Renderer modelRenderer;
    private Vector3 rotationSpeed = Vector3.zero;
    private Vector3 position;
    private Vector3 startRotation;
    private Rigidbody rigidbody;
    private bool isSelected;
    private Collider collider;

    private bool isBonusTouchTutorialEnabled;
    private bool isBonusTouchReminderEnabled;
    private Transform reminderHand;

    void Awake() {
        modelRenderer = model.GetComponent<Renderer>();
        rigidbody = GetComponent<Rigidbody>();
        collider = GetComponent<Collider>();
        // Kept so Throw can set each new orientation relative to the prefab's original angles.
        startRotation = model.localEulerAngles;
    }

    void Update() {
        float deltaTime = Time.deltaTime;
        // A selected bonus is animating away, and a tutorial bonus is left to the tutorial, so
        // neither spins nor is checked for leaving the screen.
        if (!isSelected && !isBonusTouchTutorialEnabled) {
            if (isBonusTouchReminderEnabled) {
                Vector3 velocity = rigidbody.velocity;
                // While the reminder is shown, the fall is capped at 3 units per second and the
                // other axes are eased each frame: x moves a twentieth of the way toward ±0.4 with
                // its own sign, and z a fifth of the way toward 0. Example: (2, -5, 1) becomes
                // (1.92, -3, 0.8).
                if (velocity.y < -3) {
                    velocity.x += ((velocity.x > 0 ? 1 : -1) * 0.4f - velocity.x) / 20;
                    velocity.y = -3;
                    velocity.z += (0 - velocity.z) / 5;
                    rigidbody.velocity = velocity;
                }
                // While the reminder is shown, the model spins at 30% of the thrown speed.
                model.Rotate(rotationSpeed * deltaTime * 0.3f);

                if (reminderHand != null) {
                    // The hand tilts -35 degrees when the bonus is right of x = 0 and 35 degrees
                    // otherwise.
                    float handAngle = transform.position.x > 0 ? -35 : 35;
                    reminderHand.localRotation = Quaternion.Euler(0, 0, handAngle);
                }
            }
            else {
                model.Rotate(rotationSpeed * deltaTime);
            }
            position = transform.position;
            // Adds the model's full world height, so the miss fires only once the whole model is
            // below the bottom edge, not when its pivot crosses it.
            position.y += modelRenderer.bounds.size.y;
            // if object is off screen
            if (cam.WorldToScreenPoint(position).y < 0) {
                Missed();
            }
        }
    }

    public void Throw(Vector3 position, Vector3 force) {
        transform.position = position;
        rigidbody.AddForce(force, ForceMode.Impulse);
        // HOTween.From animates localScale from 0.3 back to the current scale over half a second,
        // tagged with the game tween id.
        HOTween.From(transform, 0.5f, new TweenParms().
            IntId(Config.tweenIdGame).
            Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f)).
            UpdateType(UpdateType.Update)
        );
        // Rotation
        rotationSpeed.x = UnityEngine.Random.Range(minRotationSpeed.x, maxRotationSpeed.x);
        // The integer Random.Range(0, 2) returns 0 or 1, which gives y and z each a random sign.
        rotationSpeed.y = UnityEngine.Random.Range(minRotationSpeed.y, maxRotationSpeed.y) * ((UnityEngine.Random.Range(0, 2) == 0) ? 1 : -1);
        rotationSpeed.z = UnityEngine.Random.Range(minRotationSpeed.z, maxRotationSpeed.z) * ((UnityEngine.Random.Range(0, 2) == 0) ? 1 : -1);
        if (rotationAnimSwapXY) {
            float tmp = rotationSpeed.x;
            rotationSpeed.x = rotationSpeed.y;
            rotationSpeed.y = tmp;
        }
        // Tutorial bonuses keep their current orientation. Others start turned back from the
        // original angles by one second's worth of spin.
        if (!isBonusTouchTutorialEnabled) {
            model.localEulerAngles = startRotation - rotationSpeed;
        }
    }

    public void BonusTouchTutorialEnabled() {
        isBonusTouchTutorialEnabled = true;
    }
    
    public void RemindBonusTouch() {
        isBonusTouchReminderEnabled = true;
        // A new hand is created on each call and parented to this bonus so it follows it. Discard
        // destroys it.
        reminderHand = (Instantiate(controller.assetManager.GetGameObject("Bonus Reminder Hand")) as GameObject).transform;
        reminderHand.parent = transform;
        reminderHand.localPosition = Vector3.zero;
        reminderHand.localScale = Vector3.one;
        Animator animator = reminderHand.GetComponent<Animator>();
        animator.SetTrigger("Start");
    }

    private void ShowSelectAnim() {
        // Both tweens are built from the scale at the time of the call: first grow to 1.3 times,
        // then shrink to zero, 0.04 s each. The sequence calls Discard when it finishes.
        Tweener tweener1 = HOTween.To(transform, 0.04f, new TweenParms().Prop("localScale", transform.localScale * 1.3f));
        Tweener tweener2 = HOTween.To(transform, 0.04f, new TweenParms().Prop("localScale", Vector3.zero));
        Sequence s = new Sequence(new SequenceParms().
            IntId(Config.tweenIdGame).
            OnComplete(Discard).
            UpdateType(UpdateType.Update)
        );
        s.Append(tweener1);
        s.Append(tweener2);
        s.Play();
        GameObject obj = Instantiate(controller.assetManager.GetGameObject("Bonus Select Animation")) as GameObject;
        obj.transform.position = transform.position;
    }

    private void Missed() {
        controller.OnBonusMissed(this);
        Discard();
    }

    private void Discard() {
        // After a touch the body is already kinematic with zero velocity, so only a free body
        // needs its velocity cleared.
        if (!rigidbody.isKinematic) {
            rigidbody.velocity = Vector3.zero;
        }
        gameObject.SetActive(false);
        // Destroy bonus reminder hand if exists
        if (reminderHand != null) {
            Destroy(reminderHand.gameObject);
            reminderHand = null;
        }
    }

    public void DisableRingAnimation() {
        ringAnimation.Disable();
    }

    /// <summary>
    /// Undoes what touch, tutorial and reminder changed, so a hidden bonus can be thrown again.
    /// GetBonus calls it after reactivating the object. The spin is left for Throw to set.
    /// </summary>
    public void Reset() {
        isActive = true;
        isSelected = false;
        isBonusTouchTutorialEnabled = false;
        isBonusTouchReminderEnabled = false;
        collider.enabled = true;
        rigidbody.isKinematic = false;
        rigidbody.velocity = Vector3.zero;
        transform.localScale = Vector3.one;
    }
    
    /// <summary>
    /// EasyTouch raises this for every touch, so each enabled bonus checks whether the picked
    /// object is its own. Velocity is zeroed before the body becomes kinematic, and the collider is
    /// disabled, which removes the bonus from further picking.
    /// </summary>
    private void On_TouchStart(Gesture gesture) {
        if (isActive && !isSelected) {
            if(gesture.GetCurrentPickedObject() == gameObject) {
                isSelected = true;
                collider.enabled = false;
                rigidbody.velocity = Vector3.zero;
                rigidbody.isKinematic = true;
                ShowSelectAnim();
                controller.OnBonusTouched(this);
            }
        }
    }

    /// <summary>
    /// Enum.Parse is case-sensitive. Null, empty or unknown names make it throw, and that throw is
    /// swallowed, so they yield None. A numeric string parses to that value even if it names no
    /// member.
    /// </summary>
    public static BonusType GetType(string type) {
        BonusType result = BonusType.None;
        try {
            result = (BonusType)Enum.Parse(typeof(BonusType), type);
        }
        catch (Exception) { }
        return result;
    }

    /// <summary>
    /// Subscribing on enable and unsubscribing on disable means a hidden bonus ignores touches and
    /// game resets. OnDestroy unsubscribes as well.
    /// </summary>
    void OnEnable() {
        SubscribeEvent();
    }

    void OnDisable() {
        UnsubscribeEvent();
    }

    void OnDestroy() {
        UnsubscribeEvent();
    }

    protected virtual void SubscribeEvent() {
        EasyTouch.On_TouchStart += On_TouchStart;
        // A game reset hides each enabled bonus through Discard without reporting a miss.
        EventManager.OnGameReset += Discard;
    }
    
    protected virtual void UnsubscribeEvent() {
        EasyTouch.On_TouchStart -= On_TouchStart;
        EventManager.OnGameReset -= Discard;
    }
}
