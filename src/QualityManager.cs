/*
 * Chooses and applies the game's graphics quality and keeps the choice in PlayerPrefs. Init runs
 * once and should come first: it reads a stored preset name, or picks a preset from the Android
 * SDK level, reads the battery save flag, and applies both without saving. A preset becomes a
 * QualityLevelSettings triple. Its game level selects a Unity quality index, and the whole triple
 * is broadcast through EventManager. All state is static, so every caller shares one current
 * preset, one settings value and one battery flag.
 */
using System;
using System.Text;
using UnityEngine;
using Ixtefen;

public class QualityManager
{
	/// <summary>
	/// Makes Init run only once, so later calls keep whatever SetQuality or SetBatterySaveMode
	/// applied since.
	/// </summary>
	private static bool _init = false;

	public enum QualityLevel
	{
		Low = 0,
		Medium = 1,
		High = 2
	}

	public struct QualityLevelSettings
	{
		public QualityLevel gameQuality;
		public QualityLevel particleQuality;
		public QualityLevel materialQuality;
	
		public QualityLevelSettings (QualityLevel aGameQuality, QualityLevel aParticleQuality, QualityLevel aMaterialQuality)
		{
			this.gameQuality = aGameQuality;
			this.particleQuality = aParticleQuality;
			this.materialQuality = aMaterialQuality;
		}
	}
	
	public enum QualityPreset
	{
		Low = 0,
		Medium = 1,
		High = 2
	}

	/// <summary>
	/// PlayerPrefs keys. The preset is stored as its enum name, and the battery flag as
	/// Utils.ConvertToShortString of a bool.
	/// </summary>
	private const string qualityPresetKey = "QualityPreset";
	private const string batterySaveModeKey = "BatterySaveMode";

	private static QualityPreset _selectedQualityPreset;
	private static QualityLevelSettings _qualitySettings;
	private static bool _batterySaveMode;

	public static QualityManager.QualityLevelSettings qualitySettings {
		get { return _qualitySettings; }
	}

	public static QualityManager.QualityPreset selectedQualityPreset {
		get { return _selectedQualityPreset; }
	}

	public static bool batterySaveMode {
		get { return _batterySaveMode; }
	}

	public static void Init () {
		if (_init)
			return;
		_init = true;

		QualityPreset preset;
		if (PlayerPrefs.HasKey (qualityPresetKey)) {
			// A stored name that does not parse falls back to High inside
			// GetQualitySettings(string).
			preset = GetQualitySettings (PlayerPrefs.GetString (qualityPresetKey));
		} else {
			//Will not save quality settings preset to player prefs at this point, you should save it manually on a request
			//Will compare the sdk level just to set the preset, but it is not quite correct since any device can still have
			//a crappy GPU
			preset = Device.GetAndoridSDKLevel () > 20 ? QualityPreset.High : QualityPreset.Low;
		}
		// The flag is on only when the stored string equals the short form of true. A missing key
		// gives an empty string from PlayerPrefs, so the flag stays off.
		_batterySaveMode = PlayerPrefs.GetString (batterySaveModeKey) == Utils.ConvertToShortString (true);
		// Passing false keeps an SDK-detected preset out of PlayerPrefs, so the detection runs
		// again on the next launch until a preset is set by name.
		SetQuality (preset, _batterySaveMode, false);
	}

	/// <summary>
	/// Only High gets its own levels: game Medium, particle High, material Medium. Low and Medium
	/// both yield game Low, particle Medium, material Medium.
	/// </summary>
	private static QualityLevelSettings GetQualitySettings (QualityPreset preset, bool batterySaveMode = false)
	{
		QualityLevelSettings settings = new QualityLevelSettings ();

		if (preset == QualityPreset.High) {
			settings.gameQuality = QualityLevel.Medium;
			settings.particleQuality = QualityLevel.High;
			settings.materialQuality = QualityLevel.Medium;
		} else {
			settings.gameQuality = QualityLevel.Low;
			settings.particleQuality = QualityLevel.Medium;
			settings.materialQuality = QualityLevel.Medium;
		}
		return settings;
	}

	public static void SetQuality (string presetName)
	{
		// The current battery flag is kept, and the preset is saved because this path always
		// passes true.
		SetQuality (GetQualitySettings (presetName), _batterySaveMode, true);
	}

