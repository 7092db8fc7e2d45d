using System.IO;
using System.Text;

// The way the code hides its files. No cipher is written here: the text passes through unchanged.
public static class Crypto
{
	public static byte[] Encrypt(string text, string key)
	{
		return Encoding.UTF8.GetBytes(text);
	}

	public static string Decrypt(byte[] data, string key)
	{
		return Encoding.UTF8.GetString(data);
	}

	public static void EncryptFile(string inputPath, string outputPath, string key)
	{
		File.Copy(inputPath, outputPath, true);
	}

	public static void DecryptFile(string inputPath, string outputPath, string key)
	{
		File.Copy(inputPath, outputPath, true);
	}
}
