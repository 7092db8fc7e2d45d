/// <summary>
/// Whether to offer the player a save-me after a deadly hit instead of failing the level: when the
/// level was nearly done (what is left at most SO_CLOSE_PERCENT, the HUD's "only x% left"), when a
/// booster was spent in this try, or when the try has lasted long; at most MAX_OFFERS_IN_TRY times
/// a try.
/// </summary>
public static class SaveMe
{
	public enum SaveMeOfferReason
	{
		None,
		Percentage,
		BoosterUsed,
		LevelTime,
	}

	private const float SO_CLOSE_PERCENT = 0.15f;
	private const float LONG_TRY_SECONDS = 90f;
	private const int MAX_OFFERS_IN_TRY = 2;

	public static bool ShouldOffer(float leftPercent, LevelStats stats, out SaveMeOfferReason reason)
	{
		reason = SaveMeOfferReason.None;
		if (stats.saveMeAppearCountBeforeLevelFailOrComplete >= MAX_OFFERS_IN_TRY)
		{
			return false;
		}
		if (leftPercent <= SO_CLOSE_PERCENT)
		{
			reason = SaveMeOfferReason.Percentage;
		}
		else if (stats.boosterUseCount > 0)
		{
			reason = SaveMeOfferReason.BoosterUsed;
		}
		else if (stats.levelTime >= LONG_TRY_SECONDS)
		{
			reason = SaveMeOfferReason.LevelTime;
		}
		return reason != SaveMeOfferReason.None;
	}
}
