// Stand-in for UnityEngine.AssetBundle and Caching (bundles kept by URL and version in the persistent data folder, between
// runs): a bundle is a zip file whose entries are the assets, named by file name without extension. A text entry gives a
// TextAsset, an image entry a blank Texture2D of its size (or a Sprite of it), any other entry a blank prefab; a name with
// no entry gives null.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, (string ext, byte[] bytes)> entries = new Dictionary<string, (string, byte[])>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();
		bool unloaded;

		AssetBundle() { }

		// Null when the data is not a zip file (Unity gives no bundle for a broken download).
		internal static AssetBundle FromZip(byte[] data)
		{
			AssetBundle bundle = new AssetBundle();
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
					foreach (ZipArchiveEntry e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						MemoryStream ms = new MemoryStream();
						using (Stream s = e.Open()) s.CopyTo(ms);
						bundle.entries[Path.GetFileNameWithoutExtension(e.Name)] = (Path.GetExtension(e.Name).ToLowerInvariant(), ms.ToArray());
					}
			}
			catch (InvalidDataException)
			{
				Debug.LogError("AssetBundle: the data is not an asset bundle");
				return null;
			}
			return bundle;
		}

		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

		public Object LoadAsset(string name, Type type)
		{
			if (unloaded || !entries.TryGetValue(name, out var entry)) return null;
			if (loaded.TryGetValue((name, type), out Object obj) && obj) return obj;
			bool image = entry.ext == ".png" || entry.ext == ".jpg" || entry.ext == ".jpeg";
			bool text = entry.ext == ".txt" || entry.ext == ".xml" || entry.ext == ".json" || entry.ext == ".bytes" || entry.ext == ".csv";
			if (type == typeof(TextAsset) || (type == typeof(Object) && text))
				obj = new TextAsset(entry.bytes);
			else if (type == typeof(Texture2D) || type == typeof(Texture) || (type == typeof(Object) && image))
				obj = Image(entry.bytes);
			else if (type == typeof(Sprite))
			{
				Texture2D tex = Image(entry.bytes);
				obj = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}
			else if (type == typeof(GameObject) || type == typeof(Object))
			{
				GameObject go = new GameObject(name);
				EngineHost.MakePrefab(go);
				obj = go;
			}
			else return null;
			obj.name = name;
			loaded[(name, type)] = obj;
			return obj;
		}

		static Texture2D Image(byte[] bytes)
		{
			Texture2D tex = new Texture2D(1, 1);
			tex.LoadImage(bytes);
			return tex;
		}

		// Frees the bundle; with unloadAllLoadedObjects the assets loaded from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			unloaded = true;
			if (unloadAllLoadedObjects)
				foreach (Object o in loaded.Values) if (o) Destroy(o);
			loaded.Clear();
		}
	}

	public static class Caching
	{
		public static bool ready => true;

		public static bool IsVersionCached(string url, int version) { return File.Exists(PathOf(url, version)); }

		internal static byte[] Get(string url, int version) { return IsVersionCached(url, version) ? File.ReadAllBytes(PathOf(url, version)) : null; }

		internal static void Add(string url, int version, byte[] data)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(PathOf(url, version)));
			File.WriteAllBytes(PathOf(url, version), data);
		}

		// UnityCache/<a hash of the URL>/<version> in the persistent data folder.
		static string PathOf(string url, int version)
		{
			return Path.Combine(Application.persistentDataPath, "UnityCache", Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))), version.ToString());
		}
	}
}
