using System;
using System.IO;
using UnityEngine;

namespace Ixtefen {
	public static class FileUtils {
		// Paths are relative to the persistent data folder; a trailing "/" is kept.
		public static string GetFullPath(string relativePath) {
			return Application.persistentDataPath + "/" + relativePath;
		}

		public static bool IsFileExists(string relativePath) {
			return File.Exists(GetFullPath(relativePath));
		}

		public static bool RenameFile(string from, string to, bool force) {
			string fromPath = GetFullPath(from);
			string toPath = GetFullPath(to);
			if (!File.Exists(fromPath)) {
				return false;
			}
			if (File.Exists(toPath)) {
				if (!force) {
					return false;
				}
				File.Delete(toPath);
			}
			File.Move(fromPath, toPath);
			return true;
		}

		// Returns the decrypted text of a file in the persistent data folder, or null.
		public static string LoadEncryptedFile(string relativePath, string key) {
			if (!IsFileExists(relativePath)) {
				return null;
			}
			try {
				return Crypto.Decrypt(File.ReadAllBytes(GetFullPath(relativePath)), key);
			}
			catch (Exception) {
				return null;
			}
		}

		// Returns the decrypted text of a TextAsset in Resources, or null.
		public static string LoadEncryptedResources(string resourcePath, string key) {
			TextAsset asset = Resources.Load<TextAsset>(resourcePath);
			if (asset == null) {
				return null;
			}
			try {
				return Crypto.Decrypt(asset.bytes, key);
			}
			catch (Exception) {
				return null;
			}
		}
	}
}
