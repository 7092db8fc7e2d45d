using UnityEngine;
using System.Xml;
using System.Globalization;

/// <summary>
/// The Smoke boss: when its action time runs out it goes into attack mode and, once its attack
/// effect has appeared, throws smoke bombs on the shape (BossSmokeCoreAction); the next action
/// time starts when the last smoke is gone.
/// </summary>
public class BossSmoke : Boss {
	#region private properites
	private BossSmokeCoreAction smokeCoreAction;

	private bool isAttackMode;
	#endregion	// private properites



	#region Sounds
	[Header("Sounds")]
	public AudioClip soundAttackVoice;
	#endregion	// Sounds



	#region Linked Objects
	[Header("Linked Objects")]
	public BossSmokeAttackFx attackFx;
	public GameObject smokeAttackPrefab;
	#endregion	// Linked Objects



	#region overriden methods
	public override void Init (LevelBossData levelBossData, GameController controller, SliceBar bossLifebar) {
		smokeCoreAction = new BossSmokeCoreAction(this, controller, smokeAttackPrefab);
		smokeCoreAction.smokeDuration = 8f;
		smokeCoreAction.smokeScale = 1f;
		smokeCoreAction.OnAttackStart = OnSmokeAttackStart;
		smokeCoreAction.OnAttackEnd = OnSmokeAttackEnd;

		base.Init(levelBossData, controller, bossLifebar);

		attackFx.onAnimAppearRecevier = gameObject;
		attackFx.onAnimAppearMethod = "OnAttackReady";
	}


	protected override void SetSettings (BossData.BossSettings bossSettings) {
		base.SetSettings(bossSettings);		// base method should be called first

		XmlNode xml = bossSettings.otherXML;

		foreach(XmlNode node in xml.ChildNodes) {
			switch(node.Name) {
			case "smokeDuration":
				smokeCoreAction.smokeDuration = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
				break;
			case "smokeScale":
				smokeCoreAction.smokeScale = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
				break;
			}
		}
	}


	protected override void DoAction () {
		if(!isAttackMode)
			StartAttack();
	}


	protected override void StartAttack () {
		base.StartAttack();

		isAttackMode = true;
		bossAnimator.StartAttackMode();
		attackFx.Play();
		soundManager.Play(soundAttackVoice);
	}
	#endregion	// overriden methods



	#region public methods
	protected override void OnGameStart () {
		base.OnGameStart();

		isActionEnabled = true;
		isAttackMode = false;
		actionTime = GetActionTime();
	}

	protected override void Reset () {
		base.Reset();
		isAttackMode = false;
		attackFx.Reset();
	}
	#endregion	// public methods



	#region event receiver methods
	private void OnAttackReady () {
		bossAnimator.StopAttackMode();
		smokeCoreAction.ThrowSmoke();
		actionCount++;
	}

	// The first smoke thrown starts the Smoke Bomb tutorial (Dragon Breath), as clouds start the Cloud tutorial
	private void OnSmokeAttackStart () {
		DataManager dataManager = DataManager.Instance;
		if(!dataManager.IsTutorialCompleted(Tutorial.TUTORIAL_SMOKE_BOMB) && dataManager.IsBoosterUnlocked(BoosterType.DragonBreath)) {
			gameController.tutorialManager.SetTutorial(Tutorial.TUTORIAL_SMOKE_BOMB);
			gameController.tutorialManager.StartTutorial();
		}
	}

	private void OnSmokeAttackEnd () {
		isAttackMode = false;
		actionTime = GetActionTime();
	}
	#endregion
}
