// Stands in for the device keychain plugin: checksums of saved files, kept in PlayerPrefs.
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class Keychain
{
	// SHA-256 of the text's UTF-8 bytes, as lower-case hex.
	public static string CreateChecksumForString(string text)
	{
		return System.Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	public static void SaveChecksum(string value, string key)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}

	public static string LoadChecksum(string key)
	{
		return PlayerPrefs.GetString(key, string.Empty);
	}

	public static void RenameChecksumKey(string oldKey, string newKey)
	{
		if (PlayerPrefs.HasKey(oldKey))
		{
			PlayerPrefs.SetString(newKey, PlayerPrefs.GetString(oldKey, string.Empty));
			PlayerPrefs.DeleteKey(oldKey);
			PlayerPrefs.Save();
		}
	}
}
