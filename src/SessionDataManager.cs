/*
 * Holds per-session settings that the server attaches to GameSparks responses: news items, ad
 * placement rules and store badges. CheckResponseForSessionData pulls the "SessionData" object out
 * of a response's script data, and UpdateSessionData replaces each section that is present and
 * raises the matching GSEventManager change event. Ad gating keeps two kinds of state. The first
 * is server rules per location (AdLocation). The second is local counters per location
 * (AdLocationTracker), plus one shared timestamp of the last ad. Callers are expected to ask
 * ShouldShowAdInLocation and then report with DidShowAdInLocation after an ad is actually shown.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Api.Responses; 
using GameSparks.Api.Requests; 
using GameSparks.Core;
using UnityEngine.SocialPlatforms;
using Ixtefen;

public class SessionDataManager {
	
	public enum NewsItemAction {
		Dismiss,
		Link,
		Buy
	}
	
	public class NewsItem {
		public int newsId = -1;
		public string title;
		public string text;
		public string buttonText;
		
		public string imageId;
		public string imageURL;
		
		public NewsItemAction actionType;
		
		public string actionLinkURL;
		public string actionIAP;
		
		public NewsItem() {
			
		}
		
		/// <summary>
		/// Returns null when "newsId" is missing, so LoadNewsItems drops that entry. Any actionType
		/// other than "Link" or "Buy", including a missing one, becomes Dismiss. actionLinkURL
		/// falls back to "actionLinkURL_Android" only when the plain key is absent.
		/// </summary>
		public NewsItem InitWithData(GSData data) {
			int? newsIdData = data.GetInt("newsId");
			if (newsIdData == null)
				return null;
			newsId = (int) newsIdData;
			
			title = data.GetString("title");
			text = data.GetString("text");
			buttonText = data.GetString("buttonText");
			
			imageId = data.GetString("imageId");
			imageURL = data.GetString("imageURL");
			
			string actionTypeData = data.GetString("actionType");
			if (actionTypeData == "Link")
				actionType = NewsItemAction.Link;
			else if (actionTypeData == "Buy")
				actionType = NewsItemAction.Buy;
			else
				actionType = NewsItemAction.Dismiss;
			
			actionLinkURL = data.GetString("actionLinkURL");
			if (actionLinkURL == null)
				actionLinkURL = data.GetString("actionLinkURL_Android");
			
			actionIAP = data.GetString("actionIAP");
			
			return this;
		}
	}
	
	/// <summary>
	/// Cleared and refilled whenever an update carries a "news" list; it is left untouched when the
	/// key is absent.
	/// </summary>
	public List<NewsItem> newsItems = new List<NewsItem>(1);

    /// <summary>
    /// Set from the server's "adsDisabled" flag. While true, ShouldShowAdInLocation returns false
    /// for every configured location.
    /// </summary>
    private bool adsDisabledForThisSession = false;
    
    /// <summary>
    /// -1 means no level gate. Otherwise ads wait until the last finished casual main level reaches
    /// this value.
    /// </summary>
    private int minLevelForAds = -1;

    /// <summary>
    /// Shared default gap of 180 seconds. A server "minSecondsBetweenAds" value overwrites it, and
    /// it also changes the fallback for every AdLocation that has no positive minSeconds of its
    /// own.
    /// </summary>
    private static long minSecondsBetweenAds = 3 * 60;

    /// <summary>
    /// Stamped at construction and again in Init, so even the first ad of a session must wait out
    /// minSecondsFromStart measured from startup.
    /// </summary>
    private long lastShownAdSeconds = Utils.GetGMTInSeconds();

    /// <summary>
    /// Server rules for one placement. A location only shows ads when frequency is positive; the
    /// first ad comes after firstShow attempts and each later one after frequency attempts.
    /// </summary>
    private class AdLocation {
        public int frequency;
        public int firstShow;
        private long _minSeconds = -1;
        private long _minSecondsFromStart = -1;

        /// <summary>
        /// Values of zero or below, including the unset -1, fall back to the shared
        /// minSecondsBetweenAds.
        /// </summary>
        public long minSeconds {
            get {
                return (_minSeconds > 0) ? _minSeconds : SessionDataManager.minSecondsBetweenAds;
            }
        }
        /// <summary>
        /// Used before the first ad in a location. It falls back to minSeconds, so with neither
        /// value set and the default gap, the first ad waits 180 seconds.
        /// </summary>
        public long minSecondsFromStart {
            get {
                return (_minSecondsFromStart > 0) ? _minSecondsFromStart : minSeconds;
            }
        }
        /// <summary>
        /// Returns null when data, "frequency" or "firstShow" is missing. LoadAdLocations stores
        /// that null as is, and the location then never shows ads and is never cached.
        /// </summary>
        public AdLocation LoadGSData(GSData data) {
            if (data == null)
                return null;
            long? frequencyData = data.GetNumber("frequency");
            long? firstShowData = data.GetNumber("firstShow");

            if (frequencyData != null) frequency = (int) (long) frequencyData;
            else return null;

            if (firstShowData != null) firstShow = (int) (long) firstShowData;
            else return null;

            long? minSecondsData = data.GetNumber("minSeconds");
            if (minSecondsData != null)
                _minSeconds = (long) minSecondsData;

            long? minSecondsFromStartData = data.GetNumber("minSecondsFromStart");
            if (minSecondsFromStartData != null)
                _minSecondsFromStart = (long) minSecondsFromStartData;
            return this;
        }
    }

    /// <summary>
    /// Local counters for one placement. They live in their own dictionary, so they survive a
    /// reload of the server rules.
    /// </summary>
    private class AdLocationTracker {
        public int numShown = 0;
        public int currentAttempt = 0;
        public bool didCallInitialCache = false;
    }

    private Dictionary<string, AdLocation> adLocations = new Dictionary<string, AdLocation>();
    private Dictionary<string, AdLocationTracker> adLocationTrackers = new Dictionary<string, AdLocationTracker>();
    

    /// <summary>
    /// Creates a tracker on first use, so any location string, configured or not, gets one.
    /// </summary>
    private AdLocationTracker TrackerForAdLocation(string adLocation)  {
        if (!adLocationTrackers.ContainsKey(adLocation))
            adLocationTrackers[adLocation] = new AdLocationTracker();
        return adLocationTrackers[adLocation];
    }

    /// <summary>
    /// Each call counts as one attempt, even when it returns false. Trace with firstShow 2,
    /// frequency 3 and the time gap met: call 1 gives attempt 1 &lt; 2, so false; call 2 gives 2
    /// &gt;= 2, so true. After DidShowAdInLocation resets attempts, three more calls are needed.
    /// </summary>
    public bool ShouldShowAdInLocation(string adLocation) {
        AdLocationTracker tracker = TrackerForAdLocation(adLocation);
        // The attempt is counted before the level gate, so calls made below minLevelForAds still
        // build up toward firstShow.
        ++tracker.currentAttempt;

        if (minLevelForAds != -1) {
            int lastLevelFinished = DataManager.Instance.GetLastFinishedLevel(Level.mainLevelSetName, LevelMode.Casual);
            if (lastLevelFinished < minLevelForAds)
                return false;
        }

        if (adLocations.ContainsKey(adLocation)) {
            AdLocation location = adLocations[adLocation];
            if (location != null && tracker != null) {
                long currentSeconds = Utils.GetGMTInSeconds();
                // lastShownAdSeconds is shared by all locations, so an ad shown anywhere delays
                // every location. The required gap switches from minSecondsFromStart to minSeconds
                // after this location's first ad.
                if (adsDisabledForThisSession || (currentSeconds - lastShownAdSeconds) < (tracker.numShown == 0 ? location.minSecondsFromStart : location.minSeconds))
                    return false;
                // A frequency of zero or below disables the placement entirely.
                if (location.frequency <= 0)
                    return false;
                if (tracker.numShown == 0) {
                    if (tracker.currentAttempt >= location.firstShow)
                        return true;
                } else if (tracker.currentAttempt >= location.frequency) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Moves the location from the firstShow phase to the frequency phase, restarts its attempt
    /// count and resets the shared timer.
    /// </summary>
    public void DidShowAdInLocation(string adLocation) {
        AdLocationTracker tracker = TrackerForAdLocation(adLocation);
        tracker.numShown++;
        tracker.currentAttempt = 0;
        lastShownAdSeconds = Utils.GetGMTInSeconds();
    }

    /// <summary>
    /// True once per location: it requires configured rules with a positive frequency and no
    /// earlier DidCallInitialCacheForAdLocation call.
    /// </summary>
    public bool ShouldCallInitialCacheForAdLocation(string adLocation) {
        AdLocationTracker tracker = TrackerForAdLocation(adLocation);
        if (adLocations.ContainsKey(adLocation)) {
            AdLocation location = adLocations[adLocation];
            return location != null && !tracker.didCallInitialCache && location.frequency > 0;
        }
        return false;
    }

    public void DidCallInitialCacheForAdLocation(string adLocation) {
        AdLocationTracker tracker = TrackerForAdLocation(adLocation);
        tracker.didCallInitialCache = true;
    }

    private static SessionDataManager _instance;

    /// <summary>
    /// Creates the instance lazily on first access and runs Init on it.
    /// </summary>
    public static SessionDataManager Instance {
        get {
            if (_instance == null) {
                _instance = new SessionDataManager();
                _instance.Init();
            }
            return _instance;
        }
    }

    private void Init() {
        lastShownAdSeconds = Utils.GetGMTInSeconds();
    }

    /// <summary>
    /// Only a response whose ScriptData holds a "SessionData" object changes anything; any other
    /// response is ignored.
    /// </summary>
    public void CheckResponseForSessionData(GSTypedResponse response) {
        GSData scriptData = response.ScriptData;
        if (scriptData != null) {
            GSData sessionData = scriptData.GetGSData("SessionData");
            if (sessionData != null) {
                UpdateSessionData(sessionData);
            }
        }
    }

    /// <summary>
    /// A badge description sent by the server. Both colors default to white when their data is
    /// missing.
    /// </summary>
    public class StoreBadge {
        public Color bgColor = new Color(1f, 1f, 1f);
        public Color labelColor = new Color(1f, 1f, 1f);

        public string uniformId;
        public string text;

        public float? scale;

        public StoreBadge(GSData badgeData) {
            uniformId = badgeData.GetString("uniformId");
            text = badgeData.GetString("text");
            scale = badgeData.GetFloat("scale");
            GSData bgColorData = badgeData.GetGSData("bg");
            bgColor = ParseColor(bgColorData);
            GSData labelColorData = badgeData.GetGSData("label");
            labelColor = ParseColor(labelColorData);
        }

        /// <summary>
        /// Maps 0–255 to 0–1, for example 51 gives 0.2. A missing or out-of-range channel becomes
        /// 1.
        /// </summary>
        private float ConvertToColorFloat(int? c) {
            if (c == null) return 1f;
            float rc = (float) c;
            if (rc < 0f || rc > 255f) return 1f;
            return rc / 255f;
        }

        /// <summary>
        /// A missing color object gives white. Missing channels are filled with 1 one at a time, so
        /// {r:0} alone gives (0, 1, 1).
        /// </summary>
        private Color ParseColor(GSData colorData) {
            if (colorData == null) return Color.white;
            int? r = colorData.GetInt("r"); 
            int? g = colorData.GetInt("g");
            int? b = colorData.GetInt("b"); 
 
            return new Color(ConvertToColorFloat(r), ConvertToColorFloat(g), ConvertToColorFloat(b));
        }
    }

    public List<StoreBadge> discountBadges = new List<StoreBadge>(0);
    public List<StoreBadge> infoBadges = new List<StoreBadge>(0);

    /// <summary>
    /// Each section is replaced only when its key is present; absent keys keep the earlier values.
    /// AdsChanged fires only when "adLocations" came in. It does not fire when only adsDisabled,
    /// minSecondsBetweenAds or minLevelForAds changed.
    /// </summary>
    private void UpdateSessionData(GSData sessionData) {
        if (sessionData != null) {
            List<GSData> newsData = sessionData.GetGSDataList("news");
            if (newsData != null) {
                LoadNewsItems(newsData);
                GSEventManager.NewsItemsChanged();
            }

            bool shouldBroadCastAdsChanges = false;
            GSData adLocationDatas = sessionData.GetGSData("adLocations");
            if (adLocationDatas != null) {
                LoadAdLocations(adLocationDatas);
                shouldBroadCastAdsChanges = true;
            }
            bool? adsDisabled = sessionData.GetBoolean("adsDisabled");
            if (adsDisabled != null) {
                this.adsDisabledForThisSession = (bool) adsDisabled;
            }
            long? minSecondsBetweenAdsData = sessionData.GetLong("minSecondsBetweenAds");
            if (minSecondsBetweenAdsData != null) {
                SessionDataManager.minSecondsBetweenAds = (long) minSecondsBetweenAdsData;
            }
            // The value is read as a number and cast down to int.
            long? minLevelForAdsData = sessionData.GetNumber("minLevelForAds");
            if (minLevelForAdsData != null) {
                this.minLevelForAds = (int) (long) minLevelForAdsData;
            }
            if (shouldBroadCastAdsChanges) {
                GSEventManager.AdsChanged();
            }

            GSData storeBadgesData = sessionData.GetGSData("storeBadges");
            if (storeBadgesData != null) {
                LoadStoreBadges(storeBadgesData);
                GSEventManager.StoreBadgesChanged();
            }
        }
    }

    /// <summary>
    /// Both lists are cleared whenever "storeBadges" is present, even if only one of the two lists
    /// is sent.
    /// </summary>
    private void LoadStoreBadges(GSData storeBadgesData) {
        if (storeBadgesData == null) return;
        discountBadges.Clear();
        infoBadges.Clear();

        List<GSData> discountData = storeBadgesData.GetGSDataList("discountBadges");
        if (discountData != null) {
            foreach(GSData badgeData in discountData) {
                discountBadges.Add(new StoreBadge(badgeData));
            }
        }

        List<GSData> infoData = storeBadgesData.GetGSDataList("infoBadges");
        if (infoData != null) {
            foreach(GSData badgeData in infoData) {
                infoBadges.Add(new StoreBadge(badgeData));
            }
        }
    }

    /// <summary>
    /// Clears all rules first, so a location missing from the latest payload loses its rules. Its
    /// tracker counters are kept.
    /// </summary>
    private void LoadAdLocations(GSData adLocationDatas) {
        if (adLocationDatas == null) return;
        adLocations.Clear();
        // Every key of the object is taken as a location name.
        foreach (string adLocationKey in adLocationDatas.BaseData.Keys) {
            adLocations[adLocationKey] = new AdLocation().LoadGSData(adLocationDatas.GetGSData(adLocationKey));
        }
    }

    /// <summary>
    /// Entries without a newsId are skipped, and the others keep their server order.
    /// </summary>
    private void LoadNewsItems(List<GSData> newsDatas) {
        if (newsDatas == null) return;
        newsItems.Clear();
        int cnt = newsDatas.Count;
        for (int i = 0; i < cnt; ++i) {
            NewsItem newsItem = new NewsItem().InitWithData(newsDatas[i]);
            if (newsItem != null) {
                newsItems.Add(newsItem);
            }
        }
    }
}
