/*
 * Reads and writes encrypted user data files, keeping a checksum in the Keychain on iOS and
 * Android. Saving encrypts the text with UserDData.GP11 unless it is already encrypted, writes the
 * bytes, and then stores a checksum of them under the filename plus "_CheckSum". Loading verifies
 * that checksum on mobile and decrypts with UserDData.GP12. If either step fails, the file is
 * renamed aside and null is returned. Renaming moves the checksum key along with the file, so
 * later loads still verify.
 */
using System;
using System.IO;
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public static class UserDataIO
{
	private static string checksumSubFix = "_CheckSum";

	public static string LoadFile(string filename)
	{
		return LoadFile(filename, filename + checksumSubFix);
	}

	public static bool SaveFile(string data, string filename, bool isSourceEncrypted = false)
	{
		return SaveFile(data, filename, filename + checksumSubFix, isSourceEncrypted);
	}

	public static bool RenameFile(string filename, string newFilename, bool force = true)
	{
		bool result = Ixtefen.FileUtils.RenameFile(filename, newFilename, force);
		if (result)
		{
			Keychain.RenameChecksumKey(filename + checksumSubFix, newFilename + checksumSubFix);
		}
		return result;
	}

	private static string LoadFile(string filename, string checksumName)
	{
		if (!Ixtefen.FileUtils.IsFileExists(filename))
		{
			return null;
		}
		byte[] array = null;
		try
		{
			array = File.ReadAllBytes(Ixtefen.FileUtils.GetFullPath(filename));
		}
		catch (FileNotFoundException)
		{
			return null;
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			string source = Encoding.ASCII.GetString(array);
			// A missing or mismatched checksum is treated as corruption.
			if (!IsChecksumCorrect(source, checksumName))
			{
				BackupData(filename, "CheckSum_Error");
				return null;
			}
		}
		try
		{
			return Crypto.Decrypt(array, UserDData.GP12());
		}
		catch (CryptographicException)
		{
			BackupData(filename, "Cyrpto_Error");
			return null;
		}
	}

	private static void BackupData(string filename, string backupReason)
	{
		// For example, "UserStats_7" becomes "UserStats_7_CheckSum_Error", with "_Last" appended
		// if that name is already taken.
		string newFilename = filename + "_" + backupReason;
		if (Ixtefen.FileUtils.IsFileExists(newFilename))
		{
			newFilename += "_Last";
		}
		RenameFile(filename, newFilename);
	}

	private static bool SaveFile(string data, string filename, string checksumName, bool isSourceEncrypted = false)
	{
		byte[] array = null;
		if (!isSourceEncrypted)
		{
			array = Crypto.Encrypt(data, UserDData.GP11());
		}
		else
		{
			// Already-encrypted text is stored as its raw UTF-16 code units, two bytes per char.
			array = new byte[data.Length * 2];
			Buffer.BlockCopy(data.ToCharArray(), 0, array, 0, array.Length);
		}
		try
		{
			File.WriteAllBytes(Ixtefen.FileUtils.GetFullPath(filename), array);
		}
		catch (SystemException)
		{
			// A failed write returns false before the checksum is updated.
			return false;
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			string encryptedText = Encoding.ASCII.GetString(array);
			string value = Keychain.CreateChecksumForString(encryptedText);
			Keychain.SaveChecksum(value, checksumName);
		}
		return true;
	}

	private static bool IsChecksumCorrect(string data, string name)
	{
		string savedChecksum = Keychain.LoadChecksum(name);
		if (string.IsNullOrEmpty(savedChecksum))
		{
			return false;
		}
		string checksum = Keychain.CreateChecksumForString(data);
		if (checksum != savedChecksum)
		{
			return false;
		}
		return true;
	}
}
