// Keys of the hidden files. No key is written here: each one is empty.
public static class UserDData
{
	// User save: encrypt, decrypt
	public static string GP11()
	{
		return string.Empty;
	}

	public static string GP12()
	{
		return string.Empty;
	}

	// Game data: store key, key of downloaded and built-in data
	public static string GP21()
	{
		return string.Empty;
	}

	public static string GP22()
	{
		return string.Empty;
	}
}
