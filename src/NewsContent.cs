using System.IO;
using UnityEngine;

/// <summary>
/// Shows a news item from the server (title, text, cached image); its button dismisses it, opens
/// its link, or buys its in-app product.
/// </summary>
public class NewsContent : PopupContent
{
	[Header("Linked Objects")]
	public TMPro.TextMeshPro descLabel;
	public SpriteRenderer imageRenderer;
	public StandardButton actionButton;

	private SessionDataManager.NewsItem newsItem;

	public void Init(SessionDataManager.NewsItem aNewsItem)
	{
		newsItem = aNewsItem;

		popup.SetTitleText(newsItem.title);
		descLabel.text = newsItem.text;
		actionButton.text = string.IsNullOrEmpty(newsItem.buttonText) ? I2.Loc.LocalizationManager.GetTermTranslation("BUTTON/OK") : newsItem.buttonText;

		ShowImage();
		LogEvent("Open");
	}

	private void ShowImage()
	{
		string cachePath = NewsManager.Instance.GetCachePath(newsItem);

		if (string.IsNullOrEmpty(newsItem.imageURL) || !NewsManager.Instance.IsCacheExists(cachePath))
		{
			imageRenderer.gameObject.SetActive(false);
			return;
		}

		Texture2D texture = new Texture2D(1, 1);
		texture.LoadImage(File.ReadAllBytes(cachePath));
		imageRenderer.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

	private void On_ButtonUp(Button button)
	{
		if (button != actionButton)
		{
			return;
		}

		if (newsItem.actionType == SessionDataManager.NewsItemAction.Link && !string.IsNullOrEmpty(newsItem.actionLinkURL))
		{
			Application.OpenURL(newsItem.actionLinkURL);
		}
		else if (newsItem.actionType == SessionDataManager.NewsItemAction.Buy && !string.IsNullOrEmpty(newsItem.actionIAP))
		{
			GSManager gsManager = GSManager.Instance;
			if (Unibiller.Initialised && gsManager.CanMakeIAP())
			{
				gsManager.MakeIAP(newsItem.actionIAP);
			}
		}

		LogEvent(newsItem.actionType.ToString());
		popup.Close();
	}

	public override void OnButtonStatusChanged(bool enabled)
	{
		actionButton.isActive = enabled;
	}

	private void LogEvent(string eventName)
	{
		AnalyticsManager.LogEvent("UI:News:" + newsItem.newsId + ":" + eventName);
	}
}
