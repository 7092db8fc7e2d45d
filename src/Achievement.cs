/*
 * The game's achievements on the game service. Each one's id there is its name.
 */
public enum Achievement
{
	ENERGIZER,
	NINJA,
	LEVEL_10,
	LEVEL_50,
	LEVEL_100,
	THREE_STARS,
	BOSS_SLAYER,
	NEVER_GIVE_UP,
	SHIELD_BEARER,
	DRAGON_MASTER,
	STAR_BREAKER,
	CHAIN_REACTION
}
