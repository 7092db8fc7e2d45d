using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The HUD bar of the score with the three star scores on it: the fill follows the score up to the
/// third star's, and each star lights up once the score reaches it.
/// </summary>
public class StarBar : MonoBehaviour
{
	public Transform fill;
	public GameObject[] stars;		// lit stars, 1 to 3
	public float width = 1.2f;

	private int[] starScores = new int[3];
	private int score;

	public void InitWithStarScores(int star1Score, int star2Score, int star3Score)
	{
		starScores[0] = star1Score;
		starScores[1] = star2Score;
		starScores[2] = star3Score;
		for (int i = 0; i < stars.Length && i < 3; i++)
		{
			Vector3 position = stars[i].transform.localPosition;
			position.x = -width * 0.5f + width * GetRatio(starScores[i]);
			stars[i].transform.localPosition = position;
		}
		SetBarScore(0, false);
	}

	public void SetBarScore(int newScore, bool withAnimation)
	{
		score = newScore;
		Vector3 scale = new Vector3(width * GetRatio(score), fill.localScale.y, 1f);
		if (withAnimation)
		{
			HOTween.To(fill, 0.3f, new TweenParms().Prop("localScale", scale));
		}
		else
		{
			fill.localScale = scale;
		}
		for (int i = 0; i < stars.Length && i < 3; i++)
		{
			stars[i].SetActive(score >= starScores[i]);
		}
	}

	private float GetRatio(int value)
	{
		return starScores[2] > 0 ? Mathf.Clamp01((float)value / starScores[2]) : 0f;
	}
}
