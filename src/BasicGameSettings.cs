/*
 * Reads game tuning values from a list of XML elements. Each element's name is matched to one
 * setting, and its inner text is parsed into a private field that a read-only property or lookup
 * method exposes. Values are written only in the constructor, so the object is fixed once built.
 * Elements with unknown names, including comment and text nodes, are skipped, and a setting with
 * no element keeps its default of 0, false or null. If a name appears twice, the later element
 * wins; numeric text that cannot be parsed makes Parse throw and the constructor fail.
 */
using System.Xml;
using System.Globalization;
using Ixtefen;


	public class BasicGameSettings
	{
		/// <summary>
		/// Walks the nodes once in document order, and each case parses and stores one value.
		/// Integers use int.Parse with the current culture, while every float passes
		/// CultureInfo.InvariantCulture, so a value such as 0.75 reads the same on any device
		/// locale.
		/// </summary>
		public BasicGameSettings(XmlNodeList nodeList)
		{
	        foreach (XmlNode node in nodeList)
	        {
				switch (node.Name)
				{
					case "ninjaModeMinLevel":
						_ninjaModeMinLevel = int.Parse(node.InnerText);
						break;
					case "comboUnlockLevel":
						_comboUnlockLevel = int.Parse(node.InnerText);
						break;
					case "comboMinSlicePercent":
						_comboMinSlicePercent = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
						break;
					case "comboTimeOutInSeconds":
						_comboTimeOutInSeconds = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
						break;
					case "powerComboTimeOutInSeconds":
						_powerComboTimeOutInSeconds = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
						break;
					// The element name differs from the field: comboPowerSlashMinSlashCount in the
					// XML fills _powerComboMinSlashCount.
					case "comboPowerSlashMinSlashCount":
						_powerComboMinSlashCount = int.Parse(node.InnerText);
						break;
					// Only the exact text 1 yields true; 0, true, an empty element or 1 with
					// surrounding whitespace all yield false.
					case "forceUserToPurchase":
						_forceUserToPurchase = node.InnerText == "1" ? true : false;
						break;
					case "skipButtonAppearTimeInSeconds":
						_skipButtonAppearTimeInSeconds = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
						break;
					// Both obstacle arrays are later indexed by obstacle type, so entry k belongs
					// to the type whose integer value is k + 1, and each array needs an entry for
					// every type that is looked up.
					case "obstacleSpeed":
						_defaultObstacleSpeeds = Utils.ConvertToFloatArray(node.InnerText);
						break;
					case "obstacleRotationSpeed":
						_defaultObstacleRotationSpeeds = Utils.ConvertToFloatArray(node.InnerText);
						break;
					case "levelCompleteReward":
						_levelCompleteReward = int.Parse(node.InnerText);
						break;
					case "userDataMinSyncTime":
						_userDataMinSyncTime = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
						break;
					case "welcomeSocialPopupLaunchesUntilPrompt":
						_welcomeSocialPopupLaunchesUntilPrompt = int.Parse(node.InnerText);
						break;
					case "welcomeSocialPopupSecondsBetweenPrompts":
						_welcomeSocialPopupSecondsBetweenPrompts = int.Parse(node.InnerText);
						break;
					case "remoteNotificationLevelForAsk":
						_remoteNotificationLevelForAsk = int.Parse(node.InnerText);
						break;
					case "askForReviewLaunchesUntilPrompt":
						_askForReviewLaunchesUntilPrompt = int.Parse(node.InnerText);
						break;
					case "askForReviewHoursUntilFirstPrompt":
						_askForReviewHoursUntilFirstPrompt = int.Parse(node.InnerText);
						break;
					case "askForReviewHoursBetweenPrompts":
						_askForReviewHoursBetweenPrompts = int.Parse(node.InnerText);
						break;
					// Same rule as forceUserToPurchase: true only for the exact text 1.
					case "priorityBiggestPercentageBonus":
						_priorityBiggestPercentageBonus = node.InnerText == "1" ? true : false;
						break;
					case "bonusPriorityPercentageToleration":
						_bonusPriorityPercentageToleration = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
						break;
					case "bonusMissCountForTouchReminder":
						_bonusMissCountForTouchReminder = int.Parse(node.InnerText);
						break;
					case "bonusMissCountForResetTouchTutorial":
						_bonusMissCountForResetTouchTutorial = int.Parse(node.InnerText);
						break;
					case "bonusTouchReminderLevelLimit":
						_bonusTouchReminderLevelLimit = int.Parse(node.InnerText);
						break;
					case "bonusTouchReminderMaxStartCountForNewUnlockedBonus":
						_bonusTouchReminderMaxStartCountForNewUnlockedBonus = int.Parse(node.InnerText);
						break;
					case "bonusTutorialMaxRestartCountForNewUnlockedBonus":
						_bonusTutorialMaxRestartCountForNewUnlockedBonus = int.Parse(node.InnerText);
						break;
					case "extendedBuddhaDurationMaxUseCount":
						_extendedBuddhaDurationMaxUseCount = int.Parse(node.InnerText);
						break;
					case "bombBoosterMaxUseCountInLevel":
						_bombBoosterMaxUseCountInLevel = int.Parse(node.InnerText);
						break;
					case "bombBoosterNeededMinStarCount":
						_bombBoosterNeededMinStarCount = int.Parse(node.InnerText);
						break;
					case "shieldBoosterMaxUseCountSameTime":
						_shieldBoosterMaxUseCountSameTime = int.Parse(node.InnerText);
						break;
					case "minLevelFailCountBeforeShowInterstitialAd":
						_minLevelFailCountBeforeShowInterstitialAd = int.Parse(node.InnerText);
						break;
				}
			}
		}
		
		/// <summary>
		/// Each backing field below is written only by the constructor and read through the
		/// getter-only property of the same name without the underscore.
		/// </summary>
		int _ninjaModeMinLevel;
		public int ninjaModeMinLevel      
		{
			get
			{
				return _ninjaModeMinLevel;
			}
		}
		
		int _comboUnlockLevel;	
		public int comboUnlockLevel      
		{
			get
			{
				return _comboUnlockLevel;
			}
		}
		
		/// <summary>
		/// Parsed with the invariant culture, so the XML must write fractions with a dot, as in
		/// 0.6.
		/// </summary>
		float _comboMinSlicePercent;
		public float comboMinSlicePercent      
		{
			get
			{
				return _comboMinSlicePercent;
			}
		}
		
		/// <summary>
		/// Stored as float, so the XML may give fractional seconds such as 1.5.
		/// </summary>
		float _comboTimeOutInSeconds;
		public float comboTimeOutInSeconds      
		{
			get
			{
				return _comboTimeOutInSeconds;
			}
		}
		
		float _powerComboTimeOutInSeconds;
		public float powerComboTimeOutInSeconds      
		{
			get
			{
				return _powerComboTimeOutInSeconds;
			}
		}
		
		int _powerComboMinSlashCount;
		public int powerComboMinSlashCount      
		{
			get
			{
				return _powerComboMinSlashCount;
			}
		}
		
		bool _forceUserToPurchase;
		public bool forceUserToPurchase      
		{
			get
			{
				return _forceUserToPurchase;
			}
		}
		
		float _skipButtonAppearTimeInSeconds;
		public float skipButtonAppearTimeInSeconds      
		{
			get
			{
				return _skipButtonAppearTimeInSeconds;
			}
		}
		
		/// <summary>
		/// Parallel per-type arrays that stay null until their element has been read.
		/// </summary>
		float[] _defaultObstacleSpeeds;
		float[] _defaultObstacleRotationSpeeds;
		/// <summary>
		/// Maps the enum value to a zero-based index by subtracting one, so a type with value 1
		/// reads element 0 and value 3 reads element 2. A type with value 0 or past the array end
		/// throws IndexOutOfRangeException. If the obstacleSpeed element is absent, the array is
		/// null and the call throws NullReferenceException.
		/// </summary>
		public float DefaultObstacleSpeed(ObstacleType type)
		{
			return _defaultObstacleSpeeds[(int)type - 1];
		}
		
		/// <summary>
		/// Same one-based mapping as DefaultObstacleSpeed, applied to the array from the
		/// obstacleRotationSpeed element.
		/// </summary>
		public float DefaultObstacleRotationSpeed(ObstacleType type)
		{
			return _defaultObstacleRotationSpeeds[(int)type - 1];
		}

		int _levelCompleteReward;
		public int levelCompleteReward      
		{
			get
			{
				return _levelCompleteReward;
			}
		}
		
		float _userDataMinSyncTime;
		public float userDataMinSyncTime      
		{
			get
			{
				return _userDataMinSyncTime;
			}
		}
		
		int _welcomeSocialPopupLaunchesUntilPrompt;
		public int welcomeSocialPopupLaunchesUntilPrompt
		{
			get
			{
				return _welcomeSocialPopupLaunchesUntilPrompt;
			}
		}
		
		/// <summary>
		/// Whole seconds parsed as int, unlike the float second values above, so fractional text
		/// fails to parse.
		/// </summary>
		int _welcomeSocialPopupSecondsBetweenPrompts;
		public int welcomeSocialPopupSecondsBetweenPrompts
		{
			get
			{
				return _welcomeSocialPopupSecondsBetweenPrompts;
			}
		}
		
		
		int _remoteNotificationLevelForAsk;
		public int remoteNotificationLevelForAsk
		{
			get
			{
				return _remoteNotificationLevelForAsk;
			}
		}
		
		int _askForReviewLaunchesUntilPrompt;
		public int askForReviewLaunchesUntilPrompt
		{
			get
			{
				return _askForReviewLaunchesUntilPrompt;
			}
		}
		
		/// <summary>
		/// Whole hours: int.Parse rejects fractional text such as 1.5, so the XML must give
		/// integers here.
		/// </summary>
		int _askForReviewHoursUntilFirstPrompt;
		public int askForReviewHoursUntilFirstPrompt
		{
			get
			{
				return _askForReviewHoursUntilFirstPrompt;
			}
		}
		
		int _askForReviewHoursBetweenPrompts;
		public int askForReviewHoursBetweenPrompts
		{
			get
			{
				return _askForReviewHoursBetweenPrompts;
			}
		}
		
		bool _priorityBiggestPercentageBonus;
		public bool priorityBiggestPercentageBonus
		{
			get
			{
				return _priorityBiggestPercentageBonus;
			}
		}
		
		float _bonusPriorityPercentageToleration;
		public float bonusPriorityPercentageToleration
		{
			get
			{
				return _bonusPriorityPercentageToleration;
			}
		}
		
		int _bonusMissCountForTouchReminder;
		public int bonusMissCountForTouchReminder
		{
			get
			{
				return _bonusMissCountForTouchReminder;
			}
		}
				
		int _bonusMissCountForResetTouchTutorial;
		public int bonusMissCountForResetTouchTutorial
		{
			get
			{
				return _bonusMissCountForResetTouchTutorial;
			}
		}
				
		int _bonusTouchReminderLevelLimit;
		public int bonusTouchReminderLevelLimit
		{
			get
			{
				return _bonusTouchReminderLevelLimit;
			}
		}
		
		int _bonusTouchReminderMaxStartCountForNewUnlockedBonus;
		public int bonusTouchReminderMaxStartCountForNewUnlockedBonus
		{
			get
			{
				return _bonusTouchReminderMaxStartCountForNewUnlockedBonus;
			}
		}
		
		int _bonusTutorialMaxRestartCountForNewUnlockedBonus;
		public int bonusTutorialMaxRestartCountForNewUnlockedBonus
		{
			get
			{
				return _bonusTutorialMaxRestartCountForNewUnlockedBonus;
			}
		}
		
		int _extendedBuddhaDurationMaxUseCount;
		public int extendedBuddhaDurationMaxUseCount
		{
			get
			{
				return _extendedBuddhaDurationMaxUseCount;
			}
		}
		
		int _bombBoosterMaxUseCountInLevel;
		public int bombBoosterMaxUseCountInLevel
		{
			get
			{
				return _bombBoosterMaxUseCountInLevel;
			}
		}
		
		int _bombBoosterNeededMinStarCount;
		public int bombBoosterNeededMinStarCount
		{
			get
			{
				return _bombBoosterNeededMinStarCount;
			}
		}

		int _shieldBoosterMaxUseCountSameTime;
		public int shieldBoosterMaxUseCountSameTime
		{
			get
			{
				return _shieldBoosterMaxUseCountSameTime;
			}
		}

		int _minLevelFailCountBeforeShowInterstitialAd;
		public int minLevelFailCountBeforeShowInterstitialAd
		{
			get
			{
				return _minLevelFailCountBeforeShowInterstitialAd;
			}
		}
	}
