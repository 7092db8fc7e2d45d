using UnityEngine;
using TMPro;
using Ixtefen;

public class MapPlayerInfo : MonoBehaviour
{
	private MapMenu mapMenu;
	private string facebookId;
	private Vector3 oStarContainerPos;
	private int starCount = -1;

	[Header("Linked Objects")]
	public PlayerAvatar playerAvatar;
	public NumberBadge playerBadge;
	public Button avatarButton;
	public Transform starContainer;
	public TextMeshPro starLabel;

	private void Awake()
	{
		oStarContainerPos = starContainer.transform.localPosition;

		playerBadge.SetColors(Color.red, Color.white);
		SetMessageCount(0);
	}

	public void Init(MapMenu aMapMenu)
	{
		mapMenu = aMapMenu;

		// En iOS event update suresi (facebook init suresi)
		// sebebiyle buradaki initte varsa facebook id si direk getiriyoruz.
		SetPlayerAvatar(DataManager.Instance.userData.facebookId);
	}

	public void SetCurrentStarCount(int count)
	{
		if(count == starCount)
			return;

		starCount = count;
		starLabel.text = starCount.ToString();

		float textWidth = starLabel.GetTextWidth(true);
		if(textWidth > 0.15f)
			starContainer.transform.localPosition = new Vector3(oStarContainerPos.x + textWidth - 0.15f, oStarContainerPos.y, oStarContainerPos.z);
	}

	public void UpdateBadge()
	{
		int unreadMessageCount = 0;

		SocialManager socialManager = SocialManager.Instance;
		foreach(ISMessages.Message message in socialManager.messages)
		{
			if(!message.messageStartedProcessing && !message.messageCompletedProcessing)
				unreadMessageCount++;
		}

		SetMessageCount(unreadMessageCount);
	}

	public void SetMessageCount(int count)
	{
		if(count > 0)
		{
			playerBadge.number = count;
			playerBadge.gameObject.SetActive(true);
		}
		else
			playerBadge.gameObject.SetActive(false);
	}

	private void OnMessagesUpdated()
	{
		UpdateBadge();
	}

	private void OnMessageStatusUpdated()
	{
		UpdateBadge();
	}

	private void SetPlayerAvatar(string id)
	{
		if(facebookId == id)
			return;

		facebookId = id;

		if(!string.IsNullOrEmpty(id))
			playerAvatar.Init(id, 113, 113);
		else
			playerAvatar.Clear();
	}

	private void OnFacebookStatusChange(bool status)
	{
		if(GSManager.Instance.IsFacebookLoggedIn())
		{
			string id = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
			SetPlayerAvatar(id);
		}
	}

	public void SetButtonActive(bool active)
	{
		avatarButton.isActive = active;
	}

	private void OnAvatarButtonUp(Button button)
	{
		if(mapMenu != null)
			mapMenu.OnPlayerInfoButtonUp();
	}

	private void OnEnable()
	{
		SubscribeEvents();
		UpdateBadge();
	}

	private void OnDisable()
	{
		UnsubscribeEvents();
	}

	private void OnDestroy()
	{
		UnsubscribeEvents();
	}

	private void SubscribeEvents()
	{
		GSEventManager.OnMessagesUpdated += OnMessagesUpdated;
		GSEventManager.OnMessageStatusUpdated += OnMessageStatusUpdated;
		GSEventManager.OnFacebookAuthChange += OnFacebookStatusChange;
	}

	private void UnsubscribeEvents()
	{
		GSEventManager.OnMessagesUpdated -= OnMessagesUpdated;
		GSEventManager.OnMessageStatusUpdated -= OnMessageStatusUpdated;
		GSEventManager.OnFacebookAuthChange -= OnFacebookStatusChange;
	}
}