	private static void SetQuality (QualityPreset preset, bool batterySaveMode, bool save = true)
	{
		UnityEngine.Debug.Log (" * Game Quality Preset: " + preset + " - Battery Save Mode: " + Utils.ConvertToString (batterySaveMode));
		_selectedQualityPreset = preset;
		SetQualitySettings (GetQualitySettings (preset, batterySaveMode));

		// Only the preset name is written here. The battery flag is written by SetBatterySaveMode.
		if (save)
			PlayerPrefs.SetString (qualityPresetKey, preset.ToString ());
	}

	public static void SetBatterySaveMode (bool enabled, bool save = true)
	{
		_batterySaveMode = enabled;
		// The current preset is re-applied so listeners of the settings event receive the new flag
		// along with an unchanged preset.
		SetQuality (_selectedQualityPreset, enabled, save);

		if (save)
			PlayerPrefs.SetString (batterySaveModeKey, Utils.ConvertToShortString (enabled));
	}

	private static void SetQualitySettings (QualityLevelSettings settings)
	{
		_qualitySettings = settings;
		// Unity sees only two indices: game Low maps to 0, and Medium or High both map to 1. The
		// true argument also applies the expensive quality changes.
		int quality = settings.gameQuality == QualityLevel.Low ? 0 : 1;
		QualitySettings.SetQualityLevel (quality, true);

		// Every path that applies settings ends here, including the debug buttons, so listeners
		// always get the full triple.
		EventManager.QualitySettingsChanged (settings);
	}

	private static QualityPreset GetQualitySettings (string type)
	{
		QualityPreset preset = QualityPreset.High;
		try {
			// Enum.Parse is case sensitive, so "high" fails. That failure, or a null name, is
			// caught and the preset stays High.
			preset = (QualityPreset)Enum.Parse (typeof(QualityPreset), type);
		} catch (Exception e) {
			UnityEngine.Debug.LogWarning ("Undefined Quality Presets: " + type + " - Message: " + e.Message);
		}
		return preset;
	}

	/// <summary>
	/// Draws three columns of three buttons, 120 by 30 each, starting 60 pixels down, with the
	/// Particle column 10 pixels from the right edge and Game and Material 240 and 120 pixels
	/// further left. GUI.Button only works while Unity runs an OnGUI callback.
	/// </summary>
	public static void DrawDebugGUI ()
	{
		Vector2 buttonSize = new Vector2 (120, 30);
		Vector2 startPos = new Vector2 (Screen.width - buttonSize.x - 10, 60);
		
		Array values = Enum.GetValues (typeof(QualityLevel));
		for (int idx = 0; idx < values.Length; ++idx) {
			QualityLevel level = (QualityLevel)values.GetValue (idx);
			if (GUI.Button (new Rect (new Vector2 (startPos.x - buttonSize.x * 2, startPos.y + idx * buttonSize.y), buttonSize), "Game " + level.ToString ())) {
				// QualityLevelSettings is a struct, so this is a copy; only one field is changed
				// before the copy is applied. The preset and PlayerPrefs are left untouched.
				QualityLevelSettings settings = _qualitySettings;
				settings.gameQuality = level;
				SetQualitySettings (settings);
			}
		}

		for (int idx = 0; idx < values.Length; ++idx) {
			QualityLevel level = (QualityLevel)values.GetValue (idx);
			if (GUI.Button (new Rect (new Vector2 (startPos.x - buttonSize.x, startPos.y + idx * buttonSize.y), buttonSize), "Material " + level.ToString ())) {
				QualityLevelSettings settings = _qualitySettings;
				settings.materialQuality = level;
				SetQualitySettings (settings);
			}			
		}
		
		for (int idx = 0; idx < values.Length; ++idx) {
			QualityLevel level = (QualityLevel)values.GetValue (idx);
			if (GUI.Button (new Rect (new Vector2 (startPos.x, startPos.y + idx * buttonSize.y), buttonSize), "Particle " + level.ToString ())) {
				QualityLevelSettings settings = _qualitySettings;
				settings.particleQuality = level;
				SetQualitySettings (settings);
			}			
		}
	}
}
