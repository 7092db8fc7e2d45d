/*
 * Keeps an in-memory registry of loaded AssetBundles keyed by URL plus version. DownloadManager
 * fills it and Unload empties it. A caller downloads first, waits for the success callback, and
 * then fetches the bundle with GetAssetBundle; before that, or after Unload, the getter returns
 * null. All state lives in one static dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AssetBundleManager {

	#region Variables

	private static Dictionary<string, AssetBundleRef> dictAssetBundleRefs;

	#endregion

    #region AssetBundleRef

    class AssetBundleRef {
		public AssetBundle assetBundle;
		public int version;
		public string url;
		public AssetBundleRef(string strUrlIn, int intVersionIn) {
			url = strUrlIn;
			version = intVersionIn;
		}
	};

	#endregion

	#region Delegate

	public delegate void DownloadAssetBundleSuccessAction(string url, int version);
	public delegate void DownloadAssetBundleFailAction(string url, int version);

	#endregion

	static AssetBundleManager()
	{
		dictAssetBundleRefs = new Dictionary<string, AssetBundleRef>();
	}
	
	/// <summary>
	/// Checks Unity's on-disk cache, which is separate from the in-memory dictionary the other
	/// methods use.
	/// </summary>
	public static bool IsAssetBundleCached(string url, int version)
	{
		return Caching.IsVersionCached(url, version);
	}
	
	public static AssetBundle GetAssetBundle(string url, int version)
	{
		// The key is the URL with the version appended, so "a.bundle" and 3 give "a.bundle3".
		// Every method must build the key the same way.
		string keyName = url + version.ToString();
		AssetBundleRef abRef;
		if (dictAssetBundleRefs.TryGetValue(keyName, out abRef))
		{
			return abRef.assetBundle;
		}
		return null;
	}
	
	public static void DownloadAssetBundle(string url, int version, DownloadAssetBundleSuccessAction onSuccess, DownloadAssetBundleFailAction onFail)
	{
		string keyName = url + version.ToString();
		if(!dictAssetBundleRefs.ContainsKey(keyName))
		{
			DownloadManager.Instance.DownloadAssetBundle(url, version,(onSuccessUrl, onSuccessVersion, asssetBundle)=>{
				AssetBundleRef abRef = new AssetBundleRef(onSuccessUrl, onSuccessVersion);
				abRef.assetBundle = asssetBundle;
				// Rechecked because two downloads of the same key may both start before either
				// finishes, and Add would throw on the second.
				if (!dictAssetBundleRefs.ContainsKey(keyName))
				{
					dictAssetBundleRefs.Add(keyName, abRef);
				}
				onSuccess(url, version);
			},(onFailUrl, onSuccessVersion)=>{
				onFail(url, version);
			});
		}
		else
		{
			// The bundle is already loaded, so success fires synchronously, before the method
			// returns.
			onSuccess(url, version);
		}
	}
	
	public static void Unload(string url, int version, bool allObjects = true)
	{
		string keyName = url + version.ToString();
		AssetBundleRef abRef;
		if (dictAssetBundleRefs.TryGetValue(keyName, out abRef))
		{
			abRef.assetBundle.Unload(allObjects);
			abRef.assetBundle = null;
			dictAssetBundleRefs.Remove(keyName);
		}
	}
}
