// Stand-in for UnityEngine.WWW: a file:// URL is read for real (text, bytes, image, asset bundle); any other URL
// fails at once with `error` set, as with no network.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		readonly byte[] data;
		readonly bool asBundle;
		AssetBundle bundle;

		public WWW(string url) : this(url, false, null) { }

		WWW(string url, bool asBundle, byte[] cachedData)
		{
			this.url = url;
			this.asBundle = asBundle;
			data = cachedData;
			if (data != null) return;
			string path = LocalPath(url);
			if (path == null) { error = "Cannot connect to destination host"; return; }
			try { data = File.ReadAllBytes(path); }
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { error = "Couldn't open file " + path; }
		}

		static string LocalPath(string url)
		{
			if (url == null || !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return null;
			return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.IsFile ? uri.LocalPath : url.Substring(7);
		}

		// Asset bundles come through the cache: a bundle read once is kept under its URL and version and read from there after.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW www = new WWW(url, true, Caching.Get(url, version));
			if (www.error == null) Caching.Add(url, version, www.data);
			return www;
		}

		public string url { get; }
		public string error { get; }
		public bool isDone => true;
		public float progress => 1f;

		public byte[] bytes => asBundle ? new byte[0] : data;

		public string text
		{
			get
			{
				if (data == null || asBundle) return "";
				string s = Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				LoadImageIntoTexture(t);
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (data != null && !asBundle) tex.LoadImage(data);
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && data != null) bundle = AssetBundle.FromZip(data);
				return bundle;
			}
		}

		public void Dispose() { }
	}
}
