/*
 * Boss whose attack rewinds the player's slices. While in attack mode, each DoAction puts the most
 * recently removed piece back through BossTimeCoreAction, heals the boss by that piece's share of
 * the original area, and sets comboDelay as the time before the next action. Starting an attack
 * plays the effect and sound and blocks actions until the effect's fade-in sends OnAttackReady,
 * which rewinds the first piece. The attack stops when nothing is left to rewind, when the player
 * makes a larger slice, or when healing leaves no piece in history.
 */
using UnityEngine;
using System.Xml;
using DataLoader;

public class BossTime : Boss {
	#region private properites
	private BossTimeCoreAction timeCoreAction;
	private GameSoundPlayer soundPlayer;

	private bool isAttackMode;
	private bool isAttackWaitingForTheAnim;
	private float comboDelay;	// when a player slices multiple pieces and boss should rewind some of them back, this time delay will be in between each boss action
	#endregion	// private properites



	#region Sounds
	[Header("Sounds")]
	public AudioClip soundAttackVoice;
	public AudioClip soundShapePiece;
	public AudioClip soundAttackLoop;
	#endregion	// Sounds



	#region Linked Objects
	[Header("Linked Objects")]
	public BossTimeAttackFx attackFx;
	#endregion	// Linked Objects



	#region overriden loop methods
	protected override void Awake () {
		base.Awake();

		soundPlayer = GetComponent<GameSoundPlayer>();
	}
	#endregion	// overriden loop methods



	#region overriden methods
	public override void Init (LevelBossData levelBossData, GameController controller, SliceBar bossLifebar) {
		timeCoreAction = new BossTimeCoreAction(controller.boundaryShape, controller.scoreKeeper);

		base.Init(levelBossData, controller, bossLifebar);

		// The effect calls back through SendMessage by name, so OnAttackReady must keep this exact
		// name.
		attackFx.onAnimAppearRecevier = gameObject;
		attackFx.onAnimAppearMethod = "OnAttackReady";
	}


	protected override void SetSettings (BossData.BossSettings bossSettings) {
		base.SetSettings(bossSettings);		// base method should be called first

		XmlNode xml = bossSettings.otherXML;

		foreach(XmlNode node in xml.ChildNodes) {
			switch(node.Name) {
			case "comboDelay":
				// The invariant culture keeps "0.5" parsing the same under locales that use a
				// comma as the decimal separator.
				comboDelay = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
				break;
			}
		}
	}


	protected override void DoAction () {
		if(isAttackWaitingForTheAnim)
			return;

		if(!isAttackMode)
			StartAttack ();
		else {
			bool status = RewindTimeForOnePiece();

			if(!status)
				StopAttack(0);
		}
	}
	#endregion	// overriden methods



	#region private methods
	private bool RewindTimeForOnePiece () {
		float percent;
		bool status = timeCoreAction.RewindTimeForOnePiece(out percent);

		if(status) {
			actionCount++;
			// The heal is the piece's fraction of the original area times the booster power: a
			// piece of 5% with power 2 heals 0.1.
			Heal(percent * gameController.bossBoosterPower);
			actionTime = comboDelay;

			soundManager.Play(soundShapePiece);
		}

		return status;
	}
	#endregion	// private methods



	#region public methods
	protected override void OnGameStart () {
		base.OnGameStart();

		isActionEnabled = false;
		isAttackWaitingForTheAnim = false;
	}

	protected override void Reset () {
		base.Reset();
		attackFx.Reset();
		soundPlayer.Stop();
	}
	#endregion	// public methods



	#region event handler methods
	protected override void OnShapeSliced (float slicePercentage) {
		// Slices larger than minSlicePercent (0.2% of the area) reset the action timer and end the
		// attack. Tiny slices keep the attack going but raise actionTime to 0.2 if it is lower.
		if(isActionEnabled == false || slicePercentage > BossTimeCoreAction.minSlicePercent) {
			actionTime = GetActionTime();
			StopAttack();
		}
		else if(actionTime < 0.2f) {
			actionTime = 0.2f;
		}

		isActionEnabled = true;
	}
	protected override void OnChangeBossHitPoint (float change) {
		// Only a heal that leaves the history empty stops the attack, with a 1 s delay before the
		// effect and sound fade out.
		if(change > 0 && timeCoreAction.AllPiecesAreItsPlace()) {
			isActionEnabled = false;
			StopAttack(1f);
		}
	}
	#endregion event handler methods



	#region private methods
	protected override void StartAttack () {
		if(isAttackMode || !timeCoreAction.CanRewindTime())
			return;

		base.StartAttack();

		isAttackMode = true;
		isAttackWaitingForTheAnim = true;

		bossAnimator.StartAttackMode();
		attackFx.Play();
		soundManager.Play(soundAttackVoice);
		soundPlayer.Play(soundAttackLoop, 1f, 0, 0, true);
	}

	protected void StopAttack (float delay = 0) {
		if(!isAttackMode)
			return;

		isAttackMode = false;
		isAttackWaitingForTheAnim = false;
		bossAnimator.StopAttackMode();
		attackFx.Stop(delay);
		soundPlayer.Stop(0.75f, delay);
	}
	#endregion	// protected methods



	#region event receiver methods
	private void OnAttackReady () {
		RewindTimeForOnePiece();

		isAttackWaitingForTheAnim = false;
	}
	#endregion
}
