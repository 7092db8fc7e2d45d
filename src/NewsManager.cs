/*
 * Builds a list of news items newer than the last one the user saw, taken from SessionDataManager,
 * and shows them one at a time as popups. Items with an image are listed only once the image file
 * exists in the local news cache. Missing images are downloaded through DownloadManager one after
 * another from a queue whose head is the active download. Showing an item removes it, deletes its
 * cached image and stores its id as last seen in the user data. The list is refreshed at startup
 * and on user or news-item change events.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NewsManager : MonoBehaviour {
	private const string newsCachePath = "Cache/News/";

	private static NewsManager _instance;
	public static NewsManager Instance { get { return _instance; } }

	private DataManager dataManager;
	private SessionDataManager sessionDataManager;

	private List<SessionDataManager.NewsItem> newsItems;
	private List<SessionDataManager.NewsItem> downloadQueue;

	private void Awake() {
		if (_instance == null) {
			_instance = this;
			Init();
		}
	}

	private void Init() {
		dataManager = DataManager.Instance;
		sessionDataManager = SessionDataManager.Instance;

		// The cache folder is created up front so that downloads can write image files into it.
		string path = Ixtefen.FileUtils.GetFullPath(newsCachePath);
		if (!Directory.Exists(path)) {
			Directory.CreateDirectory(path);
		}

		// This runs in Awake, before OnEnable subscribes to the change events, so news already
		// present at startup is picked up immediately.
		UpdateNews();
	}

	public bool ShouldShowNews() {
		return newsItems != null && newsItems.Count > 0;
	}
	
	public bool ShowCurrentNews() {
		if (newsItems == null || newsItems.Count == 0) return false;

		// Only the front item is shown per call, and showing it removes it, so the next call shows
		// the following item.
		SessionDataManager.NewsItem newsItem = newsItems[0];
		if (newsItem != null) {
			Popup popup = PopupManager.CreateNews(newsItem);
			popup.Show(true, true);
			DidShowNews(newsItem.newsId);
			return true;
		}
		return false;
	}

	private void DidShowNews(int newsId) {
		if (newsItems == null) return;

		for (int i = 0; i < newsItems.Count; i++) {
			if (newsItems[i].newsId == newsId) {
				// The cached image is deleted once shown, since the item leaves the list and its
				// id is recorded as seen.
				DeleteChache(GetCachePath(newsItems[i]));
				newsItems.RemoveAt(i);
				break;
			}
		}

		// The seen id only ever rises; for example, with 7 recorded, showing item 6 leaves 7.
		if (lastShowedNewsId < newsId) lastShowedNewsId = newsId;
	}

	private void UpdateNews() {
		List<SessionDataManager.NewsItem> allNewsItems = sessionDataManager.newsItems;
		if (allNewsItems == null || allNewsItems.Count == 0) return;

		if (newsItems == null) {
			newsItems = new List<SessionDataManager.NewsItem>();
		}

		int lastSeenNewsId = lastShowedNewsId;
		bool addedNews = false;

		foreach (SessionDataManager.NewsItem newsItem in allNewsItems) {
			int newsId = newsItem.newsId;
			// Only ids above the last seen one that are not already listed qualify; for example,
			// with 5 seen and ids 4, 6 and 7, only items 6 and 7 are considered.
			if (lastSeenNewsId < newsId && FindNews(newsId) == null) {
				// Items with no image URL, or whose image is already cached, are listed at once.
				// The others are appended only after their download succeeds, so the list order
				// can differ from the source order.
				if (string.IsNullOrEmpty(newsItem.imageURL) || IsCacheExists(GetCachePath(newsItem))) {
					newsItems.Add(newsItem);
				} else {
					AddToDownloadQueue(newsItem);
				}
				// Queued items also set this flag, so the update event can fire before any new
				// item can actually be shown.
				addedNews = true;
			}
		}

		if (addedNews) {
			EventManager.NewsDataUpdated();
		}
	}

	private SessionDataManager.NewsItem FindNews(int newsId) {
		if (newsItems == null || newsItems.Count == 0) return null;

		foreach (SessionDataManager.NewsItem newsItem in newsItems) {
			if (newsItem.newsId == newsId) return newsItem;
		}
		return null;
	}

	private void AddToDownloadQueue(SessionDataManager.NewsItem newsItem) {
		if (newsItem == null) return;

		if (downloadQueue == null) {
			downloadQueue = new List<SessionDataManager.NewsItem>();
		}
		// The head of the queue is the download in flight, so a new item starts downloading right
		// away only when the queue was empty; otherwise PopAndNextDownload starts it later.
		if (downloadQueue.Count == 0) {
			DownloadNews(newsItem);
		}
		downloadQueue.Add(newsItem);
	}

	private void DownloadNews(SessionDataManager.NewsItem newsItem) {
		DownloadManager.Instance.DownloadImage(newsItem.imageURL, GetCachePath(newsItem), OnDownloadSuccess, OnDownloadFail);
	}

	private void OnDownloadSuccess(string filename) {
		PopAndNextDownload(filename);

		SessionDataManager.NewsItem newsItem = null;
		foreach(SessionDataManager.NewsItem ni in sessionDataManager.newsItems) {
			// The callback argument is compared with GetFilename, and only items still present in
			// the session list are added.
			if (GetFilename(ni) == filename) {
				newsItem = ni;
				break;
			}
		}

		if (newsItem != null) {
			newsItems.Add(newsItem);
			EventManager.NewsDataUpdated();
		}
	}

	private void OnDownloadFail(string filename) {
		PopAndNextDownload(filename);
	}

	private void PopAndNextDownload(string filename) {
		if (downloadQueue == null) return;

		for (int i = 0; i < downloadQueue.Count; i++) {
			if (GetFilename(downloadQueue[i]) == filename) {
				downloadQueue.RemoveAt(i);
				break;
			}
		}

		// Success and failure both remove the finished item from the queue and start the next
		// head, if there is one.
		if (downloadQueue.Count > 0) {
			DownloadNews(downloadQueue[0]);
		}
	}

	private int lastShowedNewsId {
		get {
			return dataManager.userData.lastSeenNewsId;
		}
		set {
			dataManager.userData.SetLastSeenNewsId(value, true);
		}
	}

	public string GetCachePath(SessionDataManager.NewsItem newsItems) {
		return Ixtefen.FileUtils.GetFullPath(newsCachePath) + GetFilename(newsItems);
	}

	public string GetFilename(SessionDataManager.NewsItem newsItems) {
		// For example, imageId 3 and newsId 12 give Img_3_12, with no file extension.
		return "Img_" + newsItems.imageId + "_" + newsItems.newsId;
	}

	public bool IsCacheExists(string cachePath) {
		return cachePath != null && File.Exists(cachePath);
	}

	private void DeleteChache(string cachePath) {
		if (IsCacheExists(cachePath)) {
			File.Delete(cachePath);
		}
	}

	private void OnUserChanged(string playerId, UserData userData) {
		UpdateNews();
	}

	private void OnNewsItemsChanged() {
		UpdateNews();
	}

	private void OnEnable() {
		SubscribeEvents();
	}

	private void OnDisable() {
		UnsubscribeEvents();
	}

	private void OnDestroy() {
		UnsubscribeEvents();
	}

	private void SubscribeEvents() {
		EventManager.OnUserChanged += OnUserChanged;
		GSEventManager.OnNewsItemsChanged += OnNewsItemsChanged;
	}

	private void UnsubscribeEvents() {
		EventManager.OnUserChanged -= OnUserChanged;
		GSEventManager.OnNewsItemsChanged -= OnNewsItemsChanged;
	}
}
