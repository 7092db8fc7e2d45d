// The sound effects by the names the code plays (a GameSoundManager in the Game scene) and the music
// by name, each with its AudioSource.
using UnityEngine;

static class Sounds
{
	static readonly string[] effects = { "New Level Unlock", "Booster Unlock", "Coin Purchase", "Star Collide", "Star Explode",
		"Star Bamboo Convert", "Level Refresh", "Slash Wrong", "Iron Collide", "Swoosh", "Slice" };
	static readonly string[] musics = { "Menu", "Gameplay", "Gameplay Boss", "Level Complete" };

	public static SoundManager Build(Component parent, bool game)
	{
		SoundManager sound = game ? Make.Add<GameSoundManager>("GameSoundManager", parent) : Make.Add<SoundManager>("SoundManager", parent);
		sound.gameObject.AddComponent<AudioSource>();
		sound.sounds = new SoundManager.SoundItem[effects.Length];
		for (int i = 0; i < effects.Length; i++)
			sound.sounds[i] = new SoundManager.SoundItem { name = effects[i], sound = new AudioClip { name = effects[i] } };

		MusicManager music = Make.Add<MusicManager>("MusicManager", parent);
		music.gameObject.AddComponent<AudioSource>();
		music.musics = new MusicManager.MusicItem[musics.Length];
		for (int i = 0; i < musics.Length; i++)
			music.musics[i] = new MusicManager.MusicItem { name = musics[i], sound = new AudioClip { name = musics[i] } };
		return sound;
	}
}
