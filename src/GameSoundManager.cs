using UnityEngine;

/// <summary>
/// The game scene's sound effects, by name from the inspector's list.
/// </summary>
public class GameSoundManager : SoundManager
{
	public void PlaySlashWrong()
	{
		Play("Slash Wrong", 1f);
	}

	public void PlayIronCollide()
	{
		Play("Iron Collide", 1f);
	}

	public void PlaySwoosh(float volume)
	{
		Play("Swoosh", volume);
	}

	public void PlaySlice(float volume)
	{
		Play("Slice", volume);
	}
}
