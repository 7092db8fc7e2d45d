// Stands in for UnityEngine.Resources (with TextAsset and ResourceRequest): text files from the folder "Resources" beside the build,
// prefabs the host registers, and blank placeholders for anything else.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

		// Host: the prefab Resources.Load returns for this path (marked a prefab, filled, kept across scene loads).
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			EngineHost.MakePrefab(prefab);
			prefabs[path] = prefab;
		}

		internal static bool IsRegistered(GameObject go) { return prefabs.ContainsValue(go); }

		static string FindFile(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			string full = Path.Combine(folder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			if (File.Exists(full)) return full;
			string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
			return files.Length > 0 ? files[0] : null;
		}

		public static Object Load(string path) { return Load(path, null); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			if ((type == null || type == typeof(GameObject) || type == typeof(Object)) && prefabs.TryGetValue(path, out GameObject prefab) && prefab) return prefab;
			if (type == null || type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = FindFile(path);
				if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
				if (type == typeof(TextAsset)) return null;
			}
			type ??= typeof(Object).Assembly.GetType("UnityEngine.Sprite");
			if (type == typeof(Object)) type = typeof(GameObject);
			if (loaded.TryGetValue((path, type), out Object obj) && obj) return obj;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject))
			{
				GameObject go = new GameObject(name);
				EngineHost.MakePrefab(go);
				prefabs[path] = go;
				return go;
			}
			if (type.IsAbstract) type = typeof(Object).Assembly.GetType(type.FullName + "2D") ?? type;
			obj = (Object)Activator.CreateInstance(type);
			obj.name = name;
			loaded[(path, type)] = obj;
			return obj;
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return new ResourceRequest { asset = Load(path), isDone = true };
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}

		public static void UnloadAsset(Object assetToUnload) { }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class TextAsset : Object
	{
		readonly byte[] content;

		internal TextAsset(byte[] content) { this.content = content; }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(content);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public byte[] bytes { get { return content; } }
	}
}
