/*
 * Fills one leaderboard row from a score entry with its rank, trimmed name, score and avatar, then
 * registers it with the scroller at size (0.85, 0).
 */
using UnityEngine;
using TMPro;

public class LeaderboardItem : ScrollerItem
{
	// Linked object
	[Header("Linked Object")]
	public PlayerAvatar playerAvatar;
	public TextMeshPro labelNumber;
	public TextMesh labelName;
	public TextMeshPro labelScore;

	public void Init(SocialManager.ScoreEntry scoreEntry, Scroller scroller)
	{
		if (scoreEntry.rank != null)
			labelNumber.text = scoreEntry.rank.ToString();

		// Name and score start 0.1 past the rank text's right edge, so a wider rank pushes both to
		// the right.
		float offsetPosition = Ixtefen.Utils.GetTextWidth(labelNumber, true) + labelNumber.transform.localPosition.x + 0.1f;
		Transform t = labelName.transform;
		Vector3 p = t.localPosition;
		p.x = offsetPosition;
		t.localPosition = p;

		labelName.text = Ixtefen.StringUtils.TrimPlayerName(scoreEntry.displayName, 8);

		t = labelScore.transform;
		p = t.localPosition;
		p.x = offsetPosition;
		t.localPosition = p;

		labelScore.text = scoreEntry.score.ToString();

		playerAvatar.Init(scoreEntry.facebookId, 57, 57);

		base.Init(new Vector2(0.85f, 0), scroller);
	}
}
