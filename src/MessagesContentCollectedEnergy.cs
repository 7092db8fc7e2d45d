/*
 * Shows the collected energy count on a number badge and fires a Bounce animator trigger when the
 * count changes. Start sets the badge colours and the first value without animation. After that,
 * each energy-received-from-friend event rereads the count from the data manager and bounces the
 * badge.
 */
using UnityEngine;

public class MessagesContentCollectedEnergy : MonoBehaviour
{
	private DataManager dataManager;
	private Animator animator;

	private int energyCount;

	[Header("Linked Objects")]
	public NumberBadge badge;
	public SpriteRenderer fx;

	private void Awake ()
	{
		dataManager = DataManager.Instance;

		animator = GetComponent<Animator> ();
	}

	private void Start ()
	{
		badge.SetColors (new Color (0f, 0f, 0f, 0.55f), Color.white);
		ChangeCount (dataManager.collectedEnergyCount, false);
	}

	private void ChangeCount (int anEnergyCount, bool withAnimation = true)
	{
		// A value equal to the stored count, which starts at 0, leaves the badge and animator
		// untouched.
		if (energyCount == anEnergyCount) {
			return;
		}

		energyCount = badge.number = anEnergyCount;

		if (withAnimation) {
			animator.SetTrigger ("Bounce");
		}
	}

	private void OnEnergyReceivedFromFriend (int count)
	{
		// The event's own count is ignored; the total is always reread from the data manager.
		ChangeCount (dataManager.collectedEnergyCount);
	}

	private void OnEnable ()
	{
		EventManager.OnEnergyReceivedFromFriend += OnEnergyReceivedFromFriend;
	}
	
	private void OnDisable ()
	{
		UnregisterEvents ();
	}
	
	private void OnDestroy ()
	{
		UnregisterEvents ();
	}

	/// <summary>
	/// Runs from both OnDisable and OnDestroy, and OnEnable subscribes again when the object is
	/// re-enabled.
	/// </summary>
	private void UnregisterEvents ()
	{
		EventManager.OnEnergyReceivedFromFriend -= OnEnergyReceivedFromFriend;
	}
}
